using UnityEngine;
using TabTale;

/// <summary>
/// Keeps the listen-to-book loop going for recordClipPlayTime seconds, then lets the current loop
/// cycle finish before dispatching the end animations.
/// </summary>
public class BedRoomListenBookLoopController : StateMachineBehaviour {
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	private float countTime ;
	private bool hasEnd;
	private int lastCount = 0;
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateEnter (animator, stateInfo, layerIndex);
		hasEnd = false;
		countTime = 0;
		lastCount = 0;
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateUpdate (animator, stateInfo, layerIndex);
		countTime += Time.deltaTime ;
		if (!hasEnd && countTime >= BedRoomData.Instance.recordClipPlayTime) {
			hasEnd = true;
			// The whole loop count is stored here so the end fires only after one more full cycle.
			// For example, at normalizedTime 2.4 the end fires at 3.0.
			lastCount = Mathf.FloorToInt (stateInfo.normalizedTime);
		}
		// This keeps dispatching on every frame until the animator leaves the state.
		if(hasEnd && (stateInfo.normalizedTime  - lastCount) >= 1){
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.BED_LISTENTOBOOK_End);
			BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Book, BedRoomData.BED_BOOK_LISTEN_END);
		}
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		base.OnStateExit (animator, stateInfo, layerIndex);
		countTime = 0;
		lastCount = 0;
		hasEnd = false;

	}
}
