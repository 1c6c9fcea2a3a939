// Part of the engine stand-in: Instantiate. It copies a hierarchy with its components as Unity's
// serializer does (the game's public and [SerializeField] fields, the engine components' state),
// and points references to objects inside the copied hierarchy at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

            Transform t = clone.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldSpace)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            EngineLoop.UpdateActivation(clone);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            Transform st = source.transform;
            Transform t = st.GetType() == typeof(Transform) ? go.transform : go.transform.ReplaceWith(st.GetType());
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[st] = t;
            foreach (Component c in source.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.m_Children.Add(childCopy.transform);
            }
            if (t.GetType() != typeof(Transform)) CopyFields(st, t, map);
            return go;
        }

        static bool IsEngineCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && !IsEngineCore(t); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(target, Copy(f.GetValue(source), map, engine, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            // Backing fields of auto-properties are always skipped here, even when they carry
            // [field: SerializeField]. Unity serializes such a backing field, so its value reaches
            // the clone there but not here.
            if (f.Name.Contains("k__BackingField")) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type ft = f.FieldType;
            return !(typeof(IDictionary).IsAssignableFrom(ft) || (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>)));
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType || depth > 7) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, engine, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Copy(item, map, engine, depth + 1));
                return copy;
            }
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[e.Key] = Copy(e.Value, map, engine, depth + 1);
                return copy;
            }
            if ((engine && type.Assembly == EngineAssembly) || type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            // A reference-type value that is neither serializable nor an engine type is shared by
            // source and clone here. Unity does not serialize such a field, so its clone keeps the
            // value the new instance was constructed with.
            return value;
        }
    }
}
