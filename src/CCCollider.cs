using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds what lies under a screen point.
/// </summary>
public static class CCCollider
{
    /// <summary>The components of type T on every collider that the camera's ray through the screen point hits.</summary>
    public static List<T> GetComponents<T>(Camera pCamera, Vector3 pScreenPos) where T : Component
    {
        List<T> pList = new List<T>();
        foreach (RaycastHit pHit in Physics.RaycastAll(pCamera.ScreenPointToRay(pScreenPos)))
        {
            T pComponent = pHit.collider.GetComponent<T>();
            if (pComponent != null)
            {
                pList.Add(pComponent);
            }
        }
        return pList;
    }
}
