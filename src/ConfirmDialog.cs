using UnityEngine;

/// <summary>
/// A yes-or-no dialog of the painting screen: it stays active so that it can be found by name, and
/// shows or hides its children.
/// </summary>
public class ConfirmDialog : MonoBehaviour
{
    public void Show()
    {
        SetChildrenActive(true);
    }

    public void Hide()
    {
        SetChildrenActive(false);
    }

    private void SetChildrenActive(bool active)
    {
        foreach (Transform child in transform)
            child.gameObject.SetActive(active);
    }
}
