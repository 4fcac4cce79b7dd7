// Stand-in for the Unity engine's asset types: ScriptableObject and art (textures, sprites, audio clips,
// materials, shaders). Art is a blank placeholder that keeps what is set on it; nothing is drawn or played.
using System;

namespace UnityEngine
{
    internal static class Placeholder
    {
        internal static bool IsArt(Type t) { return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Shader); }
        internal static Object Create(Type t, string name)
        {
            if (t == typeof(Texture)) t = typeof(Texture2D);
            // A blank sprite is one world unit square (100 pixels at 100 per unit), so what draws it has a size to tap.
            if (t == typeof(Sprite)) return Sprite.Create(new Texture2D { name = name, width = 100, height = 100 }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            var o = t == typeof(Material) ? new Material((Shader)Create(typeof(Shader), name)) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in asm.GetTypes())
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels = new Color32[0];
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }
        public void SetPixels32(Color32[] colors) { m_Pixels = (Color32[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color32[width * height]; return true; }
        /// <summary>Keeps the bytes as the image and takes the size from a PNG or JPEG header (the pixels stay
        /// blank); other data is refused and, as in Unity, leaves the 8x8 "missing image" texture.</summary>
        public bool LoadImage(byte[] data)
        {
            EncodedData = data;
            bool ok = ImageSize(data, out int w, out int h);
            if (!ok) { w = 8; h = 8; }
            width = w; height = h;
            m_Pixels = new Color32[w * h];
            return ok;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
        public byte[] EncodedData { get; private set; }

        /// <summary>The loaded PNG as it was; else the pixels encoded as a PNG.</summary>
        public byte[] EncodeToPNG()
        {
            if (EncodedData != null && EncodedData.Length > 4 && EncodedData[0] == 0x89 && EncodedData[1] == 'P') return (byte[])EncodedData.Clone();
            return Png.Encode(width, height, m_Pixels);
        }
        /// <summary>The loaded JPEG as it was. The stand-in has no JPEG encoder: other textures are written as
        /// PNG, which LoadImage reads back alike.</summary>
        public byte[] EncodeToJPG()
        {
            if (EncodedData != null && EncodedData.Length > 2 && EncodedData[0] == 0xFF && EncodedData[1] == 0xD8) return (byte[])EncodedData.Clone();
            return EncodeToPNG();
        }
    }

    /// <summary>A plain PNG writer (RGBA, 8 bits, no filtering) for EncodeToPNG.</summary>
    internal static class Png
    {
        static uint[] s_Crc;

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)   // Unity's rows go bottom-up, PNG's top-down
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = y * width + x < pixels.Length ? pixels[y * width + x] : default(Color32);
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new System.IO.MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(zlib);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            Put(tail, 0, crc ^ 0xFFFFFFFF);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            if (s_Crc == null)
            {
                s_Crc = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; s_Crc[n] = c; }
            }
            return s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name + " (Instance)"; shader = source.shader; color = source.color; mainTexture = source.mainTexture; renderQueue = source.renderQueue; foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public float GetFloat(string name) { return m_Properties.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetInt(string name, int value) { m_Properties[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
    }

}
