// Stand-in for Unity's WWW and AssetBundle: a file:// URL really reads the file; any other URL
// ends with an error (there is no network). An asset bundle is blank, as the art is missing, and
// LoadFromCacheOrDownload gives one for any URL.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_Bytes;
        Texture2D m_Texture;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsFile)
                error = "Cannot connect to destination host";
            else if (!File.Exists(uri.LocalPath))
                error = "Couldn't open file " + uri.LocalPath;
            else
                m_Bytes = File.ReadAllBytes(uri.LocalPath);
        }

        WWW() { }

        /// <summary>The bundles are art, which is missing: any URL gives a blank bundle.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW { m_Bundle = new AssetBundle() }; }

        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        /// <summary>The image the bytes hold (PNG); bytes that are no image give Unity's 8x8 stand-in.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) m_Texture = Texture2D.DecodePNG(m_Bytes) ?? new Texture2D(8, 8);
                return m_Texture;
            }
        }

        /// <summary>A blank bundle when the file was read, else null.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Bytes != null) m_Bundle = new AssetBundle();
                return m_Bundle;
            }
        }

        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        public Object mainAsset { get { return null; } }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
