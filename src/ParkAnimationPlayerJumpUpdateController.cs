/*
 * Watches the baby's jump state and, after two full loops, either ends the jump game or asks for
 * another pump round. The want branch increments jumpTotalFillTimes and shows a hint: the hand on
 * the first round, otherwise a guide at the pump when hasShowJumpFill is clear. The end flag makes
 * that branch run once per entry, and exiting the state clears it.
 */
using UnityEngine;

/// <summary>
/// 宝宝跳床部分宝宝向上跳的动画
/// </summary>
public class ParkAnimationPlayerJumpUpdateController : StateMachineBehaviour {
	bool end;
	float need_loop_times = 2f;
	
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate(animator, stateInfo, layerIndex);
		
		//说明一次完整的宝宝大的动画表演已经完成
		if (end){
			return;
		}
		
		if (stateInfo.normalizedTime >= need_loop_times && stateInfo.IsName (ParkData.PARK_JUMP_BABY_JUMP)) {
			// At 3 rounds the baby and bouncer fly off and parkJumpGameOver fires; this branch
			// returns before end is set.
			if (ParkData.Instance.jumpTotalFillTimes >= 3) {
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_JUMP_BABY_FLY);
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Inflatable, ParkData.PARK_BOUNCER_FLY);
				ParkData.Instance.parkJumpGameOver.Dispatch ();
				ParkData.Instance.parkPlaySound.Dispatch ("8.10");
				return;
			} else {
				
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_JUMP_BABY_WANT_FILL);
				ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Inflatable, ParkData.PARK_BOUNCER_WANT);
				ParkData.Instance.jumpInWant = true;
				
				// Counted before the hint check, so the first round sees 1 and gets the hand.
				ParkData.Instance.jumpTotalFillTimes++;
				//显示小手
				if (!ParkData.Instance.hasShowJumpFill){
					if (ParkData.Instance.jumpTotalFillTimes == 1) {
						ParkData.Instance.hasShowJumpFill = true;
						ParkData.Instance.parkShowJumpHand.Dispatch (true);
					} else {
						ParkJumpFillPressControl pump = GameObject.FindObjectOfType<ParkJumpFillPressControl> ();
						Vector3 vector1 = pump.transform.position;
						vector1.x -= 0.15f;
						vector1.y +=0.06f;
						vector1 =ParkData.WorldToScenePoint (vector1);
						
						ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{ vector1, vector1 },false,false);
					}
					
				}
				
			}
			end = true;
			
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit(animator, stateInfo, layerIndex);
		end = false;
	}
}
