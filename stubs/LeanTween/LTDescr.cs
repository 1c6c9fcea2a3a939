// Stand-in for LeanTween's LTDescr: one tween and its settings, chained as the library's are.
using System;
using UnityEngine;

public class LTDescr
{
    readonly Func<Vector3> m_From;
    readonly Action<Vector3> m_Apply;
    readonly float m_Time;
    Vector3 m_Start;
    Vector3 m_To;
    bool m_Started;
    float m_Passed;
    float m_Delay;
    bool m_PingPong;
    bool m_IgnoreTimeScale;
    LeanTweenType m_Ease = LeanTweenType.linear;
    Action<float> m_OnUpdate;
    Action<object> m_OnCompleteObject;
    object m_OnCompleteParam;

    public Action onComplete;

    internal LTDescr(GameObject gameObject, float time, Func<Vector3> from, Action<Vector3> apply, Vector3 to)
    {
        this.gameObject = gameObject;
        m_Time = time;
        m_From = from;
        m_Apply = apply;
        m_To = to;
    }

    internal GameObject gameObject { get; private set; }

    public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }
    public LTDescr setDelay(float delay) { m_Delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { m_IgnoreTimeScale = useUnScaledTime; return this; }

    /// <summary>Back and forth without end, until cancelled.</summary>
    public LTDescr setLoopPingPong() { m_PingPong = true; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { m_OnCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteParam(object onCompleteParam) { m_OnCompleteParam = onCompleteParam; return this; }

    /// <summary>Called each frame with the eased ratio of the tween.</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { m_OnUpdate = onUpdate; return this; }

    /// <summary>Advances the tween by one frame; true when it has ended.</summary>
    internal bool Step()
    {
        float dt = m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_Delay > 0f)
        {
            m_Delay -= dt;
            if (m_Delay > 0f) return false;
            dt = -m_Delay;
        }
        if (!m_Started)
        {
            m_Started = true;
            m_Start = m_From();
        }
        m_Passed += dt;
        float ratio = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Passed / m_Time);
        float eased = Ease(m_Ease, ratio);
        m_Apply(Vector3.LerpUnclamped(m_Start, m_To, eased));
        m_OnUpdate?.Invoke(eased);
        if (ratio < 1f) return false;
        if (!m_PingPong) return true;
        Vector3 swap = m_Start;
        m_Start = m_To;
        m_To = swap;
        m_Passed = m_Time <= 0f ? 0f : m_Passed - m_Time;
        return false;
    }

    internal void Complete()
    {
        onComplete?.Invoke();
        m_OnCompleteObject?.Invoke(m_OnCompleteParam);
    }

    static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return -t * (t - 2f);
            case LeanTweenType.easeOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeOutElastic:
                return t <= 0f ? 0f : t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            // Any other type runs linear in this stub, while LeanTween gives each of its ease
            // types, such as easeInQuad, its own curve.
            default: return t;
        }
    }
}
