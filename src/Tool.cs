using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drawing tool of the painting screen (a brush, a stamp or a bucket): how it draws, the contents
/// (colours or stamps) it offers with the one picked, and how the cursor shows it.
/// </summary>
public class Tool : MonoBehaviour
{
    public enum ToolFeature
    {
        Line,
        Stamp,
        Fill
    }

    public ToolFeature feature;
    public List<Transform> contents = new List<Transform>();
    // The content prefabs; contents holds their instances once the screen has made them.
    [HideInInspector]
    public List<Transform> initContents;
    public int selectedContentIndex;
    public bool useAsToolContent;
    public bool useAsCursor;
    public bool enableContentsShadow;
    public float contentRotation;
    public float cursorRotation;
    public Vector2 sliderContentsCellSize = new Vector2(100f, 100f);
    public Vector2 sliderContentsSpacing;
    public Material drawMaterial;
    public Sprite lineDotSprite;
    public float lineDotScaleFactor = 1f;
    public float lineThicknessFactor = 1f;
    public bool createLineDots;
    public bool createPaintLines = true;
    public AudioClip audioClip;

    void Awake()
    {
        initContents = new List<Transform>(contents);
    }

    public void EnableSelection()
    {
        transform.localScale = Vector3.one * 1.2f;
    }

    public void DisableSelection()
    {
        transform.localScale = Vector3.one;
    }
}
