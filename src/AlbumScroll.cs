using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The album's strip of characters, a page each, with a pointer (dot) for each page; the current
/// character's pointer is lit.
/// </summary>
public class AlbumScroll : MonoBehaviour
{
    public RectTransform pages;
    public float pageWidth;
    public Pointer[] pointers;

    public void DisableCurrentPointer()
    {
        LightCurrentPointer(false);
    }

    public void GoToCurrentCharacter()
    {
        pages.anchoredPosition = new Vector2(-Character.currentCharacterIndex * pageWidth, pages.anchoredPosition.y);
        LightCurrentPointer(true);
    }

    private void LightCurrentPointer(bool lit)
    {
        foreach (Pointer pointer in pointers)
        {
            if (pointer.targetIndex == Character.currentCharacterIndex)
                pointer.GetComponent<Image>().color = lit ? Color.white : Color.gray;
        }
    }
}
