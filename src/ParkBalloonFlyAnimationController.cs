/*
 * Fades the player's shadow during a fly state: with isUp its base scale is multiplied by 1 minus
 * normalizedTime, otherwise by normalizedTime, and exit restores the base scale. At normalizedTime
 * 0.25 going up, the shadow is 0.75 of base.
 */
using UnityEngine;
using TabTale.Zenmenia;

public class ParkBalloonFlyAnimationController : StateMachineBehaviour
{
	private GamePlayerShadowController shadow;
	public bool isUp=true;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter (animator, stateInfo, layerIndex);
		//影子控制器
		shadow = FindObjectOfType<GamePlayerShadowController>();
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate (animator, stateInfo, layerIndex);
		if (shadow != null) {
			// Above 1 the last scale is kept until exit.
			if (stateInfo.normalizedTime <= 1) {
				Vector3 scale =shadow.scale;
				if (isUp) {
					float t=1-stateInfo.normalizedTime;
					t=t<0?0:t;
					//影子渐小
					scale *=t;
				} else {
					//影子渐大
					scale *=stateInfo.normalizedTime;
				}
				shadow.getShadowTrans().localScale = scale;
			}
		}

	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit (animator, stateInfo, layerIndex);
		if (shadow != null) {
			shadow.getShadowTrans ().localScale=shadow.scale;
		}
	}
}
