// Stand-in for Unity's textures (Texture, Texture2D, Cubemap, RenderTexture) and Sprite: keep size, pixels and image bytes; draw nothing.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>
        /// Always IntPtr.Zero in this stub, since no GPU texture exists, whereas Unity returns the
        /// native graphics API handle of the texture.
        /// </summary>
        public IntPtr GetNativeTexturePtr()
        {
            return IntPtr.Zero;
        }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        byte[] m_Image;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            base.width = width;
            base.height = height;
            this.format = format;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        // Reads the size from PNG or JPEG bytes and keeps the bytes; the pixels of an 8-bit RGB or RGBA PNG (not interlaced)
        // are decoded, those of other images are not.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !ImageSize(data, out w, out h))
            {
                return false;
            }
            width = w;
            height = h;
            // When PngPixels gives null (a JPEG or another kind of PNG), Pixels() later fills in
            // an all-zero array, so such an image reads as transparent black, whereas Unity
            // decodes it.
            m_Pixels = PngPixels(data, w, h);
            m_Image = (byte[])data.Clone();
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0)
            {
                return Color.clear;
            }
            return Pixels()[Wrap(y, height) * width + Wrap(x, width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels()[y * width + x] = color;
                m_Image = null;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels().Clone();
        }

        /// <summary>
        /// The mip level is ignored, so every level gives the full-size pixels, whereas Unity
        /// returns the smaller array of that mip.
        /// </summary>
        public Color[] GetPixels(int miplevel)
        {
            return GetPixels();
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, Pixels(), Math.Min(colors.Length, width * height));
            m_Image = null;
        }

        /// <summary>
        /// The mip level is ignored here too, so the full-size pixels are written whatever the
        /// level.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel)
        {
            SetPixels(colors);
        }

        // Nothing is drawn: the pixels read from the screen or a render texture are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>
        /// Uploads nothing, since pixels live only in memory here and later reads see SetPixel
        /// changes without it, whereas Unity's Apply sends changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public byte[] EncodeToPNG()
        {
            // A kept PNG comes back byte for byte whatever its bit depth or colour type, whereas
            // Unity re-encodes the texture's pixels; otherwise the pixels are written as an 8-bit
            // RGBA PNG.
            if (m_Image != null && m_Image.Length > 8 && m_Image[0] == 0x89 && m_Image[1] == (byte)'P')
            {
                return (byte[])m_Image.Clone();
            }
            return Png(width, height, Pixels());
        }

        // No JPEG encoder here: the kept image bytes, or else a PNG of the pixels.
        public byte[] EncodeToJPG()
        {
            return m_Image != null ? (byte[])m_Image.Clone() : Png(width, height, Pixels());
        }

        /// <summary>
        /// Quality is ignored in this stub, whereas Unity uses it to set the JPEG compression
        /// level.
        /// </summary>
        public byte[] EncodeToJPG(int quality)
        {
            return EncodeToJPG();
        }

        Color[] Pixels()
        {
            int count = Math.Max(0, width) * Math.Max(0, height);
            if (m_Pixels == null || m_Pixels.Length != count)
            {
                m_Pixels = new Color[count];
            }
            return m_Pixels;
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Math.Min(Math.Max(v, 0), size - 1);
            }
            return ((v % size) + size) % size;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        // The IDAT chunks inflated, each row unfiltered (PNG filters 0-4), the top row last (Unity's y is up).
        static Color[] PngPixels(byte[] d, int w, int h)
        {
            int channels = d[25] == 6 ? 4 : d[25] == 2 ? 3 : 0;
            if (d[0] != 0x89 || d[24] != 8 || channels == 0 || d[28] != 0)
            {
                return null;
            }
            MemoryStream idat = new MemoryStream();
            for (int i = 8; i + 8 <= d.Length; i += 12 + ((d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]))
            {
                if (d[i + 4] == 'I' && d[i + 5] == 'D' && d[i + 6] == 'A' && d[i + 7] == 'T')
                {
                    idat.Write(d, i + 8, (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]);
                }
            }
            idat.Position = 0;
            int stride = w * channels;
            byte[] raw = new byte[h * (stride + 1)], prev = new byte[stride], row = new byte[stride];
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.ReadExactly(raw, 0, raw.Length);
            }
            Color[] pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? row[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                    int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    row[x] = (byte)(raw[y * (stride + 1) + 1 + x] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int at = x * channels;
                    pixels[(h - 1 - y) * w + x] = new Color32(row[at], row[at + 1], row[at + 2], channels == 4 ? row[at + 3] : (byte)255);
                }
                byte[] done = prev;
                prev = row;
                row = done;
            }
            return pixels;
        }

        static byte[] Png(int width, int height, Color[] pixels)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int p = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[p++] = ToByte(c.r);
                    raw[p++] = ToByte(c.g);
                    raw[p++] = ToByte(c.b);
                    raw[p++] = ToByte(c.a);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Fastest, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f);
        }

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFF));
            s.Write(tail, 0, 4);
        }
    }

    public sealed class Cubemap : Texture
    {
        readonly Color[][] m_Faces = new Color[6][];

        /// <summary>
        /// The format and mipChain arguments are dropped, whereas Unity's cubemap keeps its format
        /// and builds a mip chain when asked.
        /// </summary>
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            base.width = width;
            base.height = width;
        }

        public Color[] GetPixels(CubemapFace face)
        {
            int i = (int)face;
            if (m_Faces[i] == null)
            {
                m_Faces[i] = new Color[width * width];
            }
            return (Color[])m_Faces[i].Clone();
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, whereas Unity's render texture allocates a depth buffer
        /// with that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            base.width = width;
            base.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// The pixelsPerUnit value is ignored and not kept, whereas Unity stores it on the sprite
        /// and uses it to size the sprite in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return sprite;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        ETC_RGB4 = 34
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum CubemapFace
    {
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }
}
