using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What is drawn on one character: the strokes and stamps are its children; it keeps the sorting
/// order of the last one, the order of the last fill, and its parts' colours and orders by name.
/// </summary>
public class DrawingContents : MonoBehaviour
{
    public int currentSortingOrder;
    public int lastPartSortingOrder;
    public Dictionary<string, Color> characterPartsColors = new Dictionary<string, Color>();
    public Dictionary<string, int> characterPartsSortingOrder = new Dictionary<string, int>();
}
