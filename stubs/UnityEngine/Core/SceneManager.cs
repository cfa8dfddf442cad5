// Stand-in for UnityEngine (the Unity engine): SceneManager; the host has one scene, built again on load.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Host.LoadScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Host.LoadScene(0); }
    }
}
