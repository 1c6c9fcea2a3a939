// Stand-in for Unity's UnityEngine.Resources: the object the host registered for a path
// (EngineLoop.RegisterResource), else a text file shipped under the game's Resources folder for a
// TextAsset, else a blank placeholder of the asked type (the art is missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        static Resources()
        {
            EngineLoop.Resetting += s_Placeholders.Clear;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (EngineLoop.TryGetResource(path, out Object registered))
                return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_Placeholders.TryGetValue(key, out Object cached)) return cached;
            Object made = Make(path, systemTypeInstance);
            if (made != null) s_Placeholders[key] = made;
            return made;
        }

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
                string file = Directory.Exists(folder)
                    ? Directory.GetFiles(folder, name + ".*").FirstOrDefault()
                    : null;
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject go = new GameObject(name, true);
                return go;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Marks the operation done at once and unloads nothing, unlike Unity, which frees
        /// unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_IsDone = true }; }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
        /// <summary>
        /// Re-encodes the text as UTF-8, while Unity gives the file's own bytes, so a binary file,
        /// or one whose encoding ReadAllText changed, comes back altered.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }
}
