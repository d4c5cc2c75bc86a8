// Stand-in for Unity's UnityEngine.Texture2D (the engine is not available here): pixels are kept in memory, rows bottom-up as in Unity; LoadImage hands on to the StbImageSharp package (PNG and JPG).
using System;
using StbImageSharp;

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

        // Replaces size and pixels with the image's (PNG or JPG, decoded by StbImageSharp); false (texture unchanged) when the data is no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = data == null || data.Length == 0 ? null : ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (InvalidOperationException)
            {
                image = null;
            }
            if (image == null || image.Width <= 0 || image.Height <= 0)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            m_Pixels = new Color[width * height];
            // stb gives the rows top-down; Unity keeps them bottom-up.
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int p = (y * width + x) * 4;
                    m_Pixels[(height - 1 - y) * width + x] = new Color(image.Data[p] / 255f, image.Data[p + 1] / 255f, image.Data[p + 2] / 255f, image.Data[p + 3] / 255f);
                }
            }
            return true;
        }

        private int Index(int x, int y)
        {
            x %= width;
            y %= height;
            return (y < 0 ? y + height : y) * width + (x < 0 ? x + width : x);
        }
    }
}
