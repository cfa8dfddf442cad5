// Stand-in for UnityEngine (the Unity engine): Camera (nothing is drawn).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.s_All)
                    if (go.tag == "MainCamera")
                        foreach (Component c in go.m_Components)
                            if (c.m_Live && c is Camera cam)
                                return cam;
                return null;
            }
        }
    }
}
