using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the characters of the painting screen in their order; the game reaches it through
/// instance.
/// </summary>
public class CharactersCanvas : MonoBehaviour
{
    public static CharactersCanvas instance;

    public List<Transform> characters = new List<Transform>();

    void Awake()
    {
        instance = this;
    }
}
