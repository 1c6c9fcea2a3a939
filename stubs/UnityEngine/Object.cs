// Stand-in for Unity's UnityEngine.Object: Unity's null rule (a destroyed object equals null),
// Destroy at the end of the frame, DontDestroyOnLoad, Instantiate (a deep clone, see Cloner.cs)
// and the scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceId;

        internal bool m_Destroyed;
        readonly int m_InstanceId = ++s_NextInstanceId;
        string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>The object goes at the end of the frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        [Obsolete("use Destroy")] public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored and every object is destroyed, while Unity
        /// refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks the root of its hierarchy, while Unity accepts only
            // root GameObjects (or components on them) and logs a warning, with no effect, for a
            // child.
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, false, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, false, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        /// <summary>Components of active objects in the scene, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
                return EngineLoop.SceneObjects.Where(g => g.activeInHierarchy).ToArray();
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            // An array of the asked type, as Unity gives, so callers may cast it to that type's array.
            Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
