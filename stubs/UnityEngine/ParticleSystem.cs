// Stand-in for Unity's UnityEngine.ParticleSystem: whether it plays (Play and Stop reach the
// systems below it, as Unity's withChildren default does; an untouched system plays on awake
// while active). No particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool? m_Playing;

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return gameObject.activeInHierarchy && (m_Playing ?? playOnAwake); }
        }

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = false;
        }
    }
}
