// Stand-in for Google Play Games for Unity (GooglePlayGames, .BasicApi): Activate makes a local platform
// the engine's Social.Active; it signs in a local player and keeps the best score per leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        static PlayGamesPlatform() { Host.Resetting += () => instance = null; }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Host.Print("[playgames] initialize"); }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            Host.Print("[playgames] activate");
            return instance;
        }

        /// <summary>
        /// Sign-in here always succeeds with no prompt, while the real platform reports false when
        /// the user cancels or no account is available.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Host.Print("[playgames] sign in: local player");
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.TryGetValue(board, out var best) || score > best) scores[board] = score;
            Host.Print("[playgames] report score " + board + " " + score);
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Host.Print("[playgames] report progress " + achievementID + " " + progress);
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            Host.Print("[playgames] leaderboards:" + (scores.Count == 0 ? " no scores" : string.Concat(scores.Select(s => " " + s.Key + "=" + s.Value))));
        }
    }
}
