// Stand-in for the Google Play Games plugin: it becomes Social.Active and refuses every sign-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            if (Instance == null)
            {
                Instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                Instance = new PlayGamesPlatform();
            }
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Sends nothing and always calls back false, whereas the plugin reports the progress to
        /// Play Games and calls back with the outcome.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void SetDefaultLeaderboardForUI(string lbid)
        {
        }

        public void ShowLeaderboardUI()
        {
        }

        public void SignOut()
        {
        }
    }
}
