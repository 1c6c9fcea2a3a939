/*
 * The colour, width, order and material setters act on the LineRenderer at once. The dot sprite
 * and dot scale are only stored here and are read when later points arrive.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One brush stroke: the points it passes feed its LineRenderer (when createPaintLines is set) and,
/// with a dot sprite, leave a round dot each. A point too near the last one is not kept.
/// </summary>
public class Line : MonoBehaviour
{
    public bool createPaintLines = true;
    public float minPointDistance = 0.05f;

    private List<Vector3> points = new List<Vector3>();
    private Sprite dotSprite;
    private float dotScaleFactor = 1f;

    public void AddPoint(Vector3 point)
    {
        // With a minimum of 0.05, a point 0.03 from the last one is dropped; the first point is
        // always kept.
        if (points.Count > 0 && Vector3.Distance(points[points.Count - 1], point) < minPointDistance)
            return;

        points.Add(point);
        // The renderer is fetched even when createPaintLines is off, because the dots read its
        // width, colour and order.
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        if (createPaintLines)
        {
            lineRenderer.positionCount = points.Count;
            lineRenderer.SetPosition(points.Count - 1, point);
        }
        if (dotSprite != null)
        {
            SpriteRenderer dot = new GameObject("Dot").AddComponent<SpriteRenderer>();
            dot.transform.SetParent(transform);
            dot.transform.position = point;
            // A dot takes the width, colour and order the renderer has when its point is added, so
            // setters called after some points only change the dots that come later.
            dot.transform.localScale = Vector3.one * lineRenderer.startWidth * dotScaleFactor;
            dot.sprite = dotSprite;
            dot.color = lineRenderer.startColor;
            dot.sortingOrder = lineRenderer.sortingOrder;
        }
    }

    public int GetPointsCount()
    {
        return points.Count;
    }

    public void SetSortingOrder(int sortingOrder)
    {
        GetComponent<LineRenderer>().sortingOrder = sortingOrder;
    }

    public void SetMaterial(Material material)
    {
        GetComponent<LineRenderer>().sharedMaterial = material;
    }

    public void SetDotSprite(Sprite sprite)
    {
        dotSprite = sprite;
    }

    public void SetDotScaleFactors(float factor)
    {
        dotScaleFactor = factor;
    }

    public void SetColor(Color color)
    {
        GetComponent<LineRenderer>().startColor = color;
        GetComponent<LineRenderer>().endColor = color;
    }

    public void SetWidth(float startWidth, float endWidth)
    {
        GetComponent<LineRenderer>().startWidth = startWidth;
        GetComponent<LineRenderer>().endWidth = endWidth;
    }
}
