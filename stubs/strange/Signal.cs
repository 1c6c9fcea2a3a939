// Stand-in for strange.io's signals: typed listeners (each added once), one-shot listeners, and
// the commands bound to the signal, which run after the listeners on every Dispatch.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal
    {
        internal readonly List<Action<object[]>> m_CommandListeners = new List<Action<object[]>>();

        /// <summary>The payload types, in order.</summary>
        public Type[] GetTypes()
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.Namespace == typeof(BaseSignal).Namespace) return t.GetGenericArguments();
            return Type.EmptyTypes;
        }

        protected void DispatchToCommands(params object[] args)
        {
            foreach (Action<object[]> run in m_CommandListeners.ToArray()) run(args);
        }

        protected static void Add<TDelegate>(List<TDelegate> list, TDelegate callback)
        {
            if (callback != null && !list.Contains(callback)) list.Add(callback);
        }

        protected static void Fire<TDelegate>(List<TDelegate> listeners, List<TDelegate> once, Action<TDelegate> call)
        {
            foreach (TDelegate listener in listeners.ToArray()) call(listener);
            TDelegate[] oneShot = once.ToArray();
            once.Clear();
            foreach (TDelegate listener in oneShot) call(listener);
        }
    }

    public class Signal : BaseSignal
    {
        readonly List<Action> m_Listeners = new List<Action>();
        readonly List<Action> m_Once = new List<Action>();

        public void AddListener(Action callback) { Add(m_Listeners, callback); }
        public void AddOnce(Action callback) { Add(m_Once, callback); }
        public void RemoveListener(Action callback) { m_Listeners.Remove(callback); m_Once.Remove(callback); }
        public void RemoveAllListeners() { m_Listeners.Clear(); m_Once.Clear(); }

        public void Dispatch()
        {
            Fire(m_Listeners, m_Once, l => l());
            DispatchToCommands();
        }
    }

    public class Signal<T> : BaseSignal
    {
        readonly List<Action<T>> m_Listeners = new List<Action<T>>();
        readonly List<Action<T>> m_Once = new List<Action<T>>();

        public void AddListener(Action<T> callback) { Add(m_Listeners, callback); }
        public void AddOnce(Action<T> callback) { Add(m_Once, callback); }
        public void RemoveListener(Action<T> callback) { m_Listeners.Remove(callback); m_Once.Remove(callback); }
        public void RemoveAllListeners() { m_Listeners.Clear(); m_Once.Clear(); }

        public void Dispatch(T arg)
        {
            Fire(m_Listeners, m_Once, l => l(arg));
            DispatchToCommands(arg);
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        readonly List<Action<T, U>> m_Listeners = new List<Action<T, U>>();
        readonly List<Action<T, U>> m_Once = new List<Action<T, U>>();

        public void AddListener(Action<T, U> callback) { Add(m_Listeners, callback); }
        public void AddOnce(Action<T, U> callback) { Add(m_Once, callback); }
        public void RemoveListener(Action<T, U> callback) { m_Listeners.Remove(callback); m_Once.Remove(callback); }
        public void RemoveAllListeners() { m_Listeners.Clear(); m_Once.Clear(); }

        public void Dispatch(T arg1, U arg2)
        {
            Fire(m_Listeners, m_Once, l => l(arg1, arg2));
            DispatchToCommands(arg1, arg2);
        }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        readonly List<Action<T, U, V>> m_Listeners = new List<Action<T, U, V>>();
        readonly List<Action<T, U, V>> m_Once = new List<Action<T, U, V>>();

        public void AddListener(Action<T, U, V> callback) { Add(m_Listeners, callback); }
        public void AddOnce(Action<T, U, V> callback) { Add(m_Once, callback); }
        public void RemoveListener(Action<T, U, V> callback) { m_Listeners.Remove(callback); m_Once.Remove(callback); }
        public void RemoveAllListeners() { m_Listeners.Clear(); m_Once.Clear(); }

        public void Dispatch(T arg1, U arg2, V arg3)
        {
            Fire(m_Listeners, m_Once, l => l(arg1, arg2, arg3));
            DispatchToCommands(arg1, arg2, arg3);
        }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        readonly List<Action<T, U, V, W>> m_Listeners = new List<Action<T, U, V, W>>();
        readonly List<Action<T, U, V, W>> m_Once = new List<Action<T, U, V, W>>();

        public void AddListener(Action<T, U, V, W> callback) { Add(m_Listeners, callback); }
        public void AddOnce(Action<T, U, V, W> callback) { Add(m_Once, callback); }
        public void RemoveListener(Action<T, U, V, W> callback) { m_Listeners.Remove(callback); m_Once.Remove(callback); }
        public void RemoveAllListeners() { m_Listeners.Clear(); m_Once.Clear(); }

        public void Dispatch(T arg1, U arg2, V arg3, W arg4)
        {
            Fire(m_Listeners, m_Once, l => l(arg1, arg2, arg3, arg4));
            DispatchToCommands(arg1, arg2, arg3, arg4);
        }
    }
}
