/*
 * On entry to the Animator state named aniName, plays that state's sound through parkPlaySound or
 * runs its setup: hiding the jump shadow, or, for the swing-away state, starting the baby's second
 * swing-away animation and dispatching parkSwingBabyBack. Nothing happens when the entered state's
 * name differs from aniName.
 */
using UnityEngine;

/// <summary>
/// 监听动画进入.
/// </summary>
public class ParkAnimationEnterController : StateMachineBehaviour {
	public string aniName=string.Empty;
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter(animator, stateInfo, layerIndex);
		if (stateInfo.IsName (aniName)) {
			switch (aniName) {
			case "jump_bouncer_fly":
				ParkJumpControl jumpControl = GameObject.FindObjectOfType<ParkJumpControl> ();
				// Scaling the shadow to zero hides it while the bouncer flies; the first
				// ParkJumpControl found is used.
				jumpControl.shadow.localScale = Vector3.zero;

				break;
			case "park_carousel03_0":
				ParkData.Instance.parkPlaySound.Dispatch ("2.56");
				break;
			case "park_carousel04_01":
				ParkData.Instance.parkPlaySound.Dispatch ("2.57");
				break;
			case "park_want_swing":
				ParkData.Instance.parkPlaySound.Dispatch ("2.77");
				break;
			case "park_swing_03":
				ParkData.Instance.parkPlaySound.Dispatch ("2.93");
				break;
			case "park_balloonA03":
			case "park_balloonB03":
			case "park_balloonC03":
			case "park_balloonD03":
				ParkData.Instance.parkPlaySound.Dispatch ("2.92");
				break;
			case "park_jump_ready":
				ParkData.Instance.parkPlaySound.Dispatch ("2.71");
				break;
			case "park_jump_fly":
				ParkData.Instance.parkPlaySound.Dispatch ("2.70");
				break;
			case "park_swing_away_swing":
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BABY_SWING_AWAY_2);
				ParkData.Instance.parkSwingBabyBack.Dispatch ();
				break;
			}
		}
	}
}
