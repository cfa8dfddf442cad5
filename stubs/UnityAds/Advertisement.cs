// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; a shown ad plays to the end at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        static Advertisement()
        {
            Host.Cleared += () => initialized = false;
        }

        /// <summary>
        /// Ignores testMode; any non-empty id readies ads at once, where Unity Ads waits for
        /// loading.
        /// </summary>
        public static void Initialize(string gameId, bool testMode)
        {
            initialized = !string.IsNullOrEmpty(gameId);
        }

        public static bool IsReady()
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(IsReady() ? ShowResult.Finished : ShowResult.Failed);
            }
        }
    }
}
