// Stand-in for Unity's renderers, Material, Shader and ProceduralMaterial: nothing is drawn, but
// materials keep their shader, colours, textures and numbers, and a renderer hands out its own
// copies of its shared materials as Unity does. A renderer without materials (missing art) gets a
// blank one.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] readonly List<Material> m_Owned = new List<Material>();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material material
        {
            get { MakeOwn(); return m_Materials[0]; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { MakeOwn(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }

        void MakeOwn()
        {
            if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) { name = "Default-Material" } };
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material m = m_Materials[i];
                if (m == null || m_Owned.Contains(m)) continue;
                m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
                m_Owned.Add(m_Materials[i]);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
        Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }

        /// <summary>True for the standard colour and texture and for any property given a value.</summary>
        public bool HasProperty(string propertyName)
        {
            // Unity answers from the properties the shader declares. This stub has no shader data,
            // so it counts only the two standard names and whatever has been set.
            return propertyName == "_Color" || propertyName == "_MainTex" || m_Properties.ContainsKey(propertyName);
        }

        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public Color GetColor(string name)
        {
            return m_Properties.TryGetValue(name, out object v) && v is Color c ? c : name == "_Color" ? Color.white : Color.clear;
        }

        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        internal Texture GetTexture(string name) { return m_Properties.TryGetValue(name, out object v) ? v as Texture : null; }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        internal float GetFloat(string name) { return m_Properties.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties = new Dictionary<string, object>(mat.m_Properties);
            mainTextureOffset = mat.mainTextureOffset;
        }
    }

    public class ProceduralMaterial : Material
    {
        internal ProceduralMaterial() { }

        public void SetProceduralFloat(string inputName, float value) { SetFloat(inputName, value); }
        public float GetProceduralFloat(string inputName) { return GetFloat(inputName); }
        /// <summary>
        /// The body is empty, so no textures are regenerated. Unity rebuilds the substance textures
        /// from the procedural inputs here.
        /// </summary>
        public void RebuildTexturesImmediately() { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        static Shader()
        {
            EngineLoop.Resetting += s_Shaders.Clear;
        }

        Shader() { }

        /// <summary>Every shader the game names is there (a blank one), one object per name.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a name that matches no shader. Here no lookup fails, because
            // an unknown name makes a new blank shader.
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }
}
