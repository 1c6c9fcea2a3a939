/*
 * Turns a tap on the truck into one add-scoop step while ParkData's iceTruckCanClick allows it.
 * After OnMouseDown, a fresh raycast from the mouse must hit a transform named truckName before
 * the animation, parkAddIce, guide hiding and sound fire.
 */
using UnityEngine;

public class ParkIceCreamTruckControl : MonoBehaviour
{
    public string truckName = string.Empty;

    void OnMouseDown()
    {
        if (!ParkData.Instance.iceTruckCanClick)
        {
            return;
        }
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.transform.name == truckName)
            {
                //播放唱歌动画
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.IcecreamTruck, ParkData.PARK_ICE_TRUCK_DIANJI);
                ParkData.Instance.parkAddIce.Dispatch();
                ParkData.Instance.parkShowGuide.Dispatch(false, new[] {Vector2.zero, Vector2.zero}, false, false);
                ParkData.Instance.parkPlaySound.Dispatch("8.07");
            }
        }
    }

}
