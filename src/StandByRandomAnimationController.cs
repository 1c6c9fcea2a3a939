/*
 * Animator state behaviour that jumps to a random pose after the standby clip has looped one to
 * three times; entering the state also asks the park and bedroom views to show their head hit
 * areas.
 */
using UnityEngine;
using System;

public class StandByRandomAnimationController : StateMachineBehaviour {
	
	private int loopTimes = 1;
	private  string[] posList  = new string[] {
		"common_pose01",
		"common_pose02",
		"common_pose03",
		"common_pose04",
		"common_pose05",
		"common_pose06"
	};
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,int layerIndex){
		base.OnStateEnter (animator,stateInfo,layerIndex);
		
		// The integer range excludes 4, which gives 1, 2 or 3 loops.
		loopTimes = UnityEngine.Random.Range(1,4);

		if(ParkData.Instance.currentTool != ParkToolType.Icecream && ParkData.Instance.currentTool != ParkToolType.Balloon)
		{
			ParkData.Instance.showParkHitHeadArea.Dispatch(true);
		}
		
		if(!BedRoomData.Instance.inClearScreen)
		{
			BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(true);
		}
	}
	
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		base.OnStateUpdate(animator,stateInfo,layerIndex);

		if(ParkData.Instance.inClearFace)
		{
			return;
		}
		
		// normalizedTime counts completed loops, so with loopTimes 2 the pose starts once standby
		// has played twice; this is skipped while the face is being cleared.
		if(stateInfo.IsName("common_standby" )  && stateInfo.normalizedTime >= loopTimes )
		{
			animator.Play(posList[UnityEngine.Random.Range(0,posList.Length)],0,0);
		}
	}
}
