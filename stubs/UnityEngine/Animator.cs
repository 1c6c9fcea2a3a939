// Stand-in for Unity's Mecanim: an Animator that keeps its parameters and the state last played
// (with the normalized time it was played at), AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour, whose callbacks tests call as the engine would.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [System.NonSerialized] string m_State;
        [System.NonSerialized] float m_NormalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }

        /// <summary>
        /// Any state name is accepted and becomes current at once, and layer is ignored. Unity
        /// applies Play at the animator's next update and warns about a state its controller lacks.
        /// The stored time never advances here, while Unity's normalizedTime grows as the state
        /// plays.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State, m_NormalizedTime);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
        }

        /// <summary>The state's name, or its full path on the base layer.</summary>
        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }

        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
