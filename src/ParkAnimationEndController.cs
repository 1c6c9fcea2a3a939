/*
 * When an Animator state exits after playing through, dispatches the park signals tied to the
 * configured animationName. The exiting state must match that name and its normalized time must be
 * at least 1, so a state cut off before its first full play sends nothing. Each case passes
 * control to other scene code through ParkData signals or flags: readiness, sounds, drag enabling,
 * the next truck animation, or a guide hand placed at a scene object.
 */
using UnityEngine;

/// <summary>
/// 监听动画播放结束
/// </summary>
public class ParkAnimationEndController : StateMachineBehaviour {

	public string animationName = string.Empty;
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);

		Debug.Log ("??:" + stateInfo.normalizedTime);
		if (stateInfo.normalizedTime >= 1 && stateInfo.IsName (animationName)) {
			switch (animationName) {
			case "park_carousel01":
				ParkData.Instance.parkGameReady.Dispatch (ParkToolType.Carousel);
				//进入准备状态，开始显示旋转木马宝宝想要坐之前的emoji和光效
				ParkData.Instance.toggleParkWant.Dispatch (ParkToolType.Carousel, true);
				ParkData.Instance.parkShowDirNotice.Dispatch (true, 0);
				break;
			case "park_carousel02":
				ParkData.Instance.parkPlaySound.Dispatch ("2.56");
				break;
			case "park_swing_02":
				ParkData.Instance.parkGameReady.Dispatch (ParkToolType.Swing);
				break;
			case "park_carousel_throw_up3":
			case "park_swing_away_02":
			case "park_carousel07"://动画结束之后可以拖动道具了
				ParkData.Instance.parkToolsEnableDrag.Dispatch (true);
				break;
			case "park_fall_down":
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.IcecreamTruck, ParkData.PARK_ICE_TRUCK_XIAOSHI);
				ParkData.Instance.parkPlaySound.Dispatch ("8.06");
				break;
			case "fill_balloon":
				//气球碎片可以拖动起来了
				ParkData.Instance.parkBallCanDrag.Dispatch ();
				break;
			case "park_drop_down":
				ParkData.Instance.parkCanDragBallboonPieces.Dispatch ();
				break;
			case "common_smile02":
				ParkData.Instance.parkLollipopEnd.Dispatch ();
				break;
			case "icecream_truck_chuxian":
				// Finds the truck in the scene, converts its world position to canvas units and
				// raises it 100 units so the guide sits above the truck; both guide points are the
				// same, so the hand stays in place.
				ParkIceCreamTruckControl truck = GameObject.FindObjectOfType<ParkIceCreamTruckControl> ();
				Vector3 ve = ParkData.WorldToScenePoint (truck.transform.position);
				ve.y += 100;
				ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{ ve, ve }, false, false);
				ParkData.Instance.iceTruckCanClick = true;
				ParkData.Instance.toggleParkWant.Dispatch (ParkToolType.Icecream, true);
				break;
			case "icecream01_catch02":
			case "icecream02_catch03":
			case "icecream03_catch04":
			case "icecream04_catch05":
				ParkData.Instance.iceTruckCanClick = true;
				break;
			case "jump_pump_enter":
				ParkJumpFillPressControl pump = GameObject.FindObjectOfType<ParkJumpFillPressControl> ();
				Vector3 vector1 = pump.transform.position;
				// Offsets are in world units and are applied before conversion, so the guide lands
				// just left of and above the pump.
				vector1.x -= 0.15f;
				vector1.y += 0.06f;
				vector1 =ParkData.WorldToScenePoint (vector1);
				ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{ vector1, vector1 },false,false);
				break;
			case "park_fly_up":
				ParkData.Instance.parkPlaySound.Dispatch("2.65");
				break;
			}
		}
	}
}
