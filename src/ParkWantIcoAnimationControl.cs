/*
 * Makes an icon bob along one axis while enabled: dir 0 sets x to off and ping-pongs it to -off,
 * and any other dir does the same on y, each leg taking one second. Disabling cancels the tween.
 */
using UnityEngine;

public class ParkWantIcoAnimationControl : MonoBehaviour 
{
	public RectTransform dirRect;
	public int dir;
	public float off;
	

	void OnEnable()
	{
		if(dir==0)
		{
			Vector2 pos=dirRect.anchoredPosition;
			pos.x=off;
			dirRect.anchoredPosition=pos;
			
			LeanTween.move(dirRect,new Vector3(-pos.x,pos.y,0),1).setLoopPingPong();
		}else
		{
			Vector2 pos=dirRect.anchoredPosition;
			pos.y=off;
			dirRect.anchoredPosition=pos;
			
			LeanTween.move(dirRect,new Vector3(pos.x,-pos.y,0),1).setLoopPingPong();
		}
	}
	
	void OnDisable()
	{
		LeanTween.cancel(dirRect.gameObject);
	}

}
