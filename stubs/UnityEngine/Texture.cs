// Stand-in for Unity's textures and Sprite: Texture2D keeps real pixel data (bottom row first, as
// Unity's) and encodes and decodes PNG; RenderTexture and a sprite's rect are plain data. Nothing
// is rendered, so ReadPixels finds a blank screen.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture() { }

        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        int m_Width;
        int m_Height;
        Color[] m_Pixels = new Color[0];

        internal Texture2D() { }

        internal Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The format and mip chain are ignored here, unlike Unity. Every texture keeps full Color
        /// pixels with no mip levels, so an RGB24 texture still stores alpha and encodes as RGBA.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>
        /// Empty in this stub. Unity uploads pixel edits to the GPU here, but these pixels live
        /// only in m_Pixels, so edits are seen at once without it.
        /// </summary>
        public void Apply() { }

        /// <summary>Nothing is rendered: the region read becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>An 8-bit RGBA PNG of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[m_Height * (m_Width * 4 + 1)];
            int k = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b; raw[k++] = c.a;
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, m_Width);
            WriteInt(header, 4, m_Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>A texture of an 8-bit, non-interlaced PNG (grey, RGB, grey+alpha or RGBA), or null.</summary>
        internal static Texture2D DecodePNG(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 8 || bytes[0] != 137 || bytes[1] != 80) return null;
            int w = 0, h = 0, channels = 0, pos = 8;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= bytes.Length)
            {
                int length = ReadInt(bytes, pos);
                string type = Encoding.ASCII.GetString(bytes, pos + 4, 4);
                if (type == "IHDR")
                {
                    w = ReadInt(bytes, pos + 8);
                    h = ReadInt(bytes, pos + 12);
                    int colorType = bytes[pos + 17];
                    channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
                    if (bytes[pos + 16] != 8 || bytes[pos + 20] != 0) channels = 0;
                }
                else if (type == "IDAT") idat.Write(bytes, pos + 8, length);
                pos += 12 + length;
            }
            if (channels == 0 || w <= 0 || h <= 0) return null;
            byte[] raw;
            using (ZLibStream z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
            {
                MemoryStream o = new MemoryStream();
                z.CopyTo(o);
                raw = o.ToArray();
            }
            int stride = w * channels;
            if (raw.Length < h * (stride + 1)) return null;
            byte[] prev = new byte[stride], cur = new byte[stride];
            Texture2D tex = new Texture2D(w, h);
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int x = raw[row * (stride + 1) + 1 + i];
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                        : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(x + predictor);
                }
                for (int col = 0; col < w; col++)
                {
                    int o = col * channels;
                    byte r = cur[o], g = channels >= 3 ? cur[o + 1] : r, bl = channels >= 3 ? cur[o + 2] : r;
                    byte al = channels == 4 ? cur[o + 3] : channels == 2 ? cur[o + 1] : (byte)255;
                    tex.m_Pixels[(h - 1 - row) * w + col] = new Color32(r, g, bl, al);
                }
                byte[] swap = prev; prev = cur; cur = swap;
            }
            return tex;
        }

        static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        static void WriteInt(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        int m_Width;
        int m_Height;

        static RenderTexture()
        {
            EngineLoop.Resetting += () => active = null;
        }

        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        /// <summary>
        /// Empty, since this stub holds no GPU memory, while Unity frees the render texture's GPU
        /// resources.
        /// </summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped and only the texture and rect are stored, unlike Unity, which keeps
        /// the pivot on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
