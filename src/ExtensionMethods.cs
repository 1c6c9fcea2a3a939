using System.Collections.Generic;

/// <summary>
/// The extension methods the game calls on its collections.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>One item of the list or array, picked at random.</summary>
    public static T GetRandomItem<T>(this IList<T> pList)
    {
        return pList[UnityEngine.Random.Range(0, pList.Count)];
    }
}
