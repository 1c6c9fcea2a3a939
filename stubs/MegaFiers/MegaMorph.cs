// Stand-in for MegaFiers' MegaMorph: the morph component of a face mesh. It keeps the percent set
// for each channel; nothing is deformed.
using System.Collections.Generic;
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
    readonly Dictionary<int, float> m_Percents = new Dictionary<int, float>();

    public void SetPercent(int channel, float percent)
    {
        m_Percents[channel] = percent;
    }

    // The read side of SetPercent, for the host and the tests.
    public float GetPercent(int channel)
    {
        float percent;
        return m_Percents.TryGetValue(channel, out percent) ? percent : 0f;
    }
}
