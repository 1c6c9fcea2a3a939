// The engine's part of a Unity player, for the host and the tests: it keeps the scene's objects,
// sends Unity's messages (found by name, any visibility, the most derived first), runs frames
// (Start, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy), loads scenes through
// the builders the host registers and hands out the resources the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>The frame length that Run uses.</summary>
        public static float FrameTime = 1f / 30f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Object> s_PendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly Queue<KeyValuePair<string, AsyncOperation>> s_SceneLoads = new Queue<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<string, MethodInfo[]> s_MethodCache = new Dictionary<string, MethodInfo[]>();
        internal static readonly CoroutineRunner Coroutines = new CoroutineRunner();

        /// <summary>Runs after every Update, for stand-ins that move things over frames.</summary>
        internal static event Action AfterUpdate;
        /// <summary>Runs on Reset, for stand-ins that keep static state.</summary>
        internal static event Action Resetting;

        internal static Scene s_ActiveScene = new Scene(string.Empty, 0);

        internal static IEnumerable<GameObject> SceneObjects
        {
            get { return s_Objects.Where(g => !g.m_Destroyed && !g.IsAsset).ToArray(); }
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        /// <summary>Makes what a scene of that name holds when it loads.</summary>
        public static void RegisterScene(string sceneName, Action build) { s_SceneBuilders[sceneName] = build; }

        /// <summary>What Resources.Load gives for that path; a GameObject becomes a prefab.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.transform.SetParent(null, false);
                MakeAsset(go);
            }
            s_Resources[path] = asset;
        }

        internal static bool TryGetResource(string path, out Object asset) { return s_Resources.TryGetValue(path, out asset); }

        /// <summary>Takes an object out of the scene: it becomes an asset, as a prefab is.</summary>
        public static void MakeAsset(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants(true))
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>())
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable", null); }
            go.m_IsAsset = true;
        }

        /// <summary>Runs frames of FrameTime until the seconds have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++) Frame(FrameTime);
        }

        /// <summary>One frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);

            while (s_SceneLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = s_SceneLoads.Dequeue();
                LoadNow(load.Key, load.Value);
            }

            // No FixedUpdate or physics step runs in these frames; Unity calls FixedUpdate at its
            // fixed timestep before Update.
            RunStarts();
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started) Call(mb, "Update", null);
            AfterUpdate?.Invoke();
            Coroutines.ResumeFrame();
            RunInvokes();
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started) Call(mb, "LateUpdate", null);
            Coroutines.ResumeEndOfFrame();
            RunDestroys();
        }

        /// <summary>Sends a message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit...) to every live behaviour.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Live()) Call(mb, message, args.Length == 0 ? null : args);
        }

        /// <summary>Clears every object, timer, scene builder and resource, as a fresh start of the player.</summary>
        public static void Reset()
        {
            s_Objects.Clear();
            s_PendingDestroys.Clear();
            s_TimedDestroys.Clear();
            s_Invokes.Clear();
            s_SceneBuilders.Clear();
            s_Resources.Clear();
            s_SceneLoads.Clear();
            Coroutines.Clear();
            Time.Reset();
            s_ActiveScene = new Scene(string.Empty, 0);
            Resetting?.Invoke();
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Enabled) list.Add(mb);
            }
            return list;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Live())
                {
                    if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    if (Call(mb, "Start", null) is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        /// <summary>Brings the behaviours of the object (and its children) in line with its activation.</summary>
        internal static void UpdateActivation(GameObject go, bool children = true, Component only = null)
        {
            if (go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed || (only != null && c != only)) continue;
                if (active && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    // An Awake that returns an enumerator is started as a coroutine here; Unity
                    // does not run Awake as a coroutine.
                    if (Call(mb, "Awake", null) is IEnumerator routine) mb.StartCoroutine(routine);
                }
                bool on = go.activeInHierarchy && mb.m_Enabled && !mb.m_Destroyed;
                if (on && !mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = true;
                    Call(mb, "OnEnable", null);
                }
                else if (!on && mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Call(mb, "OnDisable", null);
                }
                if (!go.activeInHierarchy) Coroutines.Stop(mb, r => true);
            }
            if (!children) return;
            foreach (Transform child in go.transform.m_Children.ToArray()) UpdateActivation(child.gameObject);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = go.SelfAndDescendants(true).ToList();
            foreach (GameObject g in all)
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable", null); }
            foreach (GameObject g in all)
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy", null);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable", null); }
                if (mb.m_Awoken) Call(mb, "OnDestroy", null);
                Forget(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        static void Forget(MonoBehaviour mb)
        {
            Coroutines.Stop(mb, r => true);
            s_Invokes.RemoveAll(i => i.Owner == mb);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f) s_PendingDestroys.Add(obj);
            else s_TimedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        static void RunDestroys()
        {
            List<Object> due = new List<Object>(s_PendingDestroys);
            s_PendingDestroys.Clear();
            due.AddRange(s_TimedDestroys.Where(d => d.Key <= Time.time).Select(d => d.Value));
            s_TimedDestroys.RemoveAll(d => d.Key <= Time.time);
            foreach (Object o in due)
                if (o) o.DestroyNow();
        }

        internal static void LoadScene(string sceneName, AsyncOperation op)
        {
            s_SceneLoads.Enqueue(new KeyValuePair<string, AsyncOperation>(sceneName, op));
        }

        static void LoadNow(string sceneName, AsyncOperation op)
        {
            Scene old = s_ActiveScene;
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_IsAsset && !go.m_DontDestroyOnLoad) go.DestroyNow();
            SceneManager.RaiseUnloaded(old);
            List<string> names = s_SceneBuilders.Keys.ToList();
            // The build index here is one more than the scene's place among the registered
            // builders, and 0 for a name never registered; in Unity it is the scene's place in the
            // Build Settings list counting from 0, and -1 for a scene not in it.
            s_ActiveScene = new Scene(sceneName, names.Contains(sceneName) ? names.IndexOf(sceneName) + 1 : 0);
            // A name with no builder still loads here, as an empty scene; Unity logs an error and
            // loads nothing for a scene that is not in the build settings.
            if (s_SceneBuilders.TryGetValue(sceneName, out Action build)) build();
            if (op != null) op.m_IsDone = true;
            SceneManager.RaiseLoaded(old, s_ActiveScene);
        }

        struct InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => i.Owner == owner && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.Due > Time.time) continue;
                int index = s_Invokes.IndexOf(entry);
                if (index < 0) continue;
                s_Invokes.RemoveAt(index);
                if (entry.Repeat > 0f)
                {
                    InvokeEntry next = entry;
                    next.Due = entry.Due + entry.Repeat;
                    s_Invokes.Add(next);
                }
                if (entry.Owner) Call(entry.Owner, entry.Method, null);
            }
        }

        /// <summary>True when the behaviour has a method of that name.</summary>
        internal static bool SendMessage(MonoBehaviour mb, string name, object[] args)
        {
            if (Find(mb.GetType(), name, args) == null) return false;
            Call(mb, name, args);
            return true;
        }

        /// <summary>Calls the message method of that name; an exception is logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string name, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            string key = type.AssemblyQualifiedName + ":" + name;
            if (!s_MethodCache.TryGetValue(key, out MethodInfo[] methods))
            {
                methods = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    methods = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition).ToArray();
                    if (methods.Length > 0) break;
                }
                s_MethodCache[key] = methods;
            }
            return methods.FirstOrDefault(mi => mi.GetParameters().Length == count)
                ?? methods.FirstOrDefault(mi => mi.GetParameters().Length == 0);
        }
    }
}
