// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once; a shared link is answered as posted, without a post id.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string PostId { get; }
    }

    public static class FB
    {
        class ShareResult : IShareResult
        {
            public bool Cancelled { get; }
            public string Error { get; }
            public string PostId { get; }
        }

        static FB()
        {
            Host.Cleared += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Ready();
            Console.WriteLine("Facebook: app activated");
        }

        // No dialog opens here, so onHideUnity never fires; the share goes through and Facebook returns no post id.
        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Ready();
            Console.WriteLine("Facebook: shared " + contentURL + " \"" + contentTitle + "\"" + (photoURL == null ? "" : " with " + photoURL));
            if (callback != null) callback(new ShareResult());
        }

        static void Ready()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            }
        }
    }
}
