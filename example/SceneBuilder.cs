/*
 * Builds the Startup scene from code when SceneManager asks for it, using the prefabs Prefabs
 * registers and blank placeholder objects. Build makes every top-level object through Root, which
 * records it in roots. The world objects, the canvas with its HUD, menus and popups, and the
 * managers are all created and wired while nothing is active. Every root is then filled and then
 * activated in creation order, with the logic system last, and finally the grid children are
 * placed by hand. Register must run first, because Build loads character and pool prefabs by path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The Startup scene as the code needs it: the logic system and its managers, the player and the
/// camera, the canvas with one object per menu and popup, and the capture, banner and background
/// switch objects. Blank placeholders stand in for the art.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// The name Register gives SceneManager for this builder.
    /// </summary>
    public const string sceneName = "Startup";
    // The canvas scale at which UIManager.scaleFactor is 1.
    const float canvasScale = 0.004882813f;

    /// <summary>
    /// Top-level objects of the current build, in creation order. Only these and their descendants
    /// get the fill and activation passes at the end of Build.
    /// </summary>
    static List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Registers the prefabs and the scene builder; safe to call again after Engine.Reset().
    /// </summary>
    public static void Register()
    {
        // Prefabs are registered first, so that Build can load characters and pool prefabs from
        // the paths they serve.
        Prefabs.Register();
        SceneManager.Register(sceneName, Build);
    }

    /// <summary>
    /// Builds every object inactive, wires it, then wakes the roots in order; the logic system last,
    /// so the managers find the menus, popups and other objects awake.
    /// </summary>
    public static void Build()
    {
        // A fresh list for each build means roots from an earlier build are not filled or
        // activated again.
        roots = new List<GameObject>();

        // DebugManager is the first root, so it is the first one activated.
        Root("DebugManager").AddComponent<DebugManager>();

        // World
        GameObject playerObject = Root("Player");
        playerObject.tag = "Player";
        // The player starts half a unit above the origin with a 0.4-radius circle collider.
        playerObject.transform.position = new Vector3(0f, 0.5f, 0f);
        playerObject.AddComponent<Rigidbody2D>();
        playerObject.AddComponent<CircleCollider2D>().radius = 0.4f;
        Player player = playerObject.AddComponent<Player>();
        // Instantiates the CHICK character that Prefabs serves and parents it without keeping
        // world position. The Player reads its Character from this copy, not from the cached
        // prefab.
        GameObject model = UnityEngine.Object.Instantiate(Resources.Load("Characters/CHICK", typeof(GameObject))) as GameObject;
        model.transform.SetParent(playerObject.transform, false);
        player.character = model.GetComponent<Character>();

        GameObject cameraObject = Root("CameraAim");
        Camera mainCamera = Placeholders.Add<Camera>(cameraObject.transform, "Main Camera");
        mainCamera.tag = "MainCamera";
        // A wide, flat 40-by-1 trigger tagged DespawnObject moves with the camera rig; CameraAim
        // keeps its transform as triggerTransform.
        GameObject despawn = Placeholders.Child(cameraObject.transform, "DespawnTrigger", typeof(BoxCollider2D));
        despawn.tag = "DespawnObject";
        despawn.GetComponent<BoxCollider2D>().isTrigger = true;
        despawn.GetComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
        CameraAim cameraAim = cameraObject.AddComponent<CameraAim>();
        cameraAim.cam = mainCamera;
        // A second camera for the background carries the bloom effect, so the main camera has
        // none.
        cameraAim.backgroundCam = Placeholders.Add<Camera>(cameraObject.transform, "Background Camera");
        cameraAim.backgroundCam.gameObject.AddComponent<BloomOptimized>();
        cameraAim.aimTarget = playerObject.transform;
        cameraAim.triggerTransform = despawn.transform;

        GameObject levelObject = Root("Level");
        LevelManager level = levelObject.AddComponent<LevelManager>();
        level.player = player;
        level.cameraAim = cameraAim;
        level.levelBottom = Placeholders.Child(levelObject.transform, "Ground");
        // SceneValues.SetLevel receives the level only after its player, camera and ground fields
        // are set.
        SceneValues.SetLevel(level);

        BackgroundSwitch backgroundSwitch = Root("BackgroundSwitch").AddComponent<BackgroundSwitch>();

        GameObject captureObject = Root("Capture");
        CaptureState capture = captureObject.AddComponent<CaptureState>();
        capture.captureCamera = Placeholders.Add<Camera>(captureObject.transform, "CaptureCamera");
        capture.gifCaptureCamera = Placeholders.Add<Camera>(captureObject.transform, "GifCaptureCamera");

        // UI
        GameObject canvasObject = Root("UI");
        // Scales the whole canvas, and every menu and popup under it, uniformly on all three axes.
        canvasObject.transform.localScale = new Vector3(canvasScale, canvasScale, canvasScale);
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        Camera uiCamera = Placeholders.Add<Camera>(canvasObject.transform, "UICamera");
        // The fade animator with FadeIn and FadeOut states is handed to UIManager below.
        Animator popupFade = Placeholders.Animator(Placeholders.Child(canvasObject.transform, "PopupFade"), "FadeIn", "FadeOut");

        GameObject eventObject = Root("EventSystem");
        EventSystem eventSystem = eventObject.AddComponent<EventSystem>();
        StandaloneInputModule inputModule = eventObject.AddComponent<StandaloneInputModule>();

        // Canvas children are created in this order: UICamera, PopupFade, HUD, menus, popups, then
        // the banner. That order fixes their sibling order.
        HUD hud = BuildHUD(canvasObject.transform);
        BuildMenus(canvasObject.transform);
        BuildPopups(canvasObject.transform);

        GameObject bannerObject = Placeholders.Child(canvasObject.transform, "AchievementBanner");
        AchievementBanner banner = bannerObject.AddComponent<AchievementBanner>();
        banner.uiCamera = uiCamera;

        // Managers, in the order the logic system runs them.
        GameObject managers = Root("Managers");
        // Every manager is a child of the Managers root, so they all become active together when
        // that root activates, before LogicSystem.
        CloudManager cloud = Placeholders.Add<CloudManager>(managers.transform, "CloudManager");

        GameManager game = Placeholders.Add<GameManager>(managers.transform, "GameManager");
        game.renderInfo = new GameManager.RenderInfo();
        game.renderInfo.mainCamera = mainCamera;
        game.renderInfo.player = player;
        game.backgroundSwitch = backgroundSwitch;
        // Uses the same character list that Prefabs.Register served character paths for.
        game.characters = SceneValues.Characters();
        game.gameUrl = SceneValues.gameUrl;

        FacebookManager facebook = Placeholders.Add<FacebookManager>(managers.transform, "FacebookManager");
        facebook.fakeFriends = SceneValues.FakeFriends();

        GameServiceManager gameService = Placeholders.Add<GameServiceManager>(managers.transform, "GameServiceManager");
        gameService.achievements = SceneValues.Achievements();
        gameService.achievementBanner = banner;

        InAppManager inApp = Placeholders.Add<InAppManager>(managers.transform, "InAppManager");
        SceneValues.SetProducts(inApp);

        MonetizationManager monetization = Placeholders.Add<MonetizationManager>(managers.transform, "MonetizationManager");
        SceneValues.SetMonetization(monetization);

        MissionManager mission = Placeholders.Add<MissionManager>(managers.transform, "MissionManager");
        mission.missions = SceneValues.Missions();

        PushManager push = Placeholders.Add<PushManager>(managers.transform, "PushManager");
        push.staticPushMessages = SceneValues.PushMessages();

        ResourceManager resource = Placeholders.Add<ResourceManager>(managers.transform, "ResourceManager");
        // Without a controller the holder neither scales in nor waits to scale out.
        GameObject holder = Placeholders.Child(resource.transform, "ResourceHolder", typeof(Animator));
        // The holder's transform is what ResourceManager keeps as its prefab.
        resource.prefab = holder.transform;

        PoolManager pool = Placeholders.Add<PoolManager>(managers.transform, "PoolManager");
        // Each pool loads one entry per prefab name with a preload count. The Coins pool, for
        // example, gets two entries, Coin and CoinTimed, with 10 each. Effects and powerups get 2
        // each.
        pool.pools = new List<PoolManager.pool>
        {
            Pool("Effects", PoolManager.ItemType.Effect, Prefabs.effects, 2),
            Pool("Coins", PoolManager.ItemType.Coin, Prefabs.coins, 10),
            Pool("Powerups", PoolManager.ItemType.Powerups, Prefabs.powerups, 2)
        };

        GameplayManager gameplay = Placeholders.Add<GameplayManager>(managers.transform, "GameplayManager");
        Recorder recorder = Placeholders.Add<Recorder>(managers.transform, "Recorder");
        // UIManager receives the fade animator, canvas, input module and event system created
        // above.
        UIManager ui = Placeholders.Add<UIManager>(managers.transform, "UIManager");
        ui.popupFade = popupFade;
        ui.uiCanvas = canvas;
        ui.inputModule = inputModule;
        ui.eventSystem = eventSystem;

        // LogicSystem is the last root, so it is activated only after every manager, menu and
        // popup exists and is awake.
        LogicSystem logic = Root("LogicSystem").AddComponent<LogicSystem>();
        // Besides the children of Managers, the array holds level and hud, which live under other
        // roots.
        logic.managerOrder = new Manager[]
        {
            cloud, game, facebook, gameService, inApp, monetization, mission, push, resource, pool, level, gameplay, recorder, hud, ui
        };

        // Every root is filled before any is activated, so no object wakes while another still
        // lacks its placeholder content.
        foreach (GameObject root in roots)
        {
            Placeholders.Fill(root);
        }
        foreach (GameObject root in roots)
        {
            // Activation follows the order of roots: DebugManager, Player, CameraAim, Level,
            // BackgroundSwitch, Capture, UI, EventSystem, Managers, LogicSystem.
            root.SetActive(true);
        }

        // Runs after activation, so it also places grid children added while the roots woke.
        LayOutGrids(canvasObject.transform);
    }

    static GameObject Root(string name)
    {
        // Creates a parentless object and records it in roots. An object that is neither made here
        // nor a descendant of one is not filled or activated by Build.
        GameObject root = Placeholders.Child(null, name);
        roots.Add(root);
        return root;
    }

    static PoolManager.pool Pool(string name, PoolManager.ItemType type, string[] prefabs, int preload)
    {
        // Builds a pool from prefab names. Each entry's prefab is the PoolObject on the "Pool/"
        // prefab of that name, with the given preload count and an empty inPool list.
        PoolManager.pool pool = new PoolManager.pool();
        pool.poolName = name;
        pool.type = type;
        pool.prefabs = new List<PoolManager.pool.objects>();
        foreach (string prefab in prefabs)
        {
            PoolManager.pool.objects entry = new PoolManager.pool.objects();
            entry.name = prefab;
            // Loading by the PoolObject type works because BuildCoin, BuildPowerup and BuildEffect
            // all add a PoolObject to every pool prefab.
            entry.prefab = Resources.Load("Pool/" + prefab, typeof(PoolObject)) as PoolObject;
            entry.preloadAmount = preload;
            entry.inPool = new List<PoolObject>();
            pool.prefabs.Add(entry);
        }
        return pool;
    }

    static HUD BuildHUD(Transform canvas)
    {
        HUD hud = Placeholders.Add<HUD>(canvas, "HUD");
        hud.dailyMissionRoot = Placeholders.Child(hud.transform, "DailyMission");
        // The label is a child of dailyMissionRoot, so it shows and hides with that root.
        hud.dailyMissionLabel = Placeholders.Add<TextMeshProUGUI>(hud.dailyMissionRoot.transform, "dailyMissionLabel");

        GameObject worldScore = Placeholders.Child(hud.transform, "WorldScore");
        // The world score template is made inactive, so it stays hidden while the HUD around it is
        // active.
        worldScore.SetActive(false);
        Placeholders.Animator(worldScore, "In", "Move Out");
        Placeholders.Add<TextMeshProUGUI>(worldScore.transform, "Name");
        Placeholders.Add<RawImage>(worldScore.transform, "Picture");
        // WorldIcon goes on the object that already has the In/Move Out animator and its Name and
        // Picture children.
        hud.worldScoreTemplate = worldScore.AddComponent<WorldIcon>();

        GameObject timer = Placeholders.Child(hud.transform, "Timer");
        Placeholders.Animator(timer, "In", "Out");
        hud.timerTemplate = timer.AddComponent<Timer>();
        return hud;
    }

    /// <summary>
    /// Gives a menu its id both as its object name and as menuID, sets the fullscreen flag, and
    /// adds an In/Out animator, MenuAnimation, AnimatorTransitions and a Title. For example,
    /// MENU_CONTINUE gets the key MENU_CONTINUE_TITLE.
    /// </summary>
    static T Menu<T>(Transform canvas, string id, bool fullscreen) where T : Menu
    {
        T menu = Placeholders.Add<T>(canvas, id);
        menu.menuID = id;
        menu.isFullscreenMenu = fullscreen;
        Placeholders.Animator(menu.gameObject, "In:0.4", "Out:0.4");
        menu.gameObject.AddComponent<MenuAnimation>();
        menu.gameObject.AddComponent<AnimatorTransitions>();
        Title(menu.transform, id + "_TITLE");
        return menu;
    }

    /// <summary>
    /// Gives a popup its id both as its object name and as popupID. It adds In, Out and Waiting
    /// states, PopupAnimation and AnimatorTransitions, and a Title keyed id + "_TITLE".
    /// </summary>
    static T Popup<T>(Transform canvas, string id) where T : Popup
    {
        T popup = Placeholders.Add<T>(canvas, id);
        popup.popupID = id;
        Placeholders.Animator(popup.gameObject, "In:0.3", "Out:0.3", "Waiting");
        popup.gameObject.AddComponent<PopupAnimation>();
        popup.gameObject.AddComponent<AnimatorTransitions>();
        Title(popup.transform, id + "_TITLE");
        return popup;
    }

    // A static label the language files fill.
    static void Title(Transform parent, string key)
    {
        // Every Title is a child object named Title, whose LocalizeTMProText holds the key.
        Placeholders.Add<LocalizeTMProText>(parent, "Title").keyValue = key;
    }

    static void BuildMenus(Transform canvas)
    {
        // The play screen, continue and goal menus are not fullscreen; the main screen,
        // characters, free gift and hatch egg menus are.
        Menu_PlayScreen play = Menu<Menu_PlayScreen>(canvas, "MENU_PLAYSCREEN", false);
        play.cannonButton = Placeholders.Child(play.transform, "cannonButton");
        play.cannonLabel = Placeholders.Add<TextMeshProUGUI>(play.cannonButton.transform, "cannonLabel");
        play.starterPackButton = Placeholders.Child(play.transform, "starterPackButton");
        play.starterPackCountdownLabel = Placeholders.Add<TextMeshProUGUI>(play.starterPackButton.transform, "starterPackCountdownLabel");

        BuildMainScreen(Menu<Menu_MainScreen>(canvas, "MENU_MAINSCREEN", true));
        BuildCharacters(Menu<Menu_Characters>(canvas, "MENU_CHARACTERS", true));

        Menu_Continue resume = Menu<Menu_Continue>(canvas, "MENU_CONTINUE", false);
        resume.coinAlternative = Placeholders.Child(resume.transform, "coinAlternative");
        resume.coinCostLabel = Placeholders.Add<TextMeshProUGUI>(resume.coinAlternative.transform, "coinCostLabel");
        resume.diamondAlternative = Placeholders.Child(resume.transform, "diamondAlternative");
        resume.diamondCostLabel = Placeholders.Add<TextMeshProUGUI>(resume.diamondAlternative.transform, "diamondCostLabel");

        Menu_GoalScreen goal = Menu<Menu_GoalScreen>(canvas, "MENU_GOALSCREEN", false);
        goal.dotTemplate = DotTemplate(goal.transform);

        Menu_FreeGift freeGift = Menu<Menu_FreeGift>(canvas, "MENU_FREEGIFT", true);
        freeGift.doubleButton = Placeholders.Child(freeGift.transform, "doubleButton");
        // The double button gets its own In/Out animator, separate from the menu's.
        Placeholders.Animator(freeGift.doubleButton, "In", "Out");

        Menu<Menu_HatchEgg>(canvas, "MENU_HATCHEGG", true);
    }

    // The dot a fill bar is cloned from: Dots/Dot/Fill.
    static Image DotTemplate(Transform parent)
    {
        GameObject dots = Placeholders.Child(parent, "Dots");
        GameObject dot = Placeholders.Child(dots.transform, "Dot");
        return Placeholders.Add<Image>(dot.transform, "Fill");
    }

    static void BuildMainScreen(Menu_MainScreen main)
    {
        main.eggTutorialButton = Placeholders.Child(main.transform, "eggTutorialButton").transform;
        main.eggTutorialLabel = Placeholders.Add<TextMeshProUGUI>(main.eggTutorialButton, "eggTutorialLabel");
        // The alternatives grid carries a RectTransform and a VerticalLayoutGroup that the main
        // screen keeps as grid.
        GameObject grid = Placeholders.Child(main.transform, "Alternatives", typeof(RectTransform), typeof(VerticalLayoutGroup));
        main.grid = grid.GetComponent<VerticalLayoutGroup>();
        main.playback = Placeholders.Child(main.transform, "Playback", typeof(RawImage), typeof(ShareGifPlayback)).GetComponent<ShareGifPlayback>();

        Menu_MainScreen_Alternative_Eggs eggs = Alternative<Menu_MainScreen_Alternative_Eggs>(grid.transform, "EGGS", true);
        // The number of egg slots comes from the length of the array the component already holds.
        // Each slot gets an EggN root with a diamondButton and a diamondLabel under it.
        for (int i = 0; i < eggs.eggs.Length; i++)
        {
            eggs.eggs[i] = new Menu_MainScreen_Alternative_Eggs.Egg();
            eggs.eggs[i].root = Placeholders.Child(eggs.transform, "Egg" + i);
            eggs.eggs[i].diamondButton = Placeholders.Child(eggs.eggs[i].root.transform, "diamondButton");
            eggs.eggs[i].diamondLabel = Placeholders.Add<TextMeshProUGUI>(eggs.eggs[i].diamondButton.transform, "diamondLabel");
        }
        // Each alternative names the ids it falls back to. FREE_GIFT names COUNTDOWN_FREE_GIFT,
        // which names FREE_GIFT in turn.
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "FREE_GIFT", true, "COUNTDOWN_FREE_GIFT");
        Alternative<Menu_MainScreen_Alternative_CoundownFreeGift>(grid.transform, "COUNTDOWN_FREE_GIFT", false, "FREE_GIFT").mainScreen = main;
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "DAILY_GIFT", true, "DAILY_MISSION");
        // DAILY_MISSION, COINS_LEFT_TO_COLLECT and BUY_CHARACTER name no fallbacks, so their
        // fallbackList is empty.
        Alternative<Menu_MainScreen_Alternative_DailyMission>(grid.transform, "DAILY_MISSION", false);
        Alternative<Menu_MainScreen_Alternative_CoinsLeft>(grid.transform, "COINS_LEFT_TO_COLLECT", false);
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "FREE_COINS", true, "COINS_LEFT_TO_COLLECT");
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "RATE_GAME", true, "DAILY_MISSION");
        Alternative<Menu_MainScreen_Alternative_LoginFacebook>(grid.transform, "LOGIN_WITH_FACEBOOK", true, "DAILY_MISSION");
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "FOLLOW_US", true, "DAILY_MISSION");
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "INVITE_FRIENDS", true, "DAILY_MISSION");
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "STARTER_PACK", true, "DAILY_MISSION");
        Alternative<Menu_MainScreen_Alternative>(grid.transform, "COIN_DOUBLER", true, "DAILY_MISSION");

        Menu_MainScreen_Alternative_TestCharacter test = Alternative<Menu_MainScreen_Alternative_TestCharacter>(grid.transform, "TEST_CHARACTER", true, "BUY_CHARACTER");
        test.mainScreen = main;
        test.testCharacters = new List<Menu_MainScreen_Alternative_TestCharacter.TestCharacter>();
        // Three test slots, Test0 to Test2, each with only a root object.
        for (int i = 0; i < 3; i++)
        {
            Menu_MainScreen_Alternative_TestCharacter.TestCharacter slot = new Menu_MainScreen_Alternative_TestCharacter.TestCharacter();
            slot.root = Placeholders.Child(test.transform, "Test" + i);
            test.testCharacters.Add(slot);
        }
        Menu_MainScreen_Alternative_BuyCharacter buy = Alternative<Menu_MainScreen_Alternative_BuyCharacter>(grid.transform, "BUY_CHARACTER", true);
        buy.mainScreen = main;
        buy.cost = 10;

        // Collected only after every entry exists. Passing true includes inactive objects, and
        // every subclass counts, in hierarchy order, which here is creation order.
        main.alternatives = grid.GetComponentsInChildren<Menu_MainScreen_Alternative>(true);
    }

    static T Alternative<T>(Transform grid, string id, bool interactable, params string[] fallbacks) where T : Menu_MainScreen_Alternative
    {
        GameObject entry = Placeholders.Child(grid, id, typeof(LayoutElement));
        // Each entry has a minimum height of 120 in the vertical layout.
        entry.GetComponent<LayoutElement>().minHeight = 120f;
        Placeholders.Animator(entry, "In", "Out");
        // The Out clip ends by turning the entry off.
        AnimatorTransitions transitions = entry.AddComponent<AnimatorTransitions>();
        transitions.eventState = "Out";
        transitions.eventFunction = "DeactivateAlternative";
        T alternative = entry.AddComponent<T>();
        // The id is also the entry's object name.
        alternative.id = id;
        alternative.interactable = interactable;
        // The params array is copied into a new list; it is empty when no fallbacks are given.
        alternative.fallbackList = new List<string>(fallbacks);
        // Underscores are removed from the id, so "FREE_GIFT" gives the key
        // "ALTERNATIVES_FREEGIFT_TITLE".
        Title(entry.transform, "ALTERNATIVES_" + id.Replace("_", "") + "_TITLE");
        return alternative;
    }

    static void BuildCharacters(Menu_Characters characters)
    {
        // This is the animator that Menu added to the same object.
        characters.menuAnimator = characters.GetComponent<Animator>();
        GameObject scroll = Placeholders.Child(characters.transform, "Scroll", typeof(RectTransform), typeof(ScrollRect));
        characters.scrollRect = scroll.GetComponent<ScrollRect>();
        GameObject grid = Placeholders.Child(scroll.transform, "Characters", typeof(RectTransform), typeof(GridLayoutGroup));
        characters.characterGrid = grid.GetComponent<GridLayoutGroup>();
        characters.charactersRoot = grid.GetComponent<RectTransform>();

        GameObject indicators = Placeholders.Child(characters.transform, "Indicators");
        Menu_Character_Indicator indicator = Placeholders.Add<Menu_Character_Indicator>(indicators.transform, "Indicator");
        // One blank sprite per CharacterState value, so the array length tracks the enum.
        indicator.stateSprites = new Sprite[Enum.GetValues(typeof(Menu_Character_Indicator.CharacterState)).Length];
        for (int i = 0; i < indicator.stateSprites.Length; i++)
        {
            indicator.stateSprites[i] = new Sprite();
        }
        characters.indicatorTemplate = indicator;

        characters.lockedRoot = Placeholders.Child(characters.transform, "lockedRoot");
        // The prize label hangs under lockedRoot and so shows and hides with it.
        characters.prizeLabel = Placeholders.Add<TextMeshProUGUI>(characters.lockedRoot.transform, "prizeLabel");
    }

    static void BuildPopups(Transform canvas)
    {
        Popup_Achievements achievements = Popup<Popup_Achievements>(canvas, "POPUP_ACHIEVEMENTS");
        // The entry template sits under an Entries child of the popup.
        achievements.entryTemplate = Placeholders.Add<Popup_Achievement_Entry>(Placeholders.Child(achievements.transform, "Entries").transform, "Entry");

        Popup<Popup_AskForPublish>(canvas, "POPUP_ASKFORPUBLISH");
        Popup<Popup_AskForPush>(canvas, "POPUP_ASKFORPUSH");

        // Two ids share the Popup_BeatFriend type, each with its own Friend entry.
        Popup_BeatFriend beatFriend = Popup<Popup_BeatFriend>(canvas, "POPUP_FRIENDBEATEN");
        beatFriend.entry = Placeholders.Add<Popup_BeatFriends_Entry>(beatFriend.transform, "Friend");
        Popup_BeatFriend beatFriends = Popup<Popup_BeatFriend>(canvas, "POPUP_FRIENDSBEATEN");
        beatFriends.entry = Placeholders.Add<Popup_BeatFriends_Entry>(beatFriends.transform, "Friend");

        Popup_BuyDiamonds diamonds = Popup<Popup_BuyDiamonds>(canvas, "POPUP_BUYDIAMONDS");
        diamonds.entries = ProductEntries(diamonds.transform);
        // The same Popup_BuyDiamonds type serves coins once sellsCoins is set. Both popups get
        // four product entries of their own.
        Popup_BuyDiamonds coins = Popup<Popup_BuyDiamonds>(canvas, "POPUP_BUYCOINS");
        coins.sellsCoins = true;
        coins.entries = ProductEntries(coins.transform);

        Popup<Popup_BuyEgg>(canvas, "POPUP_BUYEGG");
        // Both egg ids share the Popup_BuyEgg type.
        Popup<Popup_BuyEgg>(canvas, "POPUP_BUYEGGREMINDER");
        Popup<Popup_CoinDoubler>(canvas, "POPUP_COINDOUBLER");
        Popup<Popup_DailyGift>(canvas, "POPUP_DAILYGIFT");
        Popup<Popup_FollowUs>(canvas, "POPUP_FOLLOWUS").followUrl = SceneValues.followUrl;

        Popup_InviteFriends invite = Popup<Popup_InviteFriends>(canvas, "POPUP_INVITEFRIENDS");
        invite.shareButtons = new List<Popup_InviteFriends.ShareButton>();
        // One share button per ShareType value, named after the value plus "Button".
        foreach (Popup_InviteFriends.ShareType type in Enum.GetValues(typeof(Popup_InviteFriends.ShareType)))
        {
            Popup_InviteFriends.ShareButton button = new Popup_InviteFriends.ShareButton();
            button.type = type;
            button.button = Placeholders.Child(invite.transform, type + "Button");
            invite.shareButtons.Add(button);
        }

        Popup_Language language = Popup<Popup_Language>(canvas, "POPUP_LANGUAGE");
        // The language button template is Buttons/Language, with Image and Button components and
        // Label and Flag children; the popup keeps its Button.
        GameObject languageButton = Placeholders.Child(Placeholders.Child(language.transform, "Buttons").transform, "Language", typeof(Image), typeof(Button));
        Placeholders.Add<TextMeshProUGUI>(languageButton.transform, "Label");
        Placeholders.Add<Image>(languageButton.transform, "Flag");
        language.buttonTemplate = languageButton.GetComponent<Button>();

        Popup_Leaderboard leaderboard = Popup<Popup_Leaderboard>(canvas, "POPUP_LEADERBOARD");
        Transform entries = Placeholders.Child(leaderboard.transform, "Entries").transform;
        leaderboard.entryTemplate = Placeholders.Add<Popup_Leaderboard_Entry>(entries, "Entry");
        // The entry and invite templates are siblings under the same Entries object.
        leaderboard.inviteTemplate = Placeholders.Add<Popup_Leaderboard_Entry>(entries, "Invite");
        leaderboard.scroller = Placeholders.Add<ScrollRect>(leaderboard.transform, "Scroller");

        // The credits popup uses the generic Popup_MessagePopup type.
        Popup<Popup_MessagePopup>(canvas, "POPUP_CREDITS");

        Popup_MissionComplete missionComplete = Popup<Popup_MissionComplete>(canvas, "POPUP_MISSIONCOMPLETE");
        // Mission complete has two frames, CaptureFrame and Frame; the new highscore popup has
        // only Frame.
        missionComplete.captureFrame = Frame(missionComplete.transform, "CaptureFrame");
        missionComplete.frame = Frame(missionComplete.transform, "Frame");

        Popup_NewHighscore highscore = Popup<Popup_NewHighscore>(canvas, "POPUP_NEWHIGHSCORE");
        highscore.frame = Frame(highscore.transform, "Frame");

        Popup<Popup_Options>(canvas, "POPUP_OPTIONS");
        Popup<Popup_ShareCharacter>(canvas, "POPUP_SHARECHARACTER");

        Popup_ShareGif shareGif = Popup<Popup_ShareGif>(canvas, "POPUP_SHAREGIF");
        shareGif.dotTemplate = DotTemplate(shareGif.transform);
        shareGif.playback = Placeholders.Child(shareGif.transform, "Playback", typeof(RawImage), typeof(ShareGifPlayback)).GetComponent<ShareGifPlayback>();

        Popup<Popup_SpecialCharacterHelp>(canvas, "POPUP_SPECIALCHARACTERHELP");
        Popup<Popup_SpecialCharacterUnlocked>(canvas, "POPUP_SPECIALCHARACTERUNLOCKED");

        Popup_SpecialOffer offer = Popup<Popup_SpecialOffer>(canvas, "POPUP_SPECIALOFFER");
        offer.characters = new List<Popup_SpecialOffer.OfferedCharacter>();
        // Three OfferedCharacter entries with default fields and no scene objects.
        for (int i = 0; i < 3; i++)
        {
            offer.characters.Add(new Popup_SpecialOffer.OfferedCharacter());
        }

        Popup_StarterPack starterPack = Popup<Popup_StarterPack>(canvas, "POPUP_STARTERPACK");
        starterPack.characterRoots = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            // Three character roots, Character0 to Character2, directly under the popup.
            starterPack.characterRoots.Add(Placeholders.Child(starterPack.transform, "Character" + i).transform);
        }

        Popup_UseCannon cannon = Popup<Popup_UseCannon>(canvas, "POPUP_USECANNON");
        cannon.coinRoot = Placeholders.Child(cannon.transform, "coinRoot");
        // The cost label hangs under coinRoot.
        cannon.costLabel = Placeholders.Add<TextMeshProUGUI>(cannon.coinRoot.transform, "costLabel");
    }

    static List<Popup_BuyDiamonds.ProductEntry> ProductEntries(Transform popup)
    {
        List<Popup_BuyDiamonds.ProductEntry> entries = new List<Popup_BuyDiamonds.ProductEntry>();
        // Four entries, Product0 to Product3, each holding only its root object.
        for (int i = 0; i < 4; i++)
        {
            Popup_BuyDiamonds.ProductEntry entry = new Popup_BuyDiamonds.ProductEntry();
            entry.root = Placeholders.Child(popup, "Product" + i);
            entries.Add(entry);
        }
        return entries;
    }

    static GrabFrame Frame(Transform parent, string name)
    {
        // A child with a RawImage and a GrabFrame; the GrabFrame is returned.
        return Placeholders.Child(parent, name, typeof(RawImage), typeof(GrabFrame)).GetComponent<GrabFrame>();
    }

    /// <summary>
    /// What the layout system would do for the grids: cells side by side, cellSize apart.
    /// </summary>
    static void LayOutGrids(Transform canvas)
    {
        // Passing true includes grids on inactive objects. Each child's y and z are set to 0, so a
        // cellSize.x of 100 puts the children at x = 0, 100, 200.
        foreach (GridLayoutGroup grid in canvas.GetComponentsInChildren<GridLayoutGroup>(true))
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                grid.transform.GetChild(i).localPosition = new Vector3(i * grid.cellSize.x, 0f, 0f);
            }
        }
    }
}
