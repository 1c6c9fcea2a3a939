/*
 * Drives the body animation of a looping standby state from a mood value. On entering, it
 * subscribes to mood responses, requests the mood, and shows the head hit area when the stored
 * mood is above zero. On each update after the named state has played through once, it requests
 * the mood again and picks the next body animation from the mood band. Only the response handler
 * writes the mood value, and the listener is removed on exit.
 */
using System;
using UnityEngine;

public class ParkStandby1AnimationController : StateMachineBehaviour
{
    public string isName = string.Empty;

    /// <summary>
    /// Last mood received through the response signal.
    /// </summary>
    private float moodValue;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        ParkData.Instance.parkResponseMoodValue.AddListener(onGetMoodValueHandler);
        // The check below reads moodValue right after this request, so it sees the new value only
        // if the response is dispatched back within this call.
        ParkData.Instance.parkRequestMoodValue.Dispatch();

        if (moodValue > 0)
        {
            ParkData.Instance.showParkHitHeadArea.Dispatch(true);
        }
        else
        {
            ParkData.Instance.showParkHitHeadArea.Dispatch(false);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        // normalizedTime reaches 1 at the end of the first full play; from then on the test passes
        // on each update while this state is current.
        if (stateInfo.IsName(isName) && stateInfo.normalizedTime >= 1)
        {
            string results = string.Empty;
            ParkData.Instance.parkRequestMoodValue.Dispatch();
            // Mood bands: exactly 0 plays the cry, (0, 0.25) a random pose or a scream, [0.25,
            // 0.5) a random pose or speech, and anything else, including negatives and 0.5 upward,
            // the standby clip.
            if (moodValue == 0)
            {
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_CRY);

                // Drag is turned on for the cry and low-mood bands, except when this behaviour
                // watches the state named common_standby_1.
                if (isName != "common_standby_1")
                {
                    ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
                }
            }
            else if ((moodValue > 0f) && (moodValue < 0.25f))
            {
                results = randomPose();
                if (results == string.Empty)
                {
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_SCREAM);
                }
                else
                {
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, results);
                }

                if (isName != "common_standby_1")
                {
                    ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
                }
            }
            else if ((moodValue >= 0.25f) && (moodValue < 0.5f))
            {
                results = randomPose();
                if (results == string.Empty)
                {
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
                }
                else
                {
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, results);
                }

                if (isName != "common_standby_1")
                {
                    ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
                }
            }
            else
            {
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_STANDBY);
            }
        }

    }

    /// <summary>
    /// Returns an empty string about half the time. Otherwise Range(1, 7) excludes 7, so a is 1 to
    /// 6; for example, a = 3 gives common_pose03_0.
    /// </summary>
    private string randomPose()
    {
        string result = string.Empty;
        float percent = UnityEngine.Random.Range(0f, 1f);
        if (percent > 0.5f)
        {
            int a = UnityEngine.Random.Range(1, 7);
            result = "common_pose0" + a.ToString() + "_0";
        }
        return result;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        // Matches the AddListener in OnStateEnter.
        ParkData.Instance.parkResponseMoodValue.RemoveListener(onGetMoodValueHandler);
    }

    private void onGetMoodValueHandler(float fvalue)
    {
        moodValue = fvalue;
    }
}
