using UnityEngine;

/// <summary>
/// A character that can be painted. currentCharacterIndex is the one being painted; being static,
/// it is kept over scene loads.
/// </summary>
public class Character : MonoBehaviour
{
    public static int currentCharacterIndex;

    public int index;
}
