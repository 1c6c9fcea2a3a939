using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A brush size button of the painting screen: value is the stroke width it gives, times the tool's
/// lineThicknessFactor. It is greyed out while the tool draws no lines.
/// </summary>
public class ThicknessSize : MonoBehaviour
{
    public float value = 1f;

    public void EnableSelection()
    {
        transform.localScale = Vector3.one * 1.2f;
    }

    public void DisableSelection()
    {
        transform.localScale = Vector3.one;
    }

    public void IsEnable(bool enable)
    {
        GetComponent<Image>().color = enable ? Color.white : Color.gray;
    }
}
