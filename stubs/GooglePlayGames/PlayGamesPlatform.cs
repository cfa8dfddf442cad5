// Stand-in for Google Play Games (GooglePlayGames): a local player signed in at once; scores and achievements kept in memory and printed.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesClientConfiguration configuration;
        readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();
        readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly ISavedGameClient savedGames;
        bool signedIn;

        static PlayGamesPlatform()
        {
            Host.Cleared += () => instance = null;
        }

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            savedGames = new SavedGameFiles(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGames; }
        }

        // What a saved-game request answers before any data is touched.
        internal SavedGameRequestStatus Readiness
        {
            get
            {
                if (!signedIn) return SavedGameRequestStatus.AuthenticationError;
                return configuration.savedGames ? SavedGameRequestStatus.Success : SavedGameRequestStatus.InternalError;
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (!signedIn)
            {
                signedIn = true;
                Console.WriteLine("PlayGames: signed in as the local player");
            }
            callback(true);
        }

        public bool IsAuthenticated()
        {
            return signedIn;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn)
            {
                List<long> list;
                if (!scores.TryGetValue(board, out list))
                {
                    scores[board] = list = new List<long>();
                }
                list.Add(score);
                Console.WriteLine("PlayGames: score " + score + " posted to " + board);
            }
            if (callback != null) callback(signedIn);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (signedIn)
            {
                double before;
                achievements.TryGetValue(achievementID, out before);
                achievements[achievementID] = Math.Max(before, progress);
                Console.WriteLine("PlayGames: achievement " + achievementID + " at " + achievements[achievementID] + "%");
            }
            if (callback != null) callback(signedIn);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            List<long> list;
            scores.TryGetValue(leaderboardId, out list);
            List<long> best = list == null ? new List<long>() : new List<long>(list);
            best.Sort((a, b) => b.CompareTo(a));
            Console.WriteLine("PlayGames: leaderboard " + leaderboardId + (best.Count == 0 ? " (no scores)" : ": " + string.Join(", ", best)));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class PlayGamesClientConfiguration
    {
        internal bool savedGames;

        PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGames = savedGames };
            }
        }
    }
}
