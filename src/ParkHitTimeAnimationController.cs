/*
 * Attached to an Animator state, this fires a one-time sound or swing-shadow signal once the state
 * named by animationName passes hitTime of its normalized time. For example, a hitTime of 0.4
 * fires 40% through the first play.
 */
using UnityEngine;

public class ParkHitTimeAnimationController : StateMachineBehaviour
{

    public float hitTime;
    /// <summary>
    /// One flag per supported clip. normalizedTime keeps growing on looping states and never drops
    /// back below hitTime, so the flags limit each effect to once per entry.
    /// </summary>
    private bool park_swing_02_Swing;
    private bool carousel01;
    private bool jump_bouncer_pa;
    private bool park_swing_away_swing;

    public string animationName = string.Empty;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        // Names other than the four in the switch do nothing.
        if (stateInfo.normalizedTime >= hitTime && stateInfo.IsName(animationName))
        {
            switch (animationName)
            {
                case "park_swing_02_Swing":
                    if (park_swing_02_Swing == true)
                    {
                        break;
                    }
                    park_swing_02_Swing = true;
                    ParkData.Instance.parkPlaySound.Dispatch("8.01");
                    ParkData.Instance.parkSwingToggleShadow.Dispatch(true);
                    break;

                case "carousel01":
                    if (carousel01 == true)
                    {
                        break;
                    }
                    carousel01 = true;
                    ParkData.Instance.parkPlaySound.Dispatch("8.01");
                    break;

                case "jump_bouncer_pa":
                    if (jump_bouncer_pa == true)
                    {
                        break;
                    }
                    jump_bouncer_pa = true;
                    ParkData.Instance.parkPlaySound.Dispatch("8.01");
                    break;

                case "park_swing_away_swing":
                    if (park_swing_away_swing == true)
                    {
                        break;
                    }
                    park_swing_away_swing = true;
                    ParkData.Instance.parkSwingToggleShadow.Dispatch(false);
                    break;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        // Clearing every flag on exit lets the effect fire again the next time the state is
        // entered.
        park_swing_02_Swing = false;
        carousel01 = false;
        jump_bouncer_pa = false;
        park_swing_away_swing = false;
    }
}
