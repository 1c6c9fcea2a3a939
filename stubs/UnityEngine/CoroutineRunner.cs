// Part of the engine stand-in: runs coroutines as Unity does. A coroutine's first step runs at
// once; yield null and WaitForSeconds resume after the next Update, WaitForEndOfFrame at the end
// of the frame, a nested IEnumerator or Coroutine when it has finished, an AsyncOperation when done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal sealed class CoroutineRunner
    {
        readonly List<Coroutine> m_Running = new List<Coroutine>();
        readonly Dictionary<Coroutine, int> m_YieldFrame = new Dictionary<Coroutine, int>();
        readonly Dictionary<Coroutine, long> m_YieldSeq = new Dictionary<Coroutine, long>();
        readonly Dictionary<Coroutine, float> m_Due = new Dictionary<Coroutine, float>();
        long m_Seq;

        public Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            m_Running.Add(co);
            Step(co);
            return co;
        }

        public void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in m_Running.Where(c => c.m_Owner == owner && match(c)).ToArray()) Finish(co, false);
        }

        public void Clear()
        {
            m_Running.Clear();
            m_YieldFrame.Clear();
            m_YieldSeq.Clear();
            m_Due.Clear();
        }

        void Step(Coroutine co)
        {
            if (co.m_Done) return;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.m_Done) return;
            if (!more)
            {
                Finish(co, true);
                return;
            }
            object y = co.m_Routine.Current;
            m_YieldFrame[co] = Time.frameCount;
            m_YieldSeq[co] = ++m_Seq;
            if (y is WaitForSeconds w) m_Due[co] = Time.time + w.m_Seconds;
            if (y is IEnumerator nested)
            {
                Coroutine child = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested, m_Parent = co };
                co.m_Waiting = child;
                m_Running.Add(child);
                Step(child);
                return;
            }
            if (y is Coroutine other && !other.m_Done)
            {
                other.m_Parent = co;
                co.m_Waiting = other;
                return;
            }
            co.m_Waiting = y is Coroutine ? null : y;
        }

        void Finish(Coroutine co, bool completed)
        {
            co.m_Done = true;
            m_Running.Remove(co);
            m_YieldFrame.Remove(co);
            m_YieldSeq.Remove(co);
            m_Due.Remove(co);
            Coroutine parent = co.m_Parent;
            if (completed && parent != null && !parent.m_Done && parent.m_Waiting == co)
            {
                parent.m_Waiting = null;
                Step(parent);
            }
        }

        bool Ready(Coroutine co)
        {
            object w = co.m_Waiting;
            if (w is Coroutine || w is WaitForEndOfFrame) return false;
            if (m_YieldFrame.TryGetValue(co, out int frame) && frame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= m_Due[co];
            if (w is AsyncOperation op) return op.isDone;
            // Any yielded value not checked above resumes after the next frame's Update, the same
            // as yield null. Unity, for example, resumes after the next FixedUpdate when
            // WaitForFixedUpdate is yielded.
            return true;
        }

        public void ResumeFrame()
        {
            foreach (Coroutine co in m_Running.ToArray())
                if (!co.m_Done && Ready(co)) Step(co);
        }

        public void ResumeEndOfFrame()
        {
            long start = ++m_Seq;
            foreach (Coroutine co in m_Running.ToArray())
                if (!co.m_Done && co.m_Waiting is WaitForEndOfFrame && m_YieldSeq[co] < start) Step(co);
        }
    }
}
