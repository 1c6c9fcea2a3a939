using UnityEngine;
using TabTale.Zenmenia;

/// <summary>
/// Small helpers for the UI layer and for building objects at run time.
/// </summary>
public static class CCTool
{
    /// <summary>The screen point of a position in the UI camera's world.</summary>
    public static Vector3 GetUIToScreenPos(Vector3 pUIPos)
    {
        return GameMainController.UICamera.WorldToScreenPoint(pUIPos);
    }

    /// <summary>
    /// A copy of the prefab placed under the parent, keeping the prefab's local pose.
    /// </summary>
    public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
    {
        return Object.Instantiate(pPrefab, pParent.transform, false);
    }
}
