using UnityEngine;

/// <summary>
/// Tweened moves at a given speed.
/// </summary>
public static class CCAction
{
    /// <summary>Moves the object to the world height pY at pSpeed units a second.</summary>
    public static LTDescr MoveY(GameObject pObj, float pY, float pSpeed, LeanTweenType pEase)
    {
        Vector3 pPos = pObj.transform.position;
        return LeanTween.move(pObj, new Vector3(pPos.x, pY, pPos.z), Mathf.Abs(pPos.y - pY) / pSpeed).setEase(pEase);
    }
}
