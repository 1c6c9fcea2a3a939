using UnityEngine;

/// <summary>
/// A part of a character, under its "Parts": it keeps the colour and sorting order it starts with,
/// so a cleaned character gets them back.
/// </summary>
public class CharacterPart : MonoBehaviour
{
    public int initialSortingOrder;
    private Color initialColor;

    void Awake()
    {
        initialSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
        initialColor = GetComponent<SpriteRenderer>().color;
    }

    public void ApplyInitialSortingOrder()
    {
        GetComponent<SpriteRenderer>().sortingOrder = initialSortingOrder;
    }

    public void ApplyInitialColor()
    {
        GetComponent<SpriteRenderer>().color = initialColor;
    }
}
