// Stand-in for Unity's textures (Texture, Texture2D, RenderTexture and their enums). Texture2D keeps its pixels and
// encodes them as a real PNG; render textures hold no pixels, since nothing is drawn.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        public readonly TextureFormat format;
        // Row by row from the bottom-left corner, as in Unity.
        readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            // The mipmap argument is ignored and no mip levels exist, while Unity builds a mip
            // chain when it is true.
            pixels = new Color[width * height];
        }

        // Copies a block of the active render target (or the screen); nothing is drawn, so it reads opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            // Pixels outside the texture are skipped silently, where Unity reports an
            // out-of-bounds read as an error.
            for (int y = destY; y < destY + h && y < height; y++)
                for (int x = destX; x < destX + w && x < width; x++)
                    if (x >= 0 && y >= 0)
                        pixels[y * width + x] = Color.black;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * channels];
                // PNG rows run top to bottom.
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[y * width + x];
                        int i = 1 + x * channels;
                        row[i] = ToByte(c.r);
                        row[i + 1] = ToByte(c.g);
                        row[i + 2] = ToByte(c.b);
                        if (alpha)
                            row[i + 3] = ToByte(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            List<byte> header = new List<byte>();
            header.AddRange(BigEndian((uint)width));
            header.AddRange(BigEndian((uint)height));
            header.AddRange(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 });
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

        static byte[] BigEndian(uint v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian((uint)data.Length), 0, 4);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { typeBytes, data })
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            s.Write(BigEndian(~crc), 0, 4);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public void DiscardContents()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // Always a new texture: no pool is kept and ReleaseTemporary does nothing, whereas
            // Unity reuses released temporary textures of matching size and format.
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
