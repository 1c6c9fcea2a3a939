/*
 * On exit from each pump-press state, clears jumpPumpInPress; once jumpFillOnceTimes has reached
 * 3, starts the jump animations, clears the want and hint flags, and resets the count to 0 for the
 * next round.
 */
using UnityEngine;

//打气筒按完了
public class ParkAnimationJumpPumpUpdateController : StateMachineBehaviour {
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);
		
		ParkData.Instance.jumpPumpInPress = false;
		//表现宝宝跳起一次（如果这次按了三次则跳起并飞走）
		if (ParkData.Instance.jumpFillOnceTimes >= 3) {
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_JUMP_BABY_JUMP);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Inflatable, ParkData.PARK_BOUNCER_JUMP);
			ParkData.Instance.jumpInWant = false;
			ParkData.Instance.hasShowJumpFill = false;
			ParkData.Instance.jumpFillOnceTimes = 0;
		}
	}
}
