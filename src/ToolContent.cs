using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pick of a tool (a colour or a stamp): the colour it draws with and the images the cursor
/// takes while it is picked.
/// </summary>
public class ToolContent : MonoBehaviour
{
    public Color value = Color.white;
    public Image CursorImg;
    public Image CursorIconImg;
    public Image CursorShadowImg;

    public void EnableSelection()
    {
        transform.localScale = Vector3.one * 1.2f;
    }

    public void DisableSelection()
    {
        transform.localScale = Vector3.one;
    }
}
