/*
 * Animator state behaviour that, at the end of the standby clip named isName, reads the baby's
 * mood and picks the next body animation from it. The mood arrives through a response signal whose
 * listener is added on state entry and removed on exit, and each read is preceded by a request
 * dispatch. Low moods also decide whether the tools are handed back to the player or the head hit
 * area is shown.
 */
using UnityEngine;

public class BedRoomStandby1AnimationController : StateMachineBehaviour
{
    /// <summary>
    /// Last value delivered by onGetMoodValueHandler; it keeps that value between visits to the
    /// state.
    /// </summary>
    private float moodValue;

    public string isName = string.Empty;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        base.OnStateEnter(animator, stateInfo, layerIndex);
        BedRoomData.Instance.bedroomResponseMoodValue.AddListener(onGetMoodValueHandler);
        BedRoomData.Instance.bedroomRequestMoodValue.Dispatch();
        // On entry, the head hit area is shown only when the comb is in use and the mood is
        // positive.
        if (moodValue > 0 && BedRoomData.Instance.currentUseToolType == BedRoomToolType.Comb)
        {
            BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(true);
        }
        else
        {
            BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(false);
        }
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        base.OnStateUpdate(animator, stateInfo, layerIndex);
        // Fires once the clip has reached the end of its first loop.
        if (stateInfo.IsName(isName) && stateInfo.normalizedTime >= 1)
        {
            BedRoomData.Instance.bedroomRequestMoodValue.Dispatch();
            string pose = string.Empty;
            // Mood bands: exactly 0 cries; above 0 and below 0.25 screams or poses; from 0.25 to
            // below 0.5 speaks or poses. Anything else, including 0.5 and above or a negative
            // value, returns to standby.
            if (moodValue == 0)
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, ParkData.COMMON_CRY);
                // Outside the "common_standby_1" state and clear-screen mode, dragging is
                // re-enabled and the tool use is finished; otherwise only the head hit area is
                // shown.
                if (isName != "common_standby_1" && !BedRoomData.Instance.inClearScreen)
                {
                    BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch(true);
                    BedRoomData.Instance.bedRoomUseToolFinish.Dispatch();
                }
                else
                {
                    BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(true);
                }
            }
            else if (moodValue > 0 && moodValue < 0.25f)
            {
                // For example, a mood of 0.1 with an empty pose from randomPose plays
                // COMMON_SCREAM.
                pose = randomPose();
                if (pose == string.Empty)
                {
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_SCREAM);
                }
                else
                {
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, pose);
                }
                if (isName != "common_standby_1" && !BedRoomData.Instance.inClearScreen)
                {
                    BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch(true);
                    BedRoomData.Instance.bedRoomUseToolFinish.Dispatch();
                }
                else
                {
                    BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(true);
                }
            }
            else if (moodValue >= 0.25f && moodValue < 0.5f)
            {
                pose = randomPose();
                if (pose == string.Empty)
                {
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
                }
                else
                {
                    BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, pose);
                }
                if (isName != "common_standby_1" && !BedRoomData.Instance.inClearScreen)
                {
                    BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch(true);
                    BedRoomData.Instance.bedRoomUseToolFinish.Dispatch();
                }
                else
                {
                    BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch(true);
                }
            }
            else
            {
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.COMMON_STANDBY);
            }
        }
	}

    private string randomPose()
    {
        string cmd = string.Empty;
        // Returns empty about half the time. Otherwise the int bounds of Random.Range give a pose
        // number from 1 to 6, such as "common_pose03_0".
        if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
        {
            cmd = "common_pose0"+UnityEngine.Random.Range(1, 7)+"_0";
        }
        return cmd;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        base.OnStateExit(animator, stateInfo, layerIndex);
        BedRoomData.Instance.bedroomResponseMoodValue.RemoveListener(onGetMoodValueHandler);
	}

    private void onGetMoodValueHandler(float fvalue)
    {
        moodValue = fvalue;
    }
}
