using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inspector values of the Startup scene that the code leaves empty: the roster, products,
/// achievements, missions, gifts, entries, powerups, curves and fake friends. Values the code
/// defaults stay as they are.
/// </summary>
public static class SceneValues
{
    public const string followUrl = "https://www.example.com/game";
    public const string gameUrl = "https://www.example.com/game/get";

    /// <summary>
    /// RANDOM first, the starting character, four regular ones to hatch, a secret one earned by
    /// jumping 15 platforms in the forest, the coin doubler (also special, so its help button opens
    /// the coin doubler popup) and one secret character of each other kind: 200 coins collected,
    /// a score of 50 with Chick and the daily gift of day 7. Assets are named as the ids.
    /// </summary>
    public static List<GameManager.Character> Characters()
    {
        List<GameManager.Character> characters = new List<GameManager.Character>();
        characters.Add(Character("RANDOM", "Random", true, GameManager.Background.Forest, new Color(1f, 1f, 1f, 1f)));
        characters.Add(Character("CHICK", "Chick", true, GameManager.Background.Forest, new Color(1f, 0.85f, 0.2f, 1f)));
        characters.Add(Character("FROG", "Frog", false, GameManager.Background.Forest, new Color(0.3f, 0.8f, 0.3f, 1f)));
        characters.Add(Character("OCTOPUS", "Octopus", false, GameManager.Background.Ocean, new Color(0.9f, 0.4f, 0.6f, 1f)));
        characters.Add(Character("PENGUIN", "Penguin", false, GameManager.Background.Snow, new Color(0.2f, 0.3f, 0.5f, 1f)));
        characters.Add(Character("ALIEN", "Alien", false, GameManager.Background.Space, new Color(0.5f, 1f, 0.5f, 1f)));

        GameManager.Character ghost = Character("GHOST", "Ghost", false, GameManager.Background.Forest, new Color(0.9f, 0.9f, 1f, 1f));
        ghost.isSpecialCharacter = true;
        ghost.specialCharacterRequirements.requirementType = GameManager.SpecialRequirement.JumpPlatformsAcc;
        ghost.specialCharacterRequirements.requirementId = "Forest";
        ghost.specialCharacterRequirements.requirementAmount = 15;
        characters.Add(ghost);

        GameManager.Character king = Character("KING", "King", false, GameManager.Background.Forest, new Color(1f, 0.75f, 0f, 1f));
        king.isCoinMultiplierCharacter = true;
        king.isSpecialCharacter = true;
        characters.Add(king);

        GameManager.Character pirate = Character("PIRATE", "Pirate", false, GameManager.Background.Ocean, new Color(0.6f, 0.3f, 0.2f, 1f));
        pirate.isSpecialCharacter = true;
        pirate.specialCharacterRequirements.requirementType = GameManager.SpecialRequirement.CollectCoinsAcc;
        pirate.specialCharacterRequirements.requirementAmount = 200;
        characters.Add(pirate);

        GameManager.Character ninja = Character("NINJA", "Ninja", false, GameManager.Background.Snow, new Color(0.2f, 0.2f, 0.25f, 1f));
        ninja.isSpecialCharacter = true;
        ninja.specialCharacterRequirements.requirementType = GameManager.SpecialRequirement.Highscore;
        ninja.specialCharacterRequirements.requirementId = "CHICK";
        ninja.specialCharacterRequirements.requirementAmount = 50;
        characters.Add(ninja);

        GameManager.Character unicorn = Character("UNICORN", "Unicorn", false, GameManager.Background.Space, new Color(1f, 0.8f, 1f, 1f));
        unicorn.isSpecialCharacter = true;
        unicorn.specialCharacterRequirements.requirementType = GameManager.SpecialRequirement.DailyReward;
        characters.Add(unicorn);
        return characters;
    }

    static GameManager.Character Character(string id, string name, bool unlocked, GameManager.Background background, Color color)
    {
        GameManager.Character character = new GameManager.Character();
        character.id = id;
        character.name = name;
        character.asset = id;
        character.isUnlocked = unlocked;
        character.background = background;
        character.characterColor = color;
        return character;
    }

    public static void SetProducts(InAppManager inApp)
    {
        inApp.androidKey = "";
        inApp.products = new InAppManager.Product[]
        {
            Product("diamonds_small", 10, 0, false, "$0.99"),
            Product("diamonds_medium", 30, 0, false, "$2.49"),
            Product("diamonds_large", 100, 0, false, "$6.99"),
            Product("coins_small", 0, 1000, false, "$0.99"),
            Product("coins_large", 0, 5000, false, "$3.99"),
            Product("starterpack", 50, 0, true, "$1.99"),
            Product("coindoubler", 0, 0, false, "$2.99")
        };
        inApp.offeredCharacters = new List<GameManager.Character>();
    }

    static InAppManager.Product Product(string id, int diamonds, int coins, bool starterPack, string price)
    {
        InAppManager.Product product = new InAppManager.Product();
        product.universalId = id;
        product.iOSid = "com.example.game." + id;
        product.androidId = "com.example.game." + id;
        product.diamondReward = diamonds;
        product.coinReward = coins;
        product.isStarterPack = starterPack;
        product.price = price;
        product.defaultPrice = float.Parse(price.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
        return product;
    }

    public static void SetMonetization(MonetizationManager monetization)
    {
        monetization.dailyGiftCoins = new List<int> { 20, 30, 40, 50, 75, 100, 150 };
        monetization.freeGiftCoinRewards = new List<int> { 20, 30, 40, 50 };
        MonetizationManager.DailyRewardCharacter unicorn = new MonetizationManager.DailyRewardCharacter();
        unicorn.characterId = "UNICORN";
        unicorn.day = 7;
        monetization.dailyRewardCharacters = new List<MonetizationManager.DailyRewardCharacter> { unicorn };

        // BUY_MYSTERY_BOX turns into COINS_LEFT_TO_COLLECT while the coins are short of an egg,
        // FREE_GIFT into COUNTDOWN_FREE_GIFT while waiting, TEST_CHARACTER into BUY_CHARACTER.
        // The occasional offers rank above the standing entries, so they show when they come up.
        // Of one priority the last listed is tried first, so the login, which a refused sign-in
        // never takes away, is listed first and the others come up in turn.
        monetization.endscreenEntries = new List<MonetizationManager.EndscreenEntry>
        {
            Entry("BUY_MYSTERY_BOX", 1, 2, false),
            Entry("COINS_LEFT_TO_COLLECT", 1, 2, false),
            Entry("COUNTDOWN_FREE_GIFT", 1, 3, false),
            Entry("DAILY_MISSION", 1, 4, false),
            Entry("FREE_COINS", 1, 5, true),
            Entry("LOGIN_WITH_FACEBOOK", 1, 6, true),
            Entry("RATE_GAME", 1, 6, true),
            Entry("FOLLOW_US", 1, 6, true),
            Entry("INVITE_FRIENDS", 1, 6, true),
            Entry("STARTER_PACK", 1, 7, true),
            Entry("COIN_DOUBLER", 1, 7, true),
            Entry("TEST_CHARACTER", 2, 8, true),
            Entry("BUY_CHARACTER", 2, 8, true),
            Entry("FREE_GIFT", 1, 9, true),
            Entry("DAILY_GIFT", 1, 10, true)
        };
    }

    static MonetizationManager.EndscreenEntry Entry(string id, int slotSize, int priority, bool interactable)
    {
        MonetizationManager.EndscreenEntry entry = new MonetizationManager.EndscreenEntry();
        entry.entryID = id;
        entry.slotSize = slotSize;
        entry.priority = priority;
        entry.interactable = interactable;
        return entry;
    }

    /// <summary>
    /// The achievements; each id is also its description key, its title key and its icon name.
    /// </summary>
    public static List<GameServiceManager.Achievement> Achievements()
    {
        return new List<GameServiceManager.Achievement>
        {
            Achievement("ACHIEVEMENT_COINS", GameServiceManager.AchievementType.CollectCoins, 100, 50),
            Achievement("ACHIEVEMENT_PLATFORMS", GameServiceManager.AchievementType.JumpPlatforms, 50, 50),
            Achievement("ACHIEVEMENT_SCORE", GameServiceManager.AchievementType.ReachScore, 10, 25),
            Achievement("ACHIEVEMENT_EGGS", GameServiceManager.AchievementType.HatchEggs, 1, 25),
            Achievement("ACHIEVEMENT_CHARACTERS", GameServiceManager.AchievementType.UnlockCharacters, 1, 25),
            Achievement("ACHIEVEMENT_POWERUPS", GameServiceManager.AchievementType.PowerupsUsed, 5, 50)
        };
    }

    static GameServiceManager.Achievement Achievement(string id, GameServiceManager.AchievementType type, int amount, int value)
    {
        GameServiceManager.Achievement achievement = new GameServiceManager.Achievement();
        achievement.id = id;
        achievement.description = id;
        achievement.iosId = id.ToLowerInvariant();
        achievement.androidId = id.ToLowerInvariant();
        achievement.achievementType = type;
        achievement.achievementAmount = amount;
        achievement.value = value;
        return achievement;
    }

    /// <summary>
    /// One mission of each type; each id is its text key.
    /// </summary>
    public static List<MissionManager.Mission> Missions()
    {
        List<MissionManager.Mission> missions = new List<MissionManager.Mission>();
        string[] ids = { "MISSION_BEATOWNSCORE", "MISSION_BEATRANDOMSCORE", "MISSION_BEATFRIEND", "MISSION_JUMPPLATFORMS",
            "MISSION_HATCHEGGS", "MISSION_COLLECTCOINS", "MISSION_USEPOWERUPS" };
        MissionManager.MissionType[] types = { MissionManager.MissionType.beatOwnScore, MissionManager.MissionType.beatRandomScore,
            MissionManager.MissionType.beatFriendsScore, MissionManager.MissionType.jumpTotalPlatforms, MissionManager.MissionType.hatchEggs,
            MissionManager.MissionType.collectCoins, MissionManager.MissionType.usePowerups };
        for (int i = 0; i < ids.Length; i++)
        {
            MissionManager.Mission mission = new MissionManager.Mission();
            mission.missionId = ids[i];
            mission.missionType = types[i];
            missions.Add(mission);
        }
        return missions;
    }

    /// <summary>
    /// The friends on the board until a login brings real ones; names are text keys.
    /// </summary>
    public static List<FacebookManager.ScoreEntry> FakeFriends()
    {
        return new List<FacebookManager.ScoreEntry>
        {
            Friend("FRIEND_ANNA", 5),
            Friend("FRIEND_BEN", 12),
            Friend("FRIEND_CLARA", 25),
            Friend("FRIEND_DAVID", 40)
        };
    }

    static FacebookManager.ScoreEntry Friend(string name, int score)
    {
        FacebookManager.ScoreEntry friend = new FacebookManager.ScoreEntry();
        friend.name = name;
        friend.score = score;
        return friend;
    }

    public static List<PushManager.PushMessage> PushMessages()
    {
        PushManager.PushMessage comeBack = new PushManager.PushMessage();
        comeBack.type = PushManager.PushType.staticMessage;
        comeBack.message = "PUSH_COMEBACK";
        comeBack.action = "PUSH_ACTION_PLAY";
        comeBack.daysFromNow = 3;
        return new List<PushManager.PushMessage> { comeBack };
    }

    /// <summary>
    /// Every tenth platform carries a powerup: enlarge and static early on, the coin spawner too
    /// from score 30 (the last range also takes every score past the others).
    /// </summary>
    public static void SetLevel(LevelManager level)
    {
        level.coinSpawnChance = 0.5f;
        level.difficultyCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        level.minRandomMultiplier = AnimationCurve.Linear(0f, 1f, 1f, 0.6f);
        level.maxRandomMultiplier = AnimationCurve.Linear(0f, 1.4f, 1f, 1f);

        LevelManager.PowerupRange early = new LevelManager.PowerupRange();
        early.powerups = new List<string> { "Powerup_Enlarge", "Powerup_Static" };
        early.minimumScore = 0;
        early.maximumScore = 30;
        LevelManager.PowerupRange later = new LevelManager.PowerupRange();
        later.powerups = new List<string> { "Powerup_Enlarge", "Powerup_Static", "Powerup_CoinSpawner" };
        later.minimumScore = 29;
        later.maximumScore = 1000;
        level.powerupRanges = new List<LevelManager.PowerupRange> { early, later };
    }
}
