// Stand-in for UnityEngine rendering: Camera, Canvas, Renderer, MeshRenderer, MeshFilter, Material,
// LineRenderer, Sprite, Texture, Texture2D, TextureFormat and ImageConversion. Nothing is drawn;
// the values the scripts set and read are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Renderer.bounds encloses the rendered mesh after rotation. Here neither the mesh nor
    /// the rotation counts: a renderer with lossy scale (2, -3, 1) at (5, 0, 0) gives a box of size
    /// (2, 3, 1) centred at (5, 0, 0).
    /// </summary>
    public class Camera : Behaviour
    {
        public int targetDisplay { get; set; }

        /// <summary>The first active, enabled Camera tagged "MainCamera"; null when there is none.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        /// <summary>This renderer's own copy of its material, made at the first read.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null || m_Material.owner != this)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    m_Material.owner = this;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>A unit box at the transform's position, scaled by its lossy scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Unlike Unity's MeshFilter, this one has no mesh or sharedMesh property.
    /// </summary>
    public class MeshFilter : Component
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        /// <summary>
        /// Unity's Material has no parameterless constructor; this one lets Renderer.material make
        /// a blank material when none is assigned.
        /// </summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { scales["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { offsets["_MainTex"] = value; } }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : new Vector2(0f, 0f); }
        public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : new Vector2(1f, 1f); }
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public class Texture2D : Texture
    {
        internal byte[] encoded;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored here, while in Unity a true value gives the texture a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }
    }

    public static class ImageConversion
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Takes the size from a PNG's IHDR header and keeps the bytes. Other data fails and
        /// leaves an 8x8 texture, as Unity does.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            // Only PNG is recognised, so JPG data, which Unity decodes, fails here like any other
            // non-PNG input.
            bool png = data != null && data.Length >= 24 && data.AsSpan(0, 8).SequenceEqual(PngSignature)
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R';
            if (!png)
            {
                tex.width = tex.height = 8;
                tex.encoded = null;
                return false;
            }
            tex.width = ReadInt(data, 16);
            tex.height = ReadInt(data, 20);
            tex.encoded = (byte[])data.Clone();
            return true;
        }

        /// <summary>
        /// markNonReadable is ignored, while in Unity a true value drops the texture's readable
        /// copy after loading.
        /// </summary>
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable) { return LoadImage(tex, data); }

        /// <summary>The loaded PNG's bytes, or a blank (transparent) PNG of the texture's size.</summary>
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            if (tex.encoded != null)
                return (byte[])tex.encoded.Clone();

            int w = Math.Max(1, tex.width), h = Math.Max(1, tex.height);
            byte[] header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;  // bit depth
            header[9] = 6;  // RGBA
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                z.Write(new byte[(w * 4 + 1) * h]);  // every row: filter 0, then zeroed pixels
            MemoryStream png = new MemoryStream();
            png.Write(PngSignature);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        private static void WriteInt(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk);
        }
    }
}
