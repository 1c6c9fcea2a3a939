using UnityEngine;
using TabTale;

public class BedRoomListenBookStartController  : StateMachineBehaviour {

	private bool hasEnd;

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateUpdate (animator, stateInfo, layerIndex);
		if (hasEnd) {
			return;
		}
		// This fires once per entry, at 90% of the read-book clip, so the book pop-up begins
		// before the clip ends.
		if (stateInfo.IsName (BedRoomData.BED_READBOOK) && stateInfo.normalizedTime >= 0.9f) {
			hasEnd = true;
			BedRoomData.Instance.bedRoomBeginPopBook.Dispatch ();
		}
	}

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter (animator, stateInfo, layerIndex);
		hasEnd = false;

	}
}
