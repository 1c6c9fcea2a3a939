/*
 * Reacts once an Animator state named animationName has completed a full play, running the
 * follow-up for that name: switching the animator off, starting disappearance or flight, enabling
 * piece dragging, moving the carousel on, or placing the balloon guide. Most cases set a per-name
 * flag so the action runs once while the state keeps updating; OnStateExit clears every flag so
 * the next entry can fire again.
 */
using UnityEngine;


/// <summary>
/// 通用动画更新，封装以后很多动画都会调用此动画实现循环
/// </summary>
public class ParkAnimationUpdateController : StateMachineBehaviour {
	
	bool park_swing_away_swing_end;
	bool icecream_truck_xiaoshi;
	bool park_balloonE01;
	bool bouncer_explosive;
	bool balloon_in;

	public string animationName = string.Empty;
	
	//déclénchée par le statemachine du gameobject (animator)
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate(animator, stateInfo, layerIndex);
		if (stateInfo.normalizedTime >= 1 && stateInfo.IsName (animationName)) {
			switch (animationName) {
			case "park_swing_away_swing"://秋千宝宝离开动画播放结束，关掉动画
				if (park_swing_away_swing_end) {
					return;
				}
				park_swing_away_swing_end = true;
				// Disabling the Animator stops further state updates for this object.
				animator.enabled = false;
				break;
			case "icecream_truck_xiaoshi":
				
				if (icecream_truck_xiaoshi) {
					return;
				}
				icecream_truck_xiaoshi = true;
				animator.enabled = false;
				ParkData.Instance.parkIceBeginDisappear.Dispatch ();
				//关闭动画，不再是循环动画
				
				break;
			case "park_balloonE01":
				if (park_balloonE01) {
					return;
				}
				park_balloonE01 = true;
				//气球长大之后气球会向上飘
				//通知场景将宝宝抓住气球的动画开始飘起来，并且通知气球的mask层开始向上飘
				ParkData.Instance.parkBabyAndBalloonStartFly.Dispatch ();
				break;
			case "bouncer_explosive":
				if (bouncer_explosive) {
					return;
				}
				bouncer_explosive = true;
				ParkData.Instance.parkCanDragJumpPieces.Dispatch ();
				break;
			// This case has no flag of its own: clearing carouselCanYun is what keeps
			// PARK_CAROUSEL_8_1 from being requested every frame.
			case "park_carousel04_02":
				if(ParkData.Instance.carouselCanYun){
					ParkData.Instance.carouselCanYun = false;
					ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_CAROUSEL_8_1);
				}
				break;
			case "balloon_in":
				if(balloon_in)return;
				balloon_in = true;
				onBalloonShowEnd();
				break;
			default:
				break;
			}
		}
	}
	
	void onBalloonShowEnd ()
	{
		Vector3 targetPos = GameObject.Find ("ParkBallboon(Clone)/park@balloon_Into_out").transform.position;
		Camera uiCamera = GameObject.Find ("Camera_UI").GetComponent<Camera> ();
		targetPos.y += 0.5f;
		Vector3 vePos = ParkData.WorldToScenePoint (targetPos);
		// The icon is drawn by the UI camera, so it is projected through that camera and then
		// moved 50 canvas units right and up; the guide hand runs from the icon to half a world
		// unit above the balloon.
		Vector3 iconPos = ParkData.WorldToScenePointForUI (uiCamera, FindObjectOfType<ParkBallBoonQiQiuControl> ().transform.position);
		iconPos.x += 50;
		iconPos.y += 50;
		ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{ iconPos, vePos },true,true);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);
		park_swing_away_swing_end = false;
		icecream_truck_xiaoshi = false;
		park_balloonE01 = false;
		bouncer_explosive = false;
		balloon_in = false;
	}
}
