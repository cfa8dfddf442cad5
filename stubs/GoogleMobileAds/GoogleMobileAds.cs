// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an ad loads on the next frame; showing it plays through at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class Reward : EventArgs
    {
    }

    // What both kinds of ad share: a load answered on the next frame, and the loaded state that a show uses up.
    public abstract class LoadableAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool loaded;

        protected void Load(AdRequest request, string adUnitId)
        {
            AdClock.Load(request, adUnitId, () => { loaded = true; AdClock.Raise(OnAdLoaded, this, EventArgs.Empty); },
                args => AdClock.Raise(OnAdFailedToLoad, this, args));
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        protected bool UseLoaded()
        {
            bool was = loaded;
            loaded = false;
            return was;
        }
    }

    public class RewardBasedVideoAd : LoadableAd
    {
        static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        static RewardBasedVideoAd()
        {
            Host.Cleared += () => instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load(request, adUnitId);
        }

        public void Show()
        {
            if (!UseLoaded())
            {
                return;
            }
            // Opening, start, reward and close all fire before Show returns, so the reward is
            // always granted. With the real SDK these events come later, as the player watches,
            // and a closed ad need not have rewarded.
            AdClock.Raise(OnAdOpening, this, EventArgs.Empty);
            AdClock.Raise(OnAdStarted, this, EventArgs.Empty);
            AdClock.Raise(OnAdRewarded, this, new Reward());
            AdClock.Raise(OnAdClosed, this, EventArgs.Empty);
        }
    }

    public class InterstitialAd : LoadableAd
    {
        readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(request, adUnitId);
        }

        public void Show()
        {
            if (!UseLoaded())
            {
                return;
            }
            AdClock.Raise(OnAdClosed, this, EventArgs.Empty);
        }
    }

    // Ad requests are answered on the next frame, as the ad network would answer later.
    static class AdClock
    {
        static readonly List<Action> due = new List<Action>();

        static AdClock()
        {
            Host.Tick += Answer;
            Host.Cleared += due.Clear;
        }

        internal static void Load(AdRequest request, string adUnitId, Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            if (request == null || string.IsNullOrEmpty(adUnitId))
            {
                // Only a null request or an empty ad unit id fails here, so every other load
                // succeeds. The real SDK can also fail for network or no-fill reasons.
                due.Add(() => failed(new AdFailedToLoadEventArgs { Message = "Invalid request" }));
            }
            else
            {
                due.Add(loaded);
            }
        }

        // Each handler's exception is logged and the others still run, as for Unity callbacks.
        internal static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler == null)
            {
                return;
            }
            foreach (EventHandler<T> receiver in handler.GetInvocationList())
            {
                try
                {
                    receiver(sender, args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void Answer()
        {
            Action[] now = due.ToArray();
            due.Clear();
            foreach (Action action in now)
            {
                action();
            }
        }
    }
}
