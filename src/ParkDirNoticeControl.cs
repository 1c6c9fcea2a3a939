/*
 * Shows a looping swipe hint in which a hand slides left 615 units over 1.5 seconds and snaps
 * back, until the object is disabled. Each time it appears, the shown-count of the active tool
 * goes up, and dir mirrors the whole hint for the opposite direction.
 */
using UnityEngine;
using TabTale;
public class ParkDirNoticeControl : MonoBehaviour
{
    public RectTransform rect;
    public RectTransform handRect;

    private void OnEnable()
    {
        // These counters are read by the tools; the carousel stops showing the hint once its count
        // reaches 2.
        if (ParkData.Instance.currentTool == ParkToolType.Swing)
        {
            ParkData.Instance.swingNoticeTimes++;
        }
        else if (ParkData.Instance.currentTool == ParkToolType.Carousel)
        {
            ParkData.Instance.carouselNoticeTimes++;
        }
        onPlay();
    }

    private void OnDisable()
    {
        // Cancels the tween chain on the hand so that onPlayEnd does not restart it while hidden.
        LeanTween.cancel(handRect.gameObject);
        handRect.anchoredPosition = Vector3.zero;
    }

    private void onPlay()
    {
        LeanTween.move(handRect, new Vector2(-615, 0), 1.5f).setOnComplete(onPlayEnd);
    }

    private void onPlayEnd()
    {
        handRect.anchoredPosition = Vector3.zero;
        onPlay();
    }

    public void dir(bool b)
    {
        if (b == true)
        {
            rect.localScale = Vector3.one;
        }
        else
        {
            rect.localScale = new Vector3(-1, 1, 1);
        }
    }
}
