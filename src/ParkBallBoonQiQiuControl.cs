/*
 * A UI button for the balloon that gets a random colour on each enable and can be dragged onto a
 * hydrogen control. At drag start it hides the hints and takes the first
 * ParkBalloonOnHydrogenControl with type 1 as the target; while dragging, a ray from the main
 * camera through the pointer is tested against that collider only. A hit records hasGiveBall,
 * stops the drag, dispatches parkCreateBall and hides the want emoji and the guide.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Park ball boon qi qiu control.
/// </summary>
public class ParkBallBoonQiQiuControl : CUIBaseButton {

	BoxCollider bc;
	protected override void OnEnable ()
	{
		base.OnEnable ();
		canDrag = true;
		ParkData.Instance.currentBalloonColor = randomColor ();
		this.gameObject.GetComponent<Image> ().color = ParkData.Instance.currentBalloonColor;
		this.gameObject.GetComponent<Image> ().material.SetColor ("_Discolor", ParkData.Instance.currentBalloonColor);
	}

	protected override void OnBeginDrag (UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);
		ParkData.Instance.parkShowBalloonHand.Dispatch (false);
		ParkData.Instance.hideGuideHandImage.Dispatch ();
		ParkBalloonOnHydrogenControl[] allObj = GameObject.FindObjectsOfType<ParkBalloonOnHydrogenControl> ();

		for (int i=0,count=allObj.Length; i<count; i++) {
			if (allObj [i].type == 1) {
				bc = allObj [i].bc;
				break;
			}
		}
	}

	protected override void OnDrag (UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnDrag (eventData);
		if (bc == null)return;
		Ray ray = Camera.main.ScreenPointToRay (eventData.position);                                                                                   
		RaycastHit hit;                                                                                                              
		//射线投射只会碰撞到带有碰撞器的gameobject
		if (bc.Raycast (ray, out hit, Mathf.Infinity)) {
			ParkData.Instance.hasGiveBall = true;
			stopDrag (false,false);

			ParkData.Instance.parkCreateBall.Dispatch ();

			ParkData.Instance.toggleParkWant.Dispatch (ParkToolType.Balloon, false);
			ParkData.Instance.parkShowGuide.Dispatch (false, new Vector2[]{ Vector2.one, Vector2.one }, false, false);

		}
	}

	private Color randomColor(){
		// Integer Random.Range excludes 255, so each channel is 1 to 254 and alpha is fully
		// opaque.
		return new Color32 ((byte)Random.Range (1, 255), (byte)Random.Range (1, 255), (byte)Random.Range (1, 255), (byte)255);
	}
	
	protected override void OnEndDrag (UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnEndDrag (eventData);
		// The hand comes back only when the drag ended without a hit.
		if(!ParkData.Instance.hasGiveBall)
		ParkData.Instance.parkShowBalloonHand.Dispatch (true);
	}
}
