/*
 * Once the state named loopAniName reaches loopTimes full plays (normalized time 3.0 for three),
 * restarts layer 0 at a state from nextAnimation: the first entry, or a random one when random is
 * set.
 */
using UnityEngine;

/// <summary>
/// Limit loop animation controller.在Animator下面调用限制当前动画播放几次之后自动切换到下一个动画
/// 在Animator选中状态下，挂到Component上面
/// </summary>
public class LimitLoopAnimationController : StateMachineBehaviour {
	//当前状态动画即将切换的下一个状态动画名称
	public string[] nextAnimation;
	//总共需要播放的次数
	public int loopTimes = 1;
	//当前动画名称
	public string loopAniName = string.Empty;
	//是否从下一个动画中随机选取切换
	public bool random = true;

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateUpdate(animator, stateInfo, layerIndex);

		//调用此方法时候当前动画已经播放了几次
		if (stateInfo.IsName(loopAniName) && stateInfo.normalizedTime >= loopTimes) {
			if (!random) {
				animator.Play (nextAnimation [0],0,0);
			} else {
				int randomCount = nextAnimation.Length;
				// Integer Random.Range excludes the maximum, so three names give index 0, 1 or 2.
				animator.Play(nextAnimation[Random.Range(0,randomCount)],0,0);
			}
		}
	}
}
