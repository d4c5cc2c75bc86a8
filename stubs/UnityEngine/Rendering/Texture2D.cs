// Stand-in for Unity's UnityEngine.Texture2D (the engine is not available here): pixels are kept in memory, rows bottom-up as in Unity; LoadImage decodes 8-bit PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private static Texture2D s_White;
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4) { name = "UnityWhite" };
                    Array.Fill(s_White.m_Pixels, Color.white);
                }
                return s_White;
            }
        }

        // Coordinates outside the texture repeat, as with Unity's default wrap mode.
        public Color GetPixel(int x, int y)
        {
            return m_Pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : m_Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (m_Pixels.Length > 0)
            {
                m_Pixels[Index(x, y)] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        // Replaces size and pixels with the PNG's; false (texture unchanged) when the data is no PNG this reader handles.
        public bool LoadImage(byte[] data)
        {
            Color[] pixels;
            int w;
            int h;
            try
            {
                pixels = DecodePng(data, out w, out h);
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is EndOfStreamException || e is OverflowException)
            {
                pixels = null;
                w = h = 0;
            }
            if (pixels == null)
            {
                return false;
            }
            width = w;
            height = h;
            m_Pixels = pixels;
            return true;
        }

        private int Index(int x, int y)
        {
            x %= width;
            y %= height;
            return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
        }

        // Non-interlaced PNG, bit depth 8, colour types grey, RGB, palette, grey+alpha, RGBA.
        private static Color[] DecodePng(byte[] data, out int width, out int height)
        {
            width = height = 0;
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(signature))
            {
                return null;
            }
            int colorType = -1;
            byte[] palette = new byte[0];
            byte[] paletteAlpha = new byte[0];
            MemoryStream compressed = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                byte[] chunk = data.AsSpan(pos + 8, length).ToArray();
                pos += 12 + length;
                if (type == "IHDR")
                {
                    width = ReadInt(chunk, 0);
                    height = ReadInt(chunk, 4);
                    colorType = chunk[9];
                    if (chunk[8] != 8 || chunk[12] != 0)
                    {
                        return null;
                    }
                }
                else if (type == "PLTE")
                {
                    palette = chunk;
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = chunk;
                }
                else if (type == "IDAT")
                {
                    compressed.Write(chunk, 0, chunk.Length);
                }
                else if (type == "IEND")
                {
                    break;
                }
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (channels == 0 || width <= 0 || height <= 0)
            {
                return null;
            }
            int stride = width * channels;
            byte[] raw = new byte[height * (stride + 1)];
            compressed.Position = 0;
            using (ZLibStream inflate = new ZLibStream(compressed, CompressionMode.Decompress))
            {
                inflate.ReadExactly(raw, 0, raw.Length);
            }
            Color[] pixels = new Color[width * height];
            byte[] row = new byte[stride];
            byte[] prior = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? row[i - channels] : 0;
                    int b = prior[i];
                    int c = i >= channels ? prior[i - channels] : 0;
                    int predictor = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                    row[i] = (byte)(raw[y * (stride + 1) + 1 + i] + predictor);
                }
                for (int x = 0; x < width; x++)
                {
                    int p = x * channels;
                    Color color;
                    switch (colorType)
                    {
                        case 0: color = new Color(row[p] / 255f, row[p] / 255f, row[p] / 255f, 1f); break;
                        case 2: color = new Color(row[p] / 255f, row[p + 1] / 255f, row[p + 2] / 255f, 1f); break;
                        case 3: color = new Color(palette[row[p] * 3] / 255f, palette[row[p] * 3 + 1] / 255f, palette[row[p] * 3 + 2] / 255f, row[p] < paletteAlpha.Length ? paletteAlpha[row[p]] / 255f : 1f); break;
                        case 4: color = new Color(row[p] / 255f, row[p] / 255f, row[p] / 255f, row[p + 1] / 255f); break;
                        default: color = new Color(row[p] / 255f, row[p + 1] / 255f, row[p + 2] / 255f, row[p + 3] / 255f); break;
                    }
                    pixels[(height - 1 - y) * width + x] = color;
                }
                (row, prior) = (prior, row);
            }
            return pixels;
        }

        private static int ReadInt(byte[] data, int pos)
        {
            return (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
