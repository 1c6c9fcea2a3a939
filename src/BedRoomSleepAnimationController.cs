/*
 * Animator state behaviour that waits for the state named aniName to reach normalized time 2, the
 * end of its second loop for a looping clip. It then switches the body to BED_SLEEP_2 when the
 * radio is the current tool, and to BED_SLEEP_1 otherwise.
 */
using UnityEngine;

public class BedRoomSleepAnimationController : StateMachineBehaviour {

    /// <summary>
    /// Set once the switch fires so it runs once per visit to the state; entry and exit both clear
    /// it.
    /// </summary>
    private bool exit;

    public string aniName = string.Empty;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        exit = false;
    }

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        if (exit)
            return;
        if (stateInfo.IsName(aniName) && stateInfo.normalizedTime >= 2)
        {
            exit = true;
            switch (BedRoomData.Instance.currentUseToolType)
            {
                case BedRoomToolType.Radio:
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.BED_SLEEP_2);
                    break;
                default:
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.BED_SLEEP_1);
                    break;
            }
        }

	}

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        base.OnStateExit(animator, stateInfo, layerIndex);
        exit = false;
	}
}
