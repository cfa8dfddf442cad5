// Stand-in for UnityEngine.EventSystems (Unity's UI package): EventSystem answers the pointer query the host sets.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = FindObjectOfType<EventSystem>();
                    if (s_Current == null)
                    {
                        // Creates one when none exists; Unity returns null instead.
                        s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                    }
                }
                return s_Current;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return Host.PointerOverGameObject;
        }
    }
}
