// Stand-in for Unity's UnityEngine.MonoBehaviour: messages found by name (EngineLoop), coroutines
// and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;

        /// <summary>
        /// Starts false in this stub, while Unity's MonoBehaviour starts with useGUILayout set to
        /// true.
        /// </summary>
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine quietly gives null here, while Unity throws a NullReferenceException
            // for it.
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = EngineLoop.Call(this, methodName, value == null ? null : new[] { value });
            IEnumerator routine = result as IEnumerator;
            if (routine == null || !gameObject.activeInHierarchy) return null;
            return EngineLoop.Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.Coroutines.Stop(this, c => c.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { EngineLoop.Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { EngineLoop.Coroutines.Stop(this, c => c.m_MethodName == methodName); }
        public void StopAllCoroutines() { EngineLoop.Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal object m_Waiting;
        internal Coroutine m_Parent;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> m_Predicate;
        public WaitUntil(System.Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly System.Func<bool> m_Predicate;
        public WaitWhile(System.Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Only ever 0 or 1 in this stub, while Unity reports the fractional progress of a running
        /// operation.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
