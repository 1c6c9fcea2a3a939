using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The extension methods the game calls on its collections and transforms.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>One item of the list or array, picked at random.</summary>
    public static T GetRandomItem<T>(this IList<T> pList)
    {
        return pList[UnityEngine.Random.Range(0, pList.Count)];
    }

    /// <summary>The first transform of that name under this one, at any depth, or null.</summary>
    public static Transform FindNode(this Transform pTrans, string pName)
    {
        foreach (Transform child in pTrans)
        {
            Transform found = child.name == pName ? child : child.FindNode(pName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
