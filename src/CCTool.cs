using UnityEngine;
using TabTale.Zenmenia;

/// <summary>
/// Small helpers for the UI layer.
/// </summary>
public static class CCTool
{
    /// <summary>The screen point of a position in the UI camera's world.</summary>
    public static Vector3 GetUIToScreenPos(Vector3 pUIPos)
    {
        return GameMainController.UICamera.WorldToScreenPoint(pUIPos);
    }
}
