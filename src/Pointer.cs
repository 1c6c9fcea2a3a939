using UnityEngine;

/// <summary>
/// A page dot of the album: pressed, it takes the album to the character at targetIndex.
/// </summary>
public class Pointer : MonoBehaviour
{
    public int targetIndex;
}
