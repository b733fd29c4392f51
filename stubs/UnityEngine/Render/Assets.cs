// Stand-in for the engine's asset import: non-text resource files become sound clips, textures, sprites or materials.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    internal static class Assets
    {
        /// <summary>The asset in a file, by its extension; null for other kinds or another type.</summary>
        internal static Object Load(string file, string ext, Type type)
        {
            Object asset;
            switch (ext)
            {
                case ".wav": asset = new AudioClip(WavLength(file)); break;
                case ".ogg":
                case ".mp3": asset = new AudioClip(1f); break;
                case ".png":
                case ".jpg":
                    if (type == typeof(Sprite)) { asset = new Sprite(); break; }
                    int w, h;
                    ImageSize(file, out w, out h);
                    asset = new Texture2D(w, h);
                    break;
                case ".mat": asset = new Material(Shader.Find("Standard")); break;
                default: return null;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>Seconds of sound in a RIFF/WAVE file: the data chunk's size over the byte rate; 1 s if unreadable.</summary>
        static float WavLength(string file)
        {
            try
            {
                using (var r = new BinaryReader(File.OpenRead(file)))
                {
                    if (Id(r) != "RIFF") return 1f;
                    r.ReadUInt32();
                    if (Id(r) != "WAVE") return 1f;
                    uint byteRate = 0;
                    while (r.BaseStream.Length - r.BaseStream.Position >= 8)
                    {
                        string id = Id(r);
                        uint size = r.ReadUInt32();
                        long next = r.BaseStream.Position + size + (size & 1);
                        if (id == "fmt ") { r.ReadBytes(8); byteRate = r.ReadUInt32(); }
                        else if (id == "data") return byteRate > 0 ? (float)((double)size / byteRate) : 1f;
                        r.BaseStream.Position = next;
                    }
                }
            }
            catch (IOException) { }
            return 1f;
        }

        static string Id(BinaryReader r) { return Encoding.ASCII.GetString(r.ReadBytes(4)); }

        /// <summary>Width and height from a PNG header or a JPEG frame marker; 1 x 1 if unreadable.</summary>
        static void ImageSize(string file, out int width, out int height)
        {
            width = height = 1;
            var b = File.ReadAllBytes(file);
            Func<int, int> be16 = i => b[i] << 8 | b[i + 1];
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P')
            {
                width = be16(16) << 16 | be16(18);
                height = be16(20) << 16 | be16(22);
                return;
            }
            for (int i = 2; i + 9 < b.Length && b[0] == 0xFF && b[1] == 0xD8; i += 2 + be16(i + 2))
            {
                if (b[i] != 0xFF) return;
                int m = b[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = be16(i + 5);
                    width = be16(i + 7);
                    return;
                }
            }
        }
    }
}
