/*
 * Shows the park want bubble with one tool icon. setCurrentWant hides every icon, then enables the
 * one for the want's tool, or a random generic icon for None, places the bubble and pops it in. A
 * null want pops it out, and popHide also clears ParkData's current want.
 */
using UnityEngine;

public class ParkWantSomethingController : WantSomethingController {

    public RectTransform ico_1;
    public RectTransform ico_2;
    public RectTransform ico_3;
    public RectTransform ico_4;
    public RectTransform ico_5;

    private ParkRoomWantSomething want;

	public void setCurrentWant(ParkRoomWantSomething _want)
	{
		want=_want;
		if(want!=null)
		{

			icon.gameObject.SetActive (false);
			ico_1.gameObject.SetActive (false);
			ico_2.gameObject.SetActive (false);
			ico_3.gameObject.SetActive (false);
			ico_4.gameObject.SetActive (false);
			ico_5.gameObject.SetActive (false);
			switch(want.type)
			{
			case ParkToolType.Balloon:
				ico_2.gameObject.SetActive (true);
				dir(false);
				break;
			case ParkToolType.Inflatable:
				ico_5.gameObject.SetActive (true);
				dir (true);
				break;
			case ParkToolType.Carousel:
				ico_3.gameObject.SetActive (true);
				dir(true);
				break;
			case ParkToolType.Icecream:
				ico_1.gameObject.SetActive (true);
				dir(true);
				break;
			case ParkToolType.Swing:
				ico_4.gameObject.SetActive (true);
				dir(true);
				break;
			case ParkToolType.None:
				// Integer Random.Range excludes 6, so values 1 to 5 are cast, and only a value
				// matching one of the five tools loads an icon.
				ParkToolType noneType=(ParkToolType)Random.Range(1,6);
				icon.gameObject.SetActive (true);
				if(noneType==ParkToolType.Balloon)
				{
					updateWant("ParkWantIcon/park_balloon_001");
				}else if(noneType==ParkToolType.Inflatable)
				{
					updateWant("ParkWantIcon/infatable_bouncer_01");
				}else if(noneType==ParkToolType.Carousel)
				{
					updateWant("ParkWantIcon/park_whirligig_001");
				}else if(noneType==ParkToolType.Icecream)
				{
					updateWant("ParkWantIcon/park_icecream_001");
				}else if(noneType==ParkToolType.Swing)
				{
					updateWant("ParkWantIcon/park_swing_001");
				}
				dir(true);
				break;
			}
			// The bubble object is activated before popShow in case it was hidden.
			if(!this.gameObject.activeSelf)
			{
				this.gameObject.SetActive (true);
			}

			popShow();
		}else
		{
			popHide();
		}
	}

	/// <summary>
	/// true places the bubble at (105, 50) with normal scale; false, used only for the balloon,
	/// moves it to (-150, -50) and mirrors it horizontally through the inherited toScale.
	/// </summary>
	private void dir(bool b)
	{
		RectTransform rect=this.gameObject.GetComponent<RectTransform>();

		if(b)
		{
			Vector2 pos=rect.anchoredPosition;
			pos.x=105;
			pos.y=50;
			rect.anchoredPosition=pos;
			toScale=Vector3.one;
		}else
		{
			Vector2 pos=rect.anchoredPosition;
			pos.x=-150;
			pos.y=-50;
			rect.anchoredPosition=pos;
			toScale=new Vector3(-1,1,1);
		}
	}
	
	public override void popHide()
	{
		base.popHide ();

		ParkData.Instance.currentWant = null;
	}

}
