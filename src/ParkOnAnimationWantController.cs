/*
 * Animator state behaviour that raises a tool's want after every needTimes entries into its state.
 * The counter resets when it fires; with needTimes 2, the first entry does nothing and the second
 * dispatches. Swing and carousel also show the direction notice while their notice counts are
 * below 2. Ice cream shows the guide 100 pixels above the truck's screen point.
 */
using UnityEngine;
using TabTale.Zenmenia;

public class ParkOnAnimationWantController : StateMachineBehaviour
{
	public ParkToolType type;
    private int hasTimes = 0;
    public int needTimes = 1;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        hasTimes++;
        if (hasTimes >= needTimes){
            hasTimes = 0;
            ParkData.Instance.toggleParkWant.Dispatch(type, true);
            
            if (type == ParkToolType.Swing)
            {
                if (ParkData.Instance.swingNoticeTimes < 2)
                {
                    ParkData.Instance.parkShowDirNotice.Dispatch(true, 1);
                }

            }
            else if (type == ParkToolType.Carousel)
            {
                if (ParkData.Instance.carouselNoticeTimes < 2)
                {
                    ParkData.Instance.parkShowDirNotice.Dispatch(true, 0);
                }

            }
            else if (type == ParkToolType.Icecream)
            {
                var c = FindObjectOfType<ParkIceCreamTruckControl>();
                var v2 = ParkData.WorldToScenePoint(c.transform.position);
                v2.y += 100;
                ParkData.Instance.parkShowGuide.Dispatch(true, new[]{v2, v2},false,false);
            }
        }

    }
}
