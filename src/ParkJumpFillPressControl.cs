/*
 * Counts one pump press when the nearest hit under the mouse is named targetName and jumpInWant is
 * set. While jumpPumpInPress is true, presses return early. Each accepted press increments
 * jumpFillOnceTimes and raises parkJumpBedBigger, which ParkJumpControl answers by growing the
 * bed.
 */
using UnityEngine;

public class ParkJumpFillPressControl : MonoBehaviour
{

    public string targetName = string.Empty;

    void OnMouseDown()
    {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit) && (hit.transform.name == targetName && ParkData.Instance.jumpInWant))
        {
            //播放动画

            if(ParkData.Instance.jumpPumpInPress){
                return;
            }

            ParkData.Instance.parkShowGuide.Dispatch(false, new[] {Vector2.zero, Vector2.zero}, false, false);

            ParkData.Instance.parkPlaySound.Dispatch("8.09");
            ParkData.Instance.jumpPumpInPress = true;
            ParkData.Instance.jumpFillOnceTimes++;
            ParkData.Instance.jumpInWant = true;
            ParkData.Instance.parkJumpBedBigger.Dispatch();
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.InflatableFill, ParkData.PARK_JUMP_PUMP_PRESS);
            ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Inflatable, false);
        }

    }
}
