using UnityEngine;

/// <summary>
/// The width and height of a RectTransform's rect; setting one resizes the rect around its pivot
/// with the anchors kept.
/// </summary>
public static class RectTransformExtensions
{
    public static float GetWidth(this RectTransform pTrans)
    {
        return pTrans.rect.width;
    }

    public static float GetHeight(this RectTransform pTrans)
    {
        return pTrans.rect.height;
    }

    public static void SetWidth(this RectTransform pTrans, float pWidth)
    {
        pTrans.sizeDelta = new Vector2(pTrans.sizeDelta.x + pWidth - pTrans.rect.width, pTrans.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform pTrans, float pHeight)
    {
        pTrans.sizeDelta = new Vector2(pTrans.sizeDelta.x, pTrans.sizeDelta.y + pHeight - pTrans.rect.height);
    }
}
