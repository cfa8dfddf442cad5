// Stand-in for UnityEngine (the Unity engine): Texture base (size) and TextureFormat.
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }
}
