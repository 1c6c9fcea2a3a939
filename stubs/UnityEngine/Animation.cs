// Stand-in for Unity's legacy Animation: plays its clips over frames (a clip ends after its
// length) and keeps the clip last played. A clip the missing art would hold is a blank one of
// length 0, made when asked for by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        static readonly List<Animation> s_Playing = new List<Animation>();

        static Animation()
        {
            EngineLoop.AfterUpdate += Advance;
            EngineLoop.Resetting += s_Playing.Clear;
        }

        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [System.NonSerialized] AnimationClip m_Playing;
        [System.NonSerialized] float m_Time;

        public AnimationClip clip { get; set; }
        /// <summary>Kept only: clips from the missing art have no length, so playing on awake shows nothing.</summary>
        public bool playAutomatically { get; set; } = true;

        /// <summary>The clip that Play started last (not part of Unity's API; for the host and tests).</summary>
        [field: System.NonSerialized] public AnimationClip lastPlayedClip { get; private set; }

        public bool isPlaying { get { return m_Playing != null; } }

        public AnimationClip GetClip(string name)
        {
            AnimationClip found = m_Clips.Find(c => c != null && c.name == name);
            if (found == null && clip != null && clip.name == name) found = clip;
            if (found == null)
            {
                found = new AnimationClip { name = name };
                m_Clips.Add(found);
            }
            return found;
        }

        public bool Play()
        {
            if (clip == null) return false;
            return Begin(clip);
        }

        public bool Play(string animation) { return Begin(GetClip(animation)); }

        bool Begin(AnimationClip c)
        {
            if (!isActiveAndEnabled) return false;
            m_Playing = c;
            lastPlayedClip = c;
            m_Time = 0f;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
            return true;
        }

        public void Stop()
        {
            m_Playing = null;
            s_Playing.Remove(this);
        }

        static void Advance()
        {
            foreach (Animation a in s_Playing.ToArray())
            {
                if (a == null || !a.isActiveAndEnabled)
                {
                    s_Playing.Remove(a);
                    if (!ReferenceEquals(a, null)) a.m_Playing = null;
                    continue;
                }
                a.m_Time += Time.deltaTime;
                if (a.m_Time >= a.m_Playing.length) a.Stop();
            }
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; the host sets it for a clip it makes.</summary>
        public float length { get; set; }
    }
}
