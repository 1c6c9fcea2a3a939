/*
 * In Start, resizes its own RectTransform to the rect size of the nearest CanvasScaler's
 * RectTransform, found by searching upward. It then draws its current rect as an IMGUI label every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestScale : MonoBehaviour {

    public CanvasScaler targetScaler;

    private RectTransform parentRectTrans;
    private RectTransform selfRectTrans;

    void Start() {
        parentRectTrans = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        selfRectTrans = GetComponent<RectTransform>();
        Vector2 pSize = parentRectTrans.rect.size;
        Vector2 size = selfRectTrans.rect.size;

        // The size gap is split between the two offsets by pivot. For example, a parent 1000 wide,
        // self 800 and pivot x 0.5 give a gap of 200. offsetMin.x drops by 100 and offsetMax.x
        // rises by 100, so the width becomes 1000 and the pivot point stays in place.
        Vector2 missingSize = pSize - size;
        selfRectTrans.offsetMin = selfRectTrans.offsetMin - new Vector2(missingSize.x * selfRectTrans.pivot.x, missingSize.y * selfRectTrans.pivot.y);
        selfRectTrans.offsetMax = selfRectTrans.offsetMax + new Vector2(missingSize.x * (1f - selfRectTrans.pivot.x), missingSize.y * (1f - selfRectTrans.pivot.y));
    }

    void OnGUI() {
        GUI.Label(new Rect(0f, 0f, 500f, 300f), GetComponent<RectTransform>().rect.ToString());
    }

}
