// Stand-in for Google Play Games (GooglePlayGames): a local player signed in at once; scores kept in a file a board under the
// save folder, achievements in memory, both printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        readonly PlayGamesClientConfiguration configuration;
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

        /// <summary>
        /// Only returns the instance; the plug-in's Activate also makes it Social.Active.
        /// </summary>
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

        /// <summary>
        /// Sign-in always succeeds and the callback always gets true, where the plug-in can report
        /// failure.
        /// </summary>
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
                File.AppendAllText(ScoreFile(board), score + "\n");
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

        // Posted scores outlive the instance, which every scene load replaces, as the saved games do.
        static string ScoreFile(string board)
        {
            string folder = Path.Combine(Application.persistentDataPath, "playgames-scores");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, board + ".txt");
        }

        /// <summary>
        /// Prints the board's stored scores, highest first, instead of opening the plug-in's
        /// leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId)
        {
            string file = ScoreFile(leaderboardId);
            List<long> best = File.Exists(file) ? File.ReadAllLines(file).Select(long.Parse).ToList() : new List<long>();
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
