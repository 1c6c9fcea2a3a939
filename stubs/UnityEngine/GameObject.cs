// Stand-in for Unity's UnityEngine.GameObject: components, the transform hierarchy, activation
// (Awake, OnEnable and OnDisable as Unity sends them), tags, layers and the scene lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any number is stored as the layer here with no range check; Unity reports an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        /// <summary>Assets (prefabs, loaded resources) are never active in the scene.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = transform.m_Parent;
                return p == null ? !m_IsAsset : p.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("use activeSelf")] public bool active { get { return activeSelf; } set { SetActive(value); } }

        internal bool IsAsset { get { return transform.root.gameObject.m_IsAsset; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineLoop.UpdateActivation(this);
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public Component AddComponent(Type componentType)
        {
            Component c;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform)) return transform;
                c = transform.ReplaceWith(componentType);
                return c;
            }
            c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            // Only the new component wakes: one that adds a component in its own Awake is enabled after that Awake.
            EngineLoop.UpdateActivation(this, false, c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal IEnumerable<Component> LiveComponents { get { return m_Components.Where(c => !c.m_Destroyed); } }

        public Component GetComponent(Type type) { return LiveComponents.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return LiveComponents.FirstOrDefault(c => c.GetType().Name == type); }

        public Component[] GetComponents(Type type) { return LiveComponents.Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return LiveComponents.Where(c => c is T).Cast<T>().ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset) yield break;
            if (!includeInactive && IsAsset && !m_ActiveSelf) yield break;
            yield return this;
            foreach (Transform child in transform.m_Children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy || IsAsset) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Calls the method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                found |= EngineLoop.SendMessage(mb, methodName, value == null ? null : new[] { value });
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// The options argument is ignored, so a missing receiver is never reported; Unity reports
        /// it under RequireReceiver, which is also the option its one-argument overload uses.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (GameObject g in SelfAndDescendants(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.DontRequireReceiver); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            EngineLoop.DestroyGameObject(this);
        }

        /// <summary>An active object by name, or by a path such as "Canvas/Button".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.m_Parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.m_Parent == null)) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.SceneObjects.Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
