using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sets the drag threshold from a physical distance, so it feels the same on every screen density.
/// </summary>
public class AutoSetPixelDragThreshold : MonoBehaviour
{
    private const float inchToCm = 2.54f;

    [SerializeField]
    private int dragFactor = 5;

    [SerializeField]
    private float dragThresholdCM = 0.5f;

    [SerializeField]
    private float curValue = 5;
	void Start ()
    {
        // A device that reports no dpi keeps the event system's own threshold.
        if (EventSystem.current == null || Screen.dpi <= 0)
        {
            return;
        }
        // Example: 0.5 cm at 326 dpi gives 0.5 * 326 / 2.54 = 64 pixels.
        curValue = (int)((dragThresholdCM * Screen.dpi) / inchToCm);
        EventSystem.current.pixelDragThreshold = (int)((dragThresholdCM * Screen.dpi) / inchToCm);
    }
}
