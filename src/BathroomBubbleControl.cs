/*
 * Starts the view at zero scale; showBubble and hideBubble tween the scale over half a second, but
 * only when the passed id equals mId.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;
using SwrveUnity.Helpers;


public class BathroomBubbleControl : GameView
{
	public int mId;
	protected override void OnRegister()
	{	
		base.OnRegister();
		transform.localScale = Vector3.zero;

	}
	
	protected override void OnUnRegister()
	{
		
		base.OnUnRegister();
	}
	void showBubble(int pId)
	{
		if (pId == mId)
		{
			LeanTween.scale(gameObject, Vector3.one * -1, 0.5f);
		}
	}
	void hideBubble(int pId)
	{
		if (pId == mId)
		{
			LeanTween.scale(gameObject, Vector3.zero, 0.5f);
		}
	}
}
