// Stand-in for UnityEngine.CrashLog (Unity's crash reporting service): Init is noted only.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string appId, string version, string userId)
        {
            Debug.Log("CrashReporting.Init " + appId + " " + version);
        }
    }
}
