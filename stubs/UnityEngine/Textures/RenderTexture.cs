// Stand-in for UnityEngine (the Unity engine): RenderTexture holding a blank frame (nothing is rendered into it).
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        internal readonly Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }

        public void DiscardContents()
        {
            Array.Clear(pixels, 0, pixels.Length);
        }
    }
}
