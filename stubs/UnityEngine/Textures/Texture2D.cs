// Stand-in for UnityEngine (the Unity engine): Texture2D with real pixel storage (row 0 at the bottom); PNG through BigGustave.
using System;
using BigGustave;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and only one level is kept, unlike Unity, which builds a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        bool HasAlpha
        {
            get { return format != TextureFormat.RGB24; }
        }

        void Allocate(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
            if (!HasAlpha)
            {
                Array.Fill(pixels, Color.black);
            }
        }

        Color Store(Color c)
        {
            if (!HasAlpha)
            {
                c.a = 1f;
            }
            return c;
        }

        /// <summary>
        /// Any level but 0 throws here, while Unity, with a mip chain, reads or writes that smaller
        /// level.
        /// </summary>
        static void CheckMip(int miplevel)
        {
            if (miplevel != 0)
            {
                throw new ArgumentOutOfRangeException("miplevel", "only mip level 0 is kept");
            }
        }

        /// <summary>
        /// Coordinates always wrap around, as in Unity's default Repeat wrap mode; Unity clamps
        /// instead when the texture's wrapMode is Clamp, which this stub has no setting for.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = ((x % width) + width) % width;
            y = ((y % height) + height) % height;
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = Store(color);
            }
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f;
            float y = v * height - 0.5f;
            int x0 = (int)MathF.Floor(x);
            int y0 = (int)MathF.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public Color[] GetPixels(int miplevel = 0)
        {
            CheckMip(miplevel);
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            CheckMip(miplevel);
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException("SetPixels needs width * height colours");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Store(colors[i]);
            }
        }

        // Reads from RenderTexture.active, or from the screen (a blank black frame) when none is active.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width;
            int sh = rt != null ? rt.height : Screen.height;
            int sx0 = (int)source.x;
            int sy0 = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = sx0 + i;
                    int sy = sy0 + j;
                    if (sx >= 0 && sy >= 0 && sx < sw && sy < sh)
                    {
                        SetPixel(destX + i, destY + j, rt != null ? rt.pixels[sy * sw + sx] : Color.black);
                    }
                }
            }
        }

        // The pixels are the texture: there is no GPU copy to update.
        public void Apply()
        {
        }

        // Always RGBA (RGB24 writes alpha 255): BigGustave 1.0.6 writes broken palette images for RGB with few colours.
        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    png.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
                }
            }
            return png.Save();
        }

        // Replaces size, format and pixels with a decoded PNG; false (texture unchanged) when the data is not one.
        internal bool LoadPng(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            format = png.HasAlphaChannel ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Allocate(png.Width, png.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    Color c = new Color(p.R / 255f, p.G / 255f, p.B / 255f);
                    c.a = p.A / 255f;
                    SetPixel(x, y, c);
                }
            }
            return true;
        }

        static byte ToByte(float v)
        {
            return (byte)MathF.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }
    }
}
