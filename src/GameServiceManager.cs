/*
 * Tracks achievement progress and talks to Google Play Games through Unity's Social API. Startup
 * activates the Play Games platform, signs in silently when the saved autoLogin flag is set, and
 * then runs LoadProgress. LoadProgress reads the saved counters from CloudManager and checks every
 * achievement against them without showing banners. During play, IncreaseProgress adds to a
 * counter, saves it, and passes the new total to CheckAchievementsOfType. That method turns the
 * total into a fraction for each matching achievement, and ReportProgress marks the achievement
 * unlocked and sends the percentage only while the player is signed in.
 */
using UnityEngine;
using GooglePlayGames;



public class GameServiceManager : Manager
{

    /// <summary>
    /// Assigned in Initialize, so other managers can use it from their Startup onward.
    /// </summary>
    public static GameServiceManager Instance { get; private set; }
    public string iosLeaderboardId = "LEADERBOARD";
    public string androidLeaderboardId = "CgkI4d6xk9EFEAIQHg";
    public AchievementBanner achievementBanner;

    /// <summary>
    /// Read once in Startup. Login writes it as true and Logout writes it as false, so the choice
    /// carries over to the next launch.
    /// </summary>
    private bool autoLogin;

    /// <summary>
    /// Filled in the inspector. CheckAchievementsOfType scans the whole list for entries of the
    /// requested type, so several achievements can share one type with different targets.
    /// </summary>
    public System.Collections.Generic.List<Achievement> achievements;
    /// <summary>
    /// Running totals mirrored from CloudManager. They are filled by LoadProgress and updated by
    /// IncreaseProgress.
    /// </summary>
    private AchievementData achievementData = new AchievementData();

    public enum AchievementType
    {
        CollectCoins,
        UnlockCharacters,
        HatchEggs,
        ReachScore,
        JumpPlatforms,
        PowerupsUsed,
    }

    public override void Initialize()
    {
        Instance = this;
    }

    public override void Startup()
    {
        // The flag is loaded before the platform is activated so the silent sign-in below can be
        // decided in the same pass.
        autoLogin = CloudManager.Instance.LoadBool("playerSettings=autoLogin", false);
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.PlayGamesPlatform.Activate();
        if (autoLogin)
        {
            // The result is ignored, and local progress is still checked by the LoadProgress call
            // that follows.
            Social.localUser.Authenticate((bool success) =>
            {

            });
        }
        // Progress is evaluated whether or not sign-in succeeds; ReportProgress skips only the
        // online report when signed out.
        LoadProgress(false);
    }

    /// <summary>
    /// Counter types add amount to the stored total. UnlockCharacters instead recounts from
    /// GameManager, and ReachScore uses amount as it stands rather than accumulating it. The
    /// resulting total is then checked against every achievement of that type.
    /// </summary>
    public void IncreaseProgress(AchievementType achievementType, int amount, bool notifyPlayer = true)
    {
        int progress = 0;
        if (achievementType == AchievementType.CollectCoins)
        {
            achievementData.coinsCollected += amount;
            // The value returned by Save replaces the local total, so later checks use whatever
            // CloudManager hands back.
            achievementData.coinsCollected = CloudManager.Instance.Save(achievementData.coinsCollected, "achievements" + "=" + "coinsCollected", true);
            progress = achievementData.coinsCollected;
        }
        else if (achievementType == AchievementType.JumpPlatforms)
        {
            achievementData.platformsJumped += amount;
            achievementData.platformsJumped = CloudManager.Instance.Save(achievementData.platformsJumped, "achievements" + "=" + "platformsJumped", true);
            progress = achievementData.platformsJumped;
        }
        else if (achievementType == AchievementType.HatchEggs)
        {
            achievementData.eggsHatched += amount;
            achievementData.eggsHatched = CloudManager.Instance.Save(achievementData.eggsHatched, "achievements" + "=" + "eggsHatched", true);

            progress = achievementData.eggsHatched;
        }
        else if (achievementType == AchievementType.PowerupsUsed)
        {
            achievementData.powerupsUsed += amount;
            achievementData.powerupsUsed = CloudManager.Instance.Save(achievementData.powerupsUsed, "achievements" + "=" + "powerupsUsed", true);
            progress = achievementData.powerupsUsed;
        }
        else if (achievementType == AchievementType.UnlockCharacters)
        {
            // Ignores amount and takes the unlocked count from GameManager minus one, the same
            // formula LoadProgress uses.
            achievementData.charactersUnlocked = GameManager.Instance.GetCharactersUnlockedCount() - 1;
            progress = achievementData.charactersUnlocked;
        }
        else if (achievementType == AchievementType.ReachScore)
        {
            // Not saved here; LoadProgress takes this value from GameManager's highscore instead.
            progress = amount;
        }
        CheckAchievementsOfType(achievementType, progress, notifyPlayer);
    }

    //Log into the game service
    public void Login(System.Action callback)
    {
        // The callback runs at once when already signed in, and after sign-in only on success. A
        // failed sign-in never invokes it.
        if (Social.localUser.authenticated)
        {
            callback.Invoke();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    // Sets the autoLogin flag so Startup signs in silently on the next launch.
                    CloudManager.Instance.Save(true, "playerSettings" + "=" + "autoLogin", false);

                    callback.Invoke();
                }
            });
        }

    }

    //Log out of the game service
    public void Logout(System.Action callback)
    {
        if (!Social.localUser.authenticated)
        {
            callback.Invoke();
        }
        else
        {
            // The cast needs Play Games to be the active social platform, which Startup arranges
            // by calling Activate.
            GooglePlayGames.PlayGamesPlatform platform = (GooglePlayGames.PlayGamesPlatform)Social.Active;
            platform.SignOut();
            CloudManager.Instance.Save(false, "playerSettings" + "=" + "autoLogin", false);
            callback.Invoke();
        }

    }

    public bool IsLoggedIn()
    {
        // Returns false only when there is no local user; otherwise it reports the active
        // platform's authenticated state.
        if (Social.localUser != null)
        {

            return Social.Active.localUser.authenticated;
        }
        else
        {
            return false;
        }
    }

    public void ShowLeaderboard()
    {
        if (IsLoggedIn())
        {
            // The Android leaderboard id is made the default before the UI opens, so the UI shows
            // that board.
            GooglePlayGames.PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(androidLeaderboardId);
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
        else
        {
            // When signed out, a single-button alert from NPBinding.UI is shown instead of the
            // leaderboard.
            NPBinding.UI.ShowAlertDialogWithSingleButton("Not Logged In", "To open leaderboards login with Play Games from the play screen.", "Ok", null);
        }
    }

    public void ShowAchievements()
    {
        if (IsLoggedIn())
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Not Logged In", "To open achievements lo in with Play Games from the play screen.", "Ok", null);
        }
    }

    /// <summary>
    /// Runs once for each achievement whose type matches, so one call can update several
    /// achievements at once.
    /// </summary>
    void CheckAchievementsOfType(AchievementType type, int amountCollected, bool notifyPlayer)
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            if (achievements[i].achievementType == type)
            {
                double progress = 0;
                // The fraction is the total divided by the target; for example, 250 coins against
                // a target of 1000 gives 0.25. A target of zero or less leaves progress at 0 and
                // avoids a division by zero.
                if (achievements[i].achievementAmount > 0)
                    progress = (float)amountCollected / (float)achievements[i].achievementAmount;
                ReportProgress(achievements[i], progress, notifyPlayer);
            }
        }
    }

    /// <summary>
    /// Unlocks an achievement the first time progress reaches 1 and shows the banner only then, and
    /// only when notifyPlayer is true. The local progress is always stored, while the online report
    /// needs a signed-in user.
    /// </summary>
    void ReportProgress(Achievement achievement, double progress, bool notifyPlayer)
    {
        if (progress >= 1 && !achievement.isUnlocked)
        {
            progress = 1;
            achievement.isUnlocked = true;
            if (notifyPlayer)
                achievementBanner.AchievementCompleted(achievement);
        }

        achievement.progress = progress;

        if (IsLoggedIn())
        {
            // Play Games expects a percentage, so 0.25 becomes 25. The result is capped at 100
            // because an already unlocked achievement keeps its uncapped fraction.
            float androidProgress = Mathf.Min(100f * (float)progress, 100f);
            PlayGamesPlatform.Instance.ReportProgress(achievement.androidId, androidProgress, (bool success) => {                  });
        }
    }

    /// <summary>
    /// Scores are dropped silently while signed out and are not queued for later.
    /// </summary>
    public void ReportScore(long score)
    {
        if (IsLoggedIn())
        {
            Social.ReportScore(score, androidLeaderboardId, (bool success) => {                  });
        }
    }

    /// <summary>
    /// The reload argument does not change anything here. Notify is false for every check, so
    /// achievements reached by loaded values unlock without a banner.
    /// </summary>
    public void LoadProgress(bool reload)
    {

        string key = "achievements";
        // Characters are recounted from GameManager rather than loaded from CloudManager.
        achievementData.charactersUnlocked = GameManager.Instance.GetCharactersUnlockedCount() - 1;
        achievementData.coinsCollected = CloudManager.Instance.LoadInt(key + "=" + "coinsCollected", true);
        achievementData.eggsHatched = CloudManager.Instance.LoadInt(key + "=" + "eggsHatched", true);
        achievementData.platformsJumped = CloudManager.Instance.LoadInt(key + "=" + "platformsJumped", true);
        achievementData.powerupsUsed = CloudManager.Instance.LoadInt(key + "=" + "powerupsUsed", true);

        // Check against loaded values
        CheckAchievementsOfType(AchievementType.CollectCoins, achievementData.coinsCollected, false);
        CheckAchievementsOfType(AchievementType.JumpPlatforms, achievementData.platformsJumped, false);
        CheckAchievementsOfType(AchievementType.HatchEggs, achievementData.eggsHatched, false);
        CheckAchievementsOfType(AchievementType.PowerupsUsed, achievementData.powerupsUsed, false);
        CheckAchievementsOfType(AchievementType.UnlockCharacters, achievementData.charactersUnlocked, false);
        // ReachScore is checked against the stored highscore, so it also catches targets reached
        // in earlier sessions.
        CheckAchievementsOfType(AchievementType.ReachScore, GameManager.Instance.GetHighscore(), false);
    }

    /// <summary>
    /// One entry per achievement, set in the inspector. The value in achievementAmount is the
    /// target total. The fields isUnlocked and progress are runtime state kept out of the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class Achievement
    {
        public string id;
        public string description;
        public string iosId;
        public string androidId;
        public int achievementAmount;
        public int value;
        public AchievementType achievementType;

        [HideInInspector]
        public bool isUnlocked;

        [HideInInspector]
        public double progress;
    }

    /// <summary>
    /// Plain counters with no persistence of their own; GameServiceManager moves them to and from
    /// CloudManager.
    /// </summary>
    public class AchievementData
    {
        public int coinsCollected;
        public int charactersUnlocked;
        public int eggsHatched;
        public int platformsJumped;
        public int powerupsUsed;
    }
}
