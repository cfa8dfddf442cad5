// Stand-in for UnityEngine (the Unity engine): Input, answering the keys the host pressed for this frame.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Host.s_KeysDown.Contains(key); }
    }
}
