// Stand-in for Unity's art types (Sprite, FontStyle, Font, Rect, Bounds, Renderer and its kinds,
// Material, Texture, Texture2D, RenderTexture, TextMesh, TextGenerator): plain, holding what they are
// given; text is not laid out, so a TextGenerator measures every string as 0 wide.
// Texture2D.EncodeToPNG writes a real (blank) PNG of the texture's size. Written from the game's calls.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Sprite : Object { }

    public class Font : Object { }

    public class Material : Object { }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float yMin { get { return y; } }
        public float yMax { get { return y + height; } }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }

        /// <summary>No meshes here: the box of a unit mesh, placed and scaled by the object's transform.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    /// <summary>What a UI Text gives a TextGenerator; nothing is read from it here.</summary>
    public struct TextGenerationSettings { }

    public class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings) { return 0f; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }   // for blank placeholders made by reflection

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Nothing is drawn here, so there is nothing to read: the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>A valid PNG of the texture's size, every pixel opaque black.</summary>
        public byte[] EncodeToPNG()
        {
            int w = System.Math.Max(width, 1), h = System.Math.Max(height, 1);
            byte[] row = new byte[1 + w * 3];
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;   // bit depth
            header[9] = 2;   // colour type: RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }
    }
}
