/*
 * On entering the state, unless clear-screen mode is on, re-enables tool dragging and reports the
 * current tool use finished.
 */
using UnityEngine;

public class BedRoomStandbyAnimationController : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (!BedRoomData.Instance.inClearScreen)
        {
            BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch(true);
            BedRoomData.Instance.bedRoomUseToolFinish.Dispatch();
        }
	}
}
