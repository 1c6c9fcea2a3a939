// Stand-in for the LeanTween library: tweens of position, scale, rotation, alpha and plain values
// that really move over frames (driven after each Update), with their ease, delay, ping-pong
// loops, unscaled time and completion callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();

    static LeanTween()
    {
        // Unlike the library, which steps its tweens from the Update of a LeanTween component it
        // places in the scene, this stub steps them when EngineLoop raises AfterUpdate, and
        // Resetting drops every tween without completing it.
        EngineLoop.AfterUpdate += Update;
        EngineLoop.Resetting += s_Tweens.Clear;
    }

    static LTDescr Add(GameObject gameObject, float time, Func<Vector3> from, Action<Vector3> apply, Vector3 to)
    {
        LTDescr d = new LTDescr(gameObject, time, from, apply, to);
        s_Tweens.Add(d);
        return d;
    }

    static void Update()
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(d)) continue;
            if (d.gameObject == null)
            {
                s_Tweens.Remove(d);
                continue;
            }
            if (d.Step() && s_Tweens.Remove(d)) d.Complete();
        }
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.position, v => t.position = v, to);
    }

    /// <summary>Moves the anchored position (z: the local z).</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, time, () => new Vector3(rectTrans.anchoredPosition.x, rectTrans.anchoredPosition.y, rectTrans.localPosition.z), v =>
        {
            rectTrans.anchoredPosition = v;
            rectTrans.localPosition = new Vector3(rectTrans.localPosition.x, rectTrans.localPosition.y, v.z);
        }, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localPosition, v => t.localPosition = v, to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new Vector3(t.localPosition.x, 0f, 0f), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), new Vector3(to, 0f, 0f));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new Vector3(t.localPosition.y, 0f, 0f), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector3(to, 0f, 0f));
    }

    public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Vector3.zero, v => t.position = Spline(to, v.x), Vector3.right);
    }

    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => Vector3.zero, v => t.localPosition = Spline(to, v.x), Vector3.right);
    }

    /// <summary>A Catmull-Rom path through pts[1..n-2]; the first and last points only shape its ends.</summary>
    static Vector3 Spline(Vector3[] pts, float ratio)
    {
        if (pts.Length < 4) return pts.Length == 0 ? Vector3.zero : Vector3.LerpUnclamped(pts[0], pts[pts.Length - 1], ratio);
        int sections = pts.Length - 3;
        int i = Mathf.Min(Mathf.FloorToInt(Mathf.Clamp01(ratio) * sections), sections - 1);
        float u = ratio * sections - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale(rectTrans.gameObject, to, time); }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => new Vector3(t.localScale.y, 0f, 0f), v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z), new Vector3(to, 0f, 0f));
    }

    /// <summary>Turns the local Euler angles, each axis on its own.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => t.localEulerAngles, v => t.localEulerAngles = v, to);
    }

    /// <summary>Fades the UI graphics of the rect and its children.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        UnityEngine.UI.Graphic[] graphics = rectTrans.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
        return Add(rectTrans.gameObject, time, () => new Vector3(graphics.Length > 0 ? graphics[0].color.a : 1f, 0f, 0f), v =>
        {
            foreach (UnityEngine.UI.Graphic g in graphics)
                if (g != null) g.color = WithAlpha(g.color, v.x);
        }, new Vector3(to, 0f, 0f));
    }

    /// <summary>Fades the sprites, renderer materials and UI graphics of the object and its children.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, () => new Vector3(AlphaOf(gameObject), 0f, 0f), v =>
        {
            foreach (Component c in gameObject.GetComponentsInChildren<Component>(true))
            {
                if (c is SpriteRenderer sr) sr.color = WithAlpha(sr.color, v.x);
                else if (c is Renderer r) foreach (Material m in r.materials) m.color = WithAlpha(m.color, v.x);
                else if (c is UnityEngine.UI.Graphic g) g.color = WithAlpha(g.color, v.x);
            }
        }, new Vector3(to, 0f, 0f));
    }

    static float AlphaOf(GameObject gameObject)
    {
        foreach (Component c in gameObject.GetComponentsInChildren<Component>(true))
        {
            if (c is SpriteRenderer sr) return sr.color.a;
            if (c is Renderer r) return r.material.color.a;
            if (c is UnityEngine.UI.Graphic g) return g.color.a;
        }
        return 1f;
    }

    static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

    /// <summary>Calls callOnUpdate each frame with the value eased from 'from' to 'to'.</summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, () => new Vector3(from, 0f, 0f), v => callOnUpdate(v.x), new Vector3(to, 0f, 0f));
    }

    public static void cancel(GameObject gameObject)
    {
        s_Tweens.RemoveAll(d => d.gameObject == gameObject);
    }

    public static bool isTweening(GameObject gameObject)
    {
        return s_Tweens.Any(d => d.gameObject == gameObject);
    }
}
