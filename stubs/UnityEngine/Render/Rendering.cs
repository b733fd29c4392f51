// Stand-in for the engine's rendering: renderers, materials, shaders and textures hold state and draw nothing; a texture encodes to a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        [NonSerialized] bool _own;

        public bool enabled { get; set; } = true;

        /// <summary>Reading it gives this renderer its own copy of the material it was given, once.</summary>
        public Material material
        {
            get
            {
                if (!_own && _material != null) { _material = new Material(_material); _own = true; }
                return _material;
            }
            set { _material = value; _own = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();
        Color _start = Color.white, _end = Color.white;

        public void SetColors(Color start, Color end) { _start = start; _end = end; }

        public void SetPosition(int index, Vector3 position)
        {
            while (_positions.Count <= index) _positions.Add(Vector3.zero);
            _positions[index] = position;
        }
    }

    public class Shader : Object
    {
        internal Shader(string name) { this.name = name; }

        /// <summary>
        /// This is always true here, unlike Unity, which gives false for a shader the graphics
        /// device can't run.
        /// </summary>
        public bool isSupported { get { return true; } }

        /// <summary>
        /// Any name gives a new shader here, unlike Unity, where a name that matches no shader
        /// gives null.
        /// </summary>
        public static Shader Find(string name) { return new Shader(name); }
    }

    public class Material : Object, ScriptableCopy
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>From shader source: the shader is named by its first quoted string.</summary>
        public Material(string contents)
        {
            int a = contents.IndexOf('"'), b = a < 0 ? -1 : contents.IndexOf('"', a + 1);
            shader = new Shader(b < 0 ? "" : contents.Substring(a + 1, b - a - 1));
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { Color c; return _colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { Texture t; return _textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return _floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetVector(string propertyName, Vector4 vector) { _vectors[propertyName] = vector; }
        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
        public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
        /// <summary>
        /// SetPass only returns true. Unlike Unity, it makes no pass active for the GL calls that
        /// follow.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            Copy(mat._floats, _floats); Copy(mat._vectors, _vectors); Copy(mat._colors, _colors); Copy(mat._textures, _textures);
        }

        static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            to.Clear();
            foreach (var p in from) to[p.Key] = p.Value;
        }

        Object ScriptableCopy.Copy() { return new Material(this); }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        byte[] _pixels; // RGBA, bottom row first; made on first use

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// The format and mipmap arguments are ignored, so every texture keeps RGBA bytes and has
        /// no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        byte[] Pixels { get { return _pixels ?? (_pixels = new byte[width * height * 4]); } }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            int i = (y * width + x) * 4;
            Pixels[i] = B(color.r); Pixels[i + 1] = B(color.g); Pixels[i + 2] = B(color.b); Pixels[i + 3] = B(color.a);
        }

        static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

        /// <summary>
        /// Apply does nothing because there is no graphics copy to upload; SetPixel already changes
        /// the bytes that EncodeToPNG reads.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies from the screen, which shows nothing here: the area becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA).</summary>
        public byte[] EncodeToPNG()
        {
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(Pixels, y * width * 4, width * 4);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public enum RenderTextureFormat { Default }

    public class RenderTexture : Texture
    {
        internal RenderTexture(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// This makes a new texture on each call and ignores depthBuffer, unlike Unity, which
        /// reuses released textures from a pool. ReleaseTemporary below does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit leaves dest untouched here, unlike Unity, which copies source into it, through the
        /// material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public const int TRIANGLE_STRIP = 5;

        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static string graphicsDeviceName { get { return "stand-in"; } }
        public static string graphicsDeviceVendor { get { return "stand-in"; } }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Combine does nothing here, unlike Unity, which merges the objects' meshes into static
        /// batches under the root.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
