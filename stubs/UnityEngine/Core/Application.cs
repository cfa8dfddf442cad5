// Stand-in for UnityEngine (the Unity engine): Application, RuntimePlatform, SystemInfo and Screen.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, OSXEditor, OSXPlayer, WindowsEditor, WindowsPlayer }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string bundleIdentifier { get { return Setting("GAME_BUNDLE_ID", "com.example.survival"); } }
        public static string version { get { return Setting("GAME_VERSION", "1.0"); } }
        public static bool genuineCheckAvailable { get { return false; } }
        public static bool genuine { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                // Comes from GAME_DATA or a fixed home folder and is created on each read, not
                // Unity's per-company, per-product folder.
                string path = Setting("GAME_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "survival-game"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only sets a flag for the host loop; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); }
        }

        public static bool supportsRenderTextures { get { return true; } }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
    }
}
