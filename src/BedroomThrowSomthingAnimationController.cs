/*
 * Animator state behaviour that dispatches a one-shot bedroom signal when a named throw animation
 * reaches hitTime. The radio throw shows the break screen and the milk throw shows the clear
 * screen. Each flag fires at most once per entry into the state.
 */
using UnityEngine;

public class BedroomThrowSomthingAnimationController : StateMachineBehaviour
{
	public string animationName = string.Empty;
	public float hitTime = 0;

	private bool radioThrowHit;
	private bool milkThrowHit;

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate(animator, stateInfo, layerIndex);
		// normalizedTime is progress through the state, with 0.5 meaning halfway through the first
		// loop, so a hitTime of 0.5 fires midway; the flags then block repeats on later updates.
		if(stateInfo.normalizedTime >= hitTime && stateInfo.IsName(animationName))
		{
			switch (animationName) {
			
			case "bedroom_throw_radio":
                if (radioThrowHit)
                {
                    return;
                }
                radioThrowHit = true;
                    BedRoomData.Instance.showBedroomBreakScreen.Dispatch();
			
				break;
            case "kitchen_throw_milk":
                if (milkThrowHit)
                {
                    return;
                }
                milkThrowHit = true;
                BedRoomData.Instance.showBedroomClearScreen.Dispatch();

                break;
			
			default:
				break;
			}
		}
	}

    /// <summary>
    /// Resetting both flags lets the next play of the state fire again.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        radioThrowHit = false;
        milkThrowHit = false;
    }
}
