// The host's part of the engine: builds the game's scene in code, the way the scene file holds it,
// every script on objects wired as its fields and calls expect, with blank placeholder art. Roots are
// built inactive, then activated in an order where each Awake finds what it reads. It also carries
// the host's commands: tap, wait, click, scroll and screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Roots holds every root this class builds, and the host commands search only these. Prefabs are
/// parented under Engine.Prefabs instead of a root.
/// </summary>
public class Scene
{
    public const string WebAddress = "https://example.com/sledging";

    /// <summary>
    /// Filled by Root in creation order, which is also the order Build activates the roots in.
    /// </summary>
    public readonly List<GameObject> Roots = new List<GameObject>();

    // Pieces that are wired across roots.
    Rigidbody mPlayerBody;
    /// <summary>
    /// These are set while one root is built and read while a later one is, so Create's build order
    /// matters. mPlayerBody and mSledge come from BuildRider, mUICam from BuildCameras,
    /// mScreenshotButton from BuildDebug, and mShop from BuildShop.
    /// </summary>
    Sledge mSledge;
    Camera mUICam;
    GameObject mWeather;
    GameObject mScreenshotButton;
    ShopManager mShop;
    PhysicMaterial mGround;
    /// <summary>
    /// This one list is given to DayNightManager as MaterialsToSwap and also supplies the materials
    /// for the parallax layers, so both use the same four Material objects.
    /// </summary>
    readonly List<Material> mSky = new List<Material>();

    /// <summary>A new world holding the game's scene, with two rivals on the game service, after its
    /// first frame. The game service keeps what it held, as a server would.</summary>
    public static Scene Build()
    {
        // The engine is reset before anything else. The two rivals are then registered under
        // PlayController.mLeaderboardHighest with scores 150 and 320, before any root is active.
        Engine.Reset();
        UM_GameServiceManager service = UM_GameServiceManager.Instance;
        service.AddPlayer(PlayController.mLeaderboardHighest, "rival_frosty", "Frosty", 150, true);
        service.AddPlayer(PlayController.mLeaderboardHighest, "rival_blizzard", "Blizzard", 320, false);

        Scene scene = new Scene();
        scene.Create();
        // Activation follows the order of the Root calls in Create: DebugUI, Managers, Cameras,
        // Rider, UI, Level, Background.
        foreach (GameObject root in scene.Roots.ToArray()) root.SetActive(true);
        Engine.Step();
        return scene;
    }

    void Create()
    {
        mGround = new PhysicMaterial { name = "Snow", bounciness = 0.5f, dynamicFriction = 0.0f };
        // Four sky materials, Sky0 to Sky3. Their count sets how many parallax layers
        // BuildBackground makes.
        for (int i = 0; i < 4; i++) mSky.Add(Mat("Sky" + i));

        GameObject debug = Root("DebugUI", true);
        GameObject managers = Root("Managers", false);
        GameObject cameras = Root("Cameras", false);
        GameObject rider = Root("Rider", false);
        GameObject ui = Root("UI", true);
        GameObject level = Root("Level", false);
        GameObject background = Root("Background", false);

        // Roots are filled in a different order from the one they were created in. The rider comes
        // first so its body and Sledge exist for the cameras and the power bar. Debug comes before
        // UI so the screenshot button exists for ScreenshotManager.
        BuildRider(rider);
        BuildCameras(cameras);
        BuildDebug(debug);
        BuildManagers(managers);
        BuildUI(ui);
        BuildLevel(level);
        BuildBackground(background);
    }

    // ---- roots ----

    void BuildDebug(GameObject debug)
    {
        // LocaliseHierarchy goes on both UI roots, this one and the one in BuildUI.
        Add<LocaliseHierarchy>(debug);
        GameObject consoleGo = UI(debug, "DebugConsole");
        DebugConsole console = Add<DebugConsole>(consoleGo);
        console.LogObject = UI(consoleGo, "Console");
        Text(console.LogObject, "LogText", string.Empty);
        // The log scrollbar starts at 1, and the host's scroll command reaches it by the name
        // LogScroll.
        Add<Scrollbar>(UI(console.LogObject, "LogScroll")).value = 1;
        // The method group binds to this DebugConsole instance, so the Log button toggles this
        // console's log.
        MakeButton(consoleGo, "Log", console.ToggleLog);

        TextMeshProUGUI fps = Text(debug, "FPS", string.Empty);
        Add<FPS>(fps.gameObject).DisplayTxt = fps;
        // The lambda reads ScreenshotManager.Instance only when clicked. This matters because
        // ScreenshotManager is added later, in BuildUI. The button object is kept so BuildUI can
        // hand it to the screenshot manager.
        mScreenshotButton = MakeButton(debug, "Screenshot", () => ScreenshotManager.Instance.SaveScreenShot()).gameObject;
        // The text starts as the key S_VERSION, and AltText is given the same key.
        Add<WebGLText>(Text(debug, "Version", "S_VERSION").gameObject).AltText = "S_VERSION";
        Add<DestroyNoWeb>(Text(debug, "WebNotice", "S_WEB_NOTICE").gameObject);
    }

    void BuildManagers(GameObject managers)
    {
        Add<DontDestroyOnLoad>(managers);
        Add<SaveLoadManager>(Child(managers, "SaveLoadManager"));
        Add<LanguageManager>(Child(managers, "LanguageManager"));
        Add<StatsManager>(Child(managers, "StatsManager"));
        GameObject social = Child(managers, "SocialManager");
        Add<SocialManager>(social).InviteIcon = Tex("InviteIcon", 64, 64);
        // PlayController and FacebookController sit on children of the SocialManager object, not
        // directly under the managers root.
        Add<PlayController>(Child(social, "PlayController"));
        Add<FacebookController>(Child(social, "FacebookController"));
        Add<UpgradeManager>(Child(managers, "UpgradeManager"));

        GameObject music = Child(managers, "Music");
        MusicManager mm = Add<MusicManager>(music);
        // One mixer owns both snapshots below, Title and InGame.
        mm.Mixer = new AudioMixer { name = "MusicMixer" };
        mm.Title = new AudioMixerSnapshot { name = "Title", audioMixer = mm.Mixer };
        mm.InGame = new AudioMixerSnapshot { name = "InGame", audioMixer = mm.Mixer };
        AudioSource track = Add<AudioSource>(music);
        // A 60-second looping clip on the music object's own AudioSource.
        track.clip = Clip("MusicLoop", 60);
        track.loop = true;

        SFXManager sfx = Add<SFXManager>(Child(managers, "SFXManager"));
        sfx.SFXBanks = new List<SFXManager.FXBank>();
        // Each FXType's integer value is used as an index here. Every value must therefore fall
        // from 0 to 8, the nine entries; a value of 7, for example, gets a 2.0-second clip.
        float[] lengths = { 0.1f, 0.5f, 0.3f, 0.8f, 0.6f, 0.3f, 0.4f, 2.0f, 0.4f };
        foreach (FXType f in Enum.GetValues(typeof(FXType)))
        {
            // One bank per enum value, in the order Enum.GetValues returns, each holding a clip
            // named after the value plus "_1".
            SFXManager.FXBank bank = new SFXManager.FXBank { Clips = new List<AudioClip> { Clip(f + "_1", lengths[(int)f]) } };
            // Impacts is the only bank with a second clip, of the same length, named with "_2".
            if (f == FXType.Impacts) bank.Clips.Add(Clip(f + "_2", lengths[(int)f]));
            sfx.SFXBanks.Add(bank);
        }

        DayNightManager dayNight = Add<DayNightManager>(Child(managers, "DayNightManager"));
        dayNight.MaterialsToSwap = mSky;
        // Night tint handed to DayNightManager.
        dayNight.DynamicNightColor = new Color(0.2f, 0.2f, 0.45f);
        Add<EveryplayController>(Child(managers, "Everyplay"));
        Add<Init>(Child(managers, "Init"));
    }

    void BuildCameras(GameObject cameras)
    {
        // The camera starts at x -15, the sledge's x, so it opens over the rider. It sits 2 up and
        // 10 back.
        GameObject camGo = Child(cameras, "Main Camera", new Vector3(-15, 2, -10));
        // The MainCamera tag is what Unity's Camera.main lookup matches.
        camGo.tag = "MainCamera";
        Add<Camera>(camGo).orthographicSize = 6;
        Add<SetAspectRatio>(camGo);
        // The weather quad sits at x -15 like the camera, and its UVs scroll at 0.05 across and
        // -0.5 down.
        mWeather = Child(cameras, "Weather", new Vector3(-15, 2, -1));
        Add<MeshRenderer>(mWeather).material = Mat("Snowfall");
        Add<ScrollingUVs>(mWeather).uvAnimationRate = new Vector2(0.05f, -0.5f);
        HorizTrack follow = Add<HorizTrack>(camGo);
        // mPlayerBody is already set only because Create runs BuildRider before BuildCameras. In
        // the other order, Target would be null.
        follow.Target = mPlayerBody;
        follow.Weather = mWeather;

        // As a child of the main camera, the UI camera moves with it. Its reference goes to
        // ScreenManager.UICam in BuildUI.
        mUICam = Add<Camera>(Child(camGo, "UI Camera"));
        mUICam.orthographicSize = 6;
        // The background camera looks at y 500. That is where the parallax layers, clouds, bird,
        // balloon and sun are all placed.
        Add<Camera>(Child(cameras, "Background Camera", new Vector3(0, 500, -10))).orthographicSize = 6;
    }

    void BuildRider(GameObject rider)
    {
        // With its box 0.3 tall centred on the sledge, the bottom sits at 0.15 - 0.15 = 0, the top
        // face of StartGround. The 90-degree turn about y leaves that height unchanged.
        GameObject sledge = Child(rider, "Sledge", new Vector3(-15, 0.15f, 0));
        sledge.transform.eulerAngles = new Vector3(0, 90, 0);
        Rigidbody sledgeBody = Add<Rigidbody>(sledge);
        // Freezing z position and all rotation keeps the sledge moving only in the x-y plane,
        // upright.
        sledgeBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        BoxCollider sledgeBox = Box(sledge, Vector3.zero, new Vector3(0.8f, 0.3f, 1.6f), false);
        sledgeBox.material = new PhysicMaterial { name = "Runners", bounciness = 0, dynamicFriction = 0 };
        AudioSource runners = Add<AudioSource>(sledge);
        runners.clip = Clip("Runners", 2);
        runners.loop = true;
        // The runner loop starts silent.
        runners.volume = 0;
        Add<MeshRenderer>(sledge);

        // The player rides 0.65 above the sledge's centre as its child.
        GameObject player = Child(sledge, "Player", new Vector3(0, 0.65f, 0));
        player.layer = 9;
        mPlayerBody = Add<Rigidbody>(player);
        // The player starts kinematic with its own collider disabled, so while it is a child of
        // the sledge it takes no part in physics. It keeps the same plane and rotation locks as
        // the sledge.
        mPlayerBody.isKinematic = true;
        mPlayerBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        Box(player, Vector3.zero, new Vector3(0.5f, 1.0f, 0.5f), false).enabled = false;
        Add<Player>(player);
        GameObject impact = Child(player, "PlayerImpact");
        // The impact trigger is a bit larger than the player's box, 0.7 by 1.2 by 0.7 against 0.5
        // by 1 by 0.5.
        Box(impact, Vector3.zero, new Vector3(0.7f, 1.2f, 0.7f), true);
        Add<PlayerImpact>(impact);
        Add<SkinnedMeshRenderer>(Child(player, "Body"));

        // The shadow hangs off the rider root rather than the sledge, at y 0.01 just above the
        // ground, and is told to track the player object.
        Add<Shadow>(Child(rider, "Shadow", new Vector3(-15, 0.01f, 0))).ToTrack = player;
        // Sledge is added last on its object, after the player child exists. It is kept in mSledge
        // for the power bar in BuildGame.
        mSledge = Add<Sledge>(sledge);
    }

    void BuildUI(GameObject ui)
    {
        Add<LocaliseHierarchy>(ui);
        Add<SwipeControl>(UI(ui, "Input"));

        GameObject ads = UI(ui, "Ads");
        // The Thanks text object is handed to the ad manager.
        Add<MarsAdManager>(ads).Thanks = Text(ads, "Thanks", "S_THANKS").gameObject;

        ScreenshotManager shots = Add<ScreenshotManager>(UI(ui, "Screenshots"));
        shots.WaterMark = Tex("Watermark", 1024, 512);
        shots.DoWatermark = true;
        shots.DebugScreenShotMode = true;
        // This needs BuildDebug to have run first; otherwise the field is still null here.
        shots.ScreenshotButton = mScreenshotButton;

        // The shop is built before the title and game panels. Their Indicator calls append to
        // mShop.ShopIndicators, and the title's Shop button needs shopUI.
        GameObject shopUI = BuildShop(ui);
        GameObject screensGo = UI(ui, "ScreenManager");
        ScreenManager screens = Add<ScreenManager>(screensGo);
        // Loading screen, mask and text, nested as Loading / LoadingMask / LoadingContent /
        // LoadingText.
        screens.LoadingScreen = UI(screensGo, "Loading");
        screens.LoadingMask = (RectTransform)UI(screens.LoadingScreen, "LoadingMask").transform;
        Text(UI(screens.LoadingMask.gameObject, "LoadingContent"), "LoadingText", "S_LOADING");
        screens.TitleScreen = BuildTitle(ui, shopUI);
        // BuildGame's out parameter writes the power bar straight into the ScreenManager field.
        screens.GameUI = BuildGame(ui, out screens.PowerBarHandler);
        screens.ShopUI = shopUI;
        screens.UICam = mUICam;
        BuildIntro(ui);

        ObjectPool pool = Add<ObjectPool>(UI(UI(ui, "Pools"), "ObjectPool"));
        // Prefabs and buffer amounts pair by index: 8 SFX emitters, 4 impact pops and 4 snow
        // bursts.
        pool.objectPrefabs = new[] { SfxEmitterPrefab(), ImpactPrefab(), SnowPrefab() };
        pool.amountToBuffer = new[] { 8, 4, 4 };
    }

    GameObject BuildShop(GameObject ui)
    {
        GameObject shopUI = UI(ui, "ShopUI");
        mShop = Add<ShopManager>(shopUI);
        // Both descriptor assets are loaded by these names from Resources.
        mShop.UpgradeDescriptions = Resources.Load<ShopItemDescriptor>("Upgrades");
        mShop.CustomiseDescriptions = Resources.Load<ShopItemDescriptor>("Customisations");
        // Upgrade items get three level lights, and hat items get none.
        mShop.UpgradeItemPrefab = ShopItemPrefab("Upgrade", 3);
        mShop.CustomiseItemPrefab = ShopItemPrefab("Hat", 0);
        // The indicator list is created here. Indicator calls in BuildTitle and BuildGame add to
        // it afterwards.
        mShop.ShopIndicators = new List<AffordableItemIndicator>();
        Text(shopUI, "ShopTitle", "S_SHOP");
        Currency(shopUI, "ShopCurrency");
        // Filter 0 shows upgrades and filter 1 shows hats.
        MakeButton(shopUI, "Upgrades", () => mShop.SetShopFilter(0));
        MakeButton(shopUI, "Hats", () => mShop.SetShopFilter(1));
        // Opening and closing the shop only toggle the ShopUI object; the title's Shop button sets
        // it active again.
        MakeButton(shopUI, "ShopClose", () => shopUI.SetActive(false));
        GameObject scroll = UI(shopUI, "Scroll");
        // The Mask is on the Scroll object, and shop items go into its Content child.
        Add<Mask>(scroll);
        mShop.ScrollContentObj = UI(scroll, "Content");
        GameObject popup = UI(shopUI, "Popup");
        mShop.Popup = popup;
        Text(popup, "PopupText", "S_NOT_ENOUGH");
        MakeButton(popup, "PopupClose", () => popup.SetActive(false));
        // WatchAd buttons are made here, on the title and on the results panel. All share the name
        // WatchAd, so the host's click index tells them apart.
        WatchAdButton(popup);
        return shopUI;
    }

    GameObject BuildTitle(GameObject ui, GameObject shopUI)
    {
        GameObject title = UI(ui, "Title");
        TitleScreen ts = Add<TitleScreen>(title);
        Text(title, "Logo", "S_GAME_TITLE");
        Add<BackgroundScroll>(UI(title, "Snowfall", new Vector2(1280, 720))).Speed = 2;
        // Play goes through TutorialCheck, and the tutorial's own button calls StartGame.
        MakeButton(title, "Play", ts.TutorialCheck);
        Button shop = MakeButton(title, "Shop", () => shopUI.SetActive(true));
        // The badge on the Shop button is one of the shop's affordability indicators.
        Indicator(shop.gameObject, "ShopBadge", "S_NEW");
        Currency(title, "TitleCurrency");
        WatchAdButton(title);
        MakeButton(title, "Rate", ts.RateGame);
        MakeButton(title, "Web", () => ts.ShowExternalURL(WebAddress));

        // The Friends button's lambda captures this board, so after toggling the social filter it
        // refreshes the same board.
        MiniScoreboard board = BuildScoreboard(title);
        // Four social buttons, in this order: Leaderboards, Achievements, Friends and Gift.
        ts.SocialButtons = new List<GameObject>
        {
            MakeButton(title, "Leaderboards", ts.ShowLeaderboards).gameObject,
            MakeButton(title, "Achievements", ts.ShowAchievements).gameObject,
            MakeButton(title, "Friends", () => { SocialManager.Instance.ToggleSocialFilter(); board.RefreshBoard(); }).gameObject,
            MakeButton(title, "Gift", () => SocialManager.Instance.FriendRequest()).gameObject,
        };

        ts.Tutorial = UI(title, "Tutorial");
        Text(ts.Tutorial, "TutorialText", "S_TUTORIAL");
        MakeButton(ts.Tutorial, "TutorialPlay", ts.StartGame);

        GameObject statsPanel = UI(title, "StatsPanel");
        StatsScreen stats = Add<StatsScreen>(statsPanel);
        stats.Items = Text(statsPanel, "StatNames", string.Empty);
        stats.Values = Text(statsPanel, "StatValues", string.Empty);
        // The stats panel starts hidden. The Stats and StatsClose buttons drive it through the
        // UIAnimator, whose ParentObj is the panel.
        statsPanel.SetActive(false);
        GameObject statsAnimGo = UI(title, "StatsAnimator");
        Add<Animator>(statsAnimGo);
        UIAnimator statsAnim = Add<UIAnimator>(statsAnimGo);
        statsAnim.ParentObj = statsPanel;
        MakeButton(title, "Stats", () => statsAnim.Animate(true));
        MakeButton(statsPanel, "StatsClose", () => statsAnim.Animate(false));
        return title;
    }

    MiniScoreboard BuildScoreboard(GameObject title)
    {
        GameObject boardGo = UI(title, "MiniScoreboard");
        MiniScoreboard board = Add<MiniScoreboard>(boardGo);
        board.Title = Text(boardGo, "BoardTitle", "S_L_LEADERBOARD");
        board.Leaderboard = new List<LeaderboardEntry>();
        for (int i = 0; i < 3; i++)
        {
            GameObject row = UI(boardGo, "Row" + (i + 1));
            // Rows step down 40 apart, at y 60, 20 and -20.
            row.transform.localPosition = new Vector3(0, 60 - i * 40, 0);
            LeaderboardEntry entry = Add<LeaderboardEntry>(row);
            entry.Rank = Text(row, "Rank", string.Empty);
            entry.Avatar = Add<Image>(UI(row, "Avatar"));
            entry.Name = Text(row, "Name", string.Empty);
            entry.Score = Text(row, "Score", string.Empty);
            board.Leaderboard.Add(entry);
        }
        board.Highlight = (RectTransform)UI(boardGo, "Highlight").transform;
        GameObject climb = UI(boardGo, "Climb");
        // The climb marker is a plain ">" text.
        Add<TextMeshProUGUI>(climb).text = ">";
        board.ClimbMarker = (RectTransform)climb.transform;
        board.NoAvatar = Sprite("NoAvatar");
        board.Loading = Text(boardGo, "BoardLoading", "S_LOADING").gameObject;
        board.Offline = Text(boardGo, "BoardOffline", "S_OFFLINE").gameObject;
        return board;
    }

    GameObject BuildGame(GameObject ui, out PowerBarHandler powerBar)
    {
        GameObject game = UI(ui, "Game");
        GameObject hud = UI(game, "HUD");
        // This canvas group is passed to the power bar as GameplayHUD.
        CanvasGroup hudGroup = Add<CanvasGroup>(hud);
        GameObject score = UI(hud, "Score");
        ScoreManager scores = Add<ScoreManager>(score);
        scores.DistanceText = Text(score, "DistanceText", "0000");
        scores.CurrencyText = Text(score, "PresentsText", "0000");

        GameObject boost = UI(hud, "Boost");
        Add<Animator>(boost);
        GameObject meter = UI(boost, "BoostMeter");
        Add<CanvasGroup>(meter);
        // The boost fill is 40 wide and 200 tall, inside the meter with its own canvas group.
        Add<BoostHandler>(boost).FillImage = (RectTransform)UI(meter, "BoostFill", new Vector2(40, 200)).transform;

        Text(hud, "TapHint", "S_TAP_TO_JUMP");

        GameObject barGo = UI(game, "PowerBar");
        Add<CanvasGroup>(barGo);
        powerBar = Add<PowerBarHandler>(barGo);
        // A 600-by-40 bar with a 10-wide pointer.
        GameObject bar = UI(barGo, "Bar", new Vector2(600, 40));
        GameObject pointer = UI(bar, "Pointer", new Vector2(10, 40));
        UI(pointer, "Blob");
        powerBar.Pointer = (RectTransform)pointer.transform;
        // mSledge comes from BuildRider, which Create runs before BuildUI.
        powerBar.Sledge = mSledge;
        powerBar.GameplayHUD = hudGroup;
        GameObject hint = Text(barGo, "PowerHint", "S_TAP_TO_GO").gameObject;
        Add<Animator>(hint);
        HideElement hide = Add<HideElement>(hint);
        hide.HideOnTouch = true;
        // The power hint hides on a touch, with HideTime set to 20.
        hide.HideTime = 20;

        GameObject messaging = UI(game, "Messaging");
        MessagingManager msg = Add<MessagingManager>(messaging);
        GameObject results = UI(messaging, "Results");
        EndGamePanel panel = Add<EndGamePanel>(results);
        // The results panel carries the input blocker, the animator and the UIAnimator used by
        // MessagingManager.
        Add<InputBlocker>(results);
        Add<Animator>(results);
        msg.UIAnim = Add<UIAnimator>(results);
        msg.EndGamePanel = panel;
        panel.Distance = Text(results, "ResultDistance", "0000m");
        panel.Presents = Text(results, "ResultPresents", "0000");
        panel.Best = Text(results, "Best", "S_NEW_BEST").gameObject;
        // The new-best label starts hidden.
        panel.Best.SetActive(false);
        panel.Challenge = Text(results, "Challenge", "S_CHALLENGE").gameObject;
        panel.Tip = Text(results, "Tip", "S_TIP").gameObject;
        GameObject shot = UI(results, "ScreenshotImage");
        Add<Image>(shot);
        Add<ScreenshotDisplay>(shot);
        // Restart, Home and Share look up their singletons only when clicked.
        MakeButton(results, "Restart", () => LevelManager.Instance.RestartLevel());
        MakeButton(results, "Home", () => LevelManager.Instance.ReturnToTitle());
        MakeButton(results, "Share", () => SocialManager.Instance.ShareFacebook());
        WatchAdButton(results);
        // This indicator also joins mShop.ShopIndicators.
        Indicator(results, "UpgradeHint", "S_UPGRADE_READY");
        return game;
    }

    void BuildIntro(GameObject ui)
    {
        GameObject introGo = UI(ui, "Intro");
        IntroHandler intro = Add<IntroHandler>(introGo);
        GameObject pages = UI(introGo, "Pages");
        for (int i = 0; i < 3; i++)
        {
            GameObject page = UI(pages, "Page" + (i + 1));
            // Pages sit 1280 apart, at x 0, 1280 and 2560, one UI root's width each.
            page.transform.localPosition = new Vector3(i * 1280, 0, 0);
            Text(page, "PageText" + (i + 1), "S_INTRO_" + (i + 1));
        }
        intro.PagesRoot = (RectTransform)pages.transform;
        intro.TotalPages = 3;
        // Two entries for three pages: 1280 and 2560 match the offsets of pages 2 and 3.
        intro.PageCentre = new List<float> { 1280, 2560 };
        intro.ProgHint = Text(introGo, "NextHint", "S_TAP_NEXT").gameObject;
        MakeButton(introGo, "Next", intro.NextPage);
    }

    void BuildLevel(GameObject level)
    {
        LevelManager lm = Add<LevelManager>(Child(level, "LevelManager"));
        GameObject start = Child(level, "StartPiece", Vector3.zero);
        lm.StartPiece = start;
        // The ground box is 10 tall, centred 5 below, so its top is at y 0. It spans x from 10 -
        // 50 = -40 to 60, covering the sledge at -15 and the goal at 40.
        Ground(Child(start, "StartGround"), new Vector3(10, -5, 0), new Vector3(100, 10, 20));
        Add<StaticBatchGeom>(start);
        Add<Swing>(Child(start, "Banner", new Vector3(-10, 4, 3))).MaxRotation = new Vector3(0, 0, 0.5f);

        GameObject goal = Child(level, "Goal", new Vector3(40, 0, 0));
        // The goal uses layer 10; the player object uses layer 9.
        goal.layer = 10;
        // The goal strip runs from y 0 to 0.04 and uses the snow physics material.
        Box(goal, new Vector3(0, 0.02f, 0), new Vector3(0.5f, 0.04f, 20), false).material = mGround;
        GameObject finish = Child(goal, "FinishLine");
        // The finish trigger spans y 0 to 20 and the full depth of 20.
        Box(finish, new Vector3(0, 10, 0), new Vector3(0.5f, 20, 20), true);

        GameObject trackGo = Child(level, "Track");
        GeometryBuilder track = Add<GeometryBuilder>(trackGo);
        // The first track section starts at x 40, where the goal sits.
        track.FirstSection = Child(level, "FirstSection", new Vector3(40, 0, 0)).transform;
        track.SectionPrefabs = new List<GeometryBuilder.SectionObject>
        {
            new GeometryBuilder.SectionObject { Geom = TilePrefab("SnowTile", PlatformTypeHandler.Type.Grass), GeomSet = new List<GameObject> { TilePrefab("RockTile", PlatformTypeHandler.Type.Rock) }, TileLength = 20 },
            new GeometryBuilder.SectionObject { Geom = TilePrefab("IceTile", PlatformTypeHandler.Type.Rock), GeomSet = new List<GameObject>(), TileLength = 20 },
        };
        lm.GeometryHandlers = new List<GeometryBuilder> { track };

        lm.DistanceMarkers = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            // Distance markers sit at z 2, each with a text 2 above it.
            GameObject marker = Child(level, "DistanceMarker" + (i + 1), new Vector3(0, 0, 2));
            Add<TextMeshPro>(Child(marker, "MarkerText", new Vector3(0, 2, 0)));
            lm.DistanceMarkers.Add(marker);
        }

        lm.SocialAvatars = new List<PlayerAvatar>();
        for (int i = 0; i < 2; i++)
        {
            GameObject av = Child(level, "Rival" + (i + 1), new Vector3(0, 0, 1));
            // Two rival avatars, matching the two rivals added in Build, each with name, distance
            // and photo stacked 2.5, 3 and 4 up.
            PlayerAvatar avatar = Add<PlayerAvatar>(av);
            GameObject root = Child(av, "RivalMarker");
            avatar.MoveRoot = root;
            avatar.Name = Add<TextMeshPro>(Child(root, "RivalName", new Vector3(0, 3, 0)));
            avatar.Dist = Add<TextMeshPro>(Child(root, "RivalDistance", new Vector3(0, 2.5f, 0)));
            avatar.Avatar = Add<MeshRenderer>(Child(root, "RivalPhoto", new Vector3(0, 4, 0)));
            avatar.NoAvatar = Tex("NoAvatar", 64, 64);
            lm.SocialAvatars.Add(avatar);
        }

        GameObject dynamics = Child(level, "Dynamics", Vector3.zero);
        DynamicsManager dm = Add<DynamicsManager>(dynamics);
        // Rarities are 0.9, 0.5 and 0.15. Only the rare one floats, at height 2.
        dm.PrefabDescriptors = new List<DynamicsManager.DynamicDescriptor>
        {
            Creature("SmallDino", 0.9f, 0),
            Creature("MedDino", 0.5f, 0),
            Creature("RareDino", 0.15f, 2),
        };

        GameObject introGo = Child(level, "IntroDinos");
        IntroDinoHandler intro = Add<IntroDinoHandler>(introGo);
        intro.DynamicHandler = dynamics;
        // The dummy sits at x -14, so its two dinos, 1.5 apart, are at -14 and -12.5, just ahead
        // of the sledge at -15.
        intro.Dummy = Child(introGo, "Dummy", new Vector3(-14, 0, 0));
        intro.Dinos = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject dino = Child(intro.Dummy, "IntroDino" + (i + 1), new Vector3(i * 1.5f, 0, 0));
            Box(dino, new Vector3(0, 0.15f, 0), new Vector3(2, 0.3f, 2), true);
            Add<IntroDino>(dino);
            Add<Animator>(Child(dino, "Mesh"));
            intro.Dinos.Add(dino);
        }

        GameObject hostilesGo = Child(level, "Hostiles");
        HostileManager hostiles = Add<HostileManager>(hostilesGo);
        hostiles.Hostiles = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject h = Child(hostilesGo, "Hostile" + (i + 1));
            // Each hostile trigger is 1.5 wide, 2 tall from the ground, and 20 deep.
            Box(h, new Vector3(0, 1, 0), new Vector3(1.5f, 2, 20), true);
            Add<Animator>(h);
            Add<Hostile>(h);
            Add<MeshRenderer>(Child(h, "Mesh"));
            hostiles.Hostiles.Add(h);
        }

        Add<AudioListenerTracker>(Child(level, "Listener"));
        GameObject snowman = Child(level, "Snowman", new Vector3(75, 0, 3));
        Add<Animator>(snowman);
        GameObject cheer = Child(level, "CheerTrigger", new Vector3(70, 0, 0));
        // The cheer trigger is at x 70, five short of the snowman at 75, and fires its "Cheer"
        // trigger on the snowman's Animator.
        Box(cheer, new Vector3(0, 10, 0), new Vector3(2, 20, 20), true);
        AnimTrigger trigger = Add<AnimTrigger>(cheer);
        trigger.AnimController = snowman;
        trigger.TriggerName = "Cheer";
    }

    void BuildBackground(GameObject background)
    {
        ParallaxController parallax = Add<ParallaxController>(Child(background, "Parallax"));
        parallax.Layers = new List<GameObject>();
        for (int i = 0; i < mSky.Count; i++)
        {
            // Layers sit at y 500 with z 50, 40, 30 and 20, one per sky material.
            GameObject layer = Child(parallax.gameObject, "Layer" + i, new Vector3(0, 500, 50 - i * 10));
            Add<MeshRenderer>(layer).material = mSky[i];
            parallax.Layers.Add(layer);
        }

        GameObject cloudsGo = Child(background, "Clouds");
        CloudController clouds = Add<CloudController>(cloudsGo);
        // Clouds start at x 30, between y 503 and 510, and end at x -30.
        clouds.Start_Min = Child(cloudsGo, "CloudStartMin", new Vector3(30, 503, 0)).transform;
        clouds.Start_Max = Child(cloudsGo, "CloudStartMax", new Vector3(30, 510, 0)).transform;
        clouds.End = Child(cloudsGo, "CloudEnd", new Vector3(-30, 500, 0)).transform;
        clouds.Plane1 = new List<GameObject>();
        clouds.Plane2 = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            // Near clouds are placed at x -20, 0 and 20 with z 5. Far clouds are at -15, 5 and 25
            // with z 15.
            clouds.Plane1.Add(Child(cloudsGo, "NearCloud" + (i + 1), new Vector3(-20 + i * 20, 506, 5)));
            clouds.Plane2.Add(Child(cloudsGo, "FarCloud" + (i + 1), new Vector3(-15 + i * 20, 508, 15)));
        }

        Mover bird = Add<Mover>(Child(background, "Bird", new Vector3(0, 507, 0)));
        // The bird ping-pongs over an offset of (4, 1, 0) at speed 0.02.
        bird.Position = new Vector3(4, 1, 0);
        bird.PingPongSpeed = 0.02f;
        ObjectMover balloon = Add<ObjectMover>(Child(background, "Balloon", new Vector3(10, 505, 0)));
        balloon.BounceAmt = new Vector3(0, 0.5f, 0);
        balloon.BounceRate = 2;
        balloon.RotationRate = new Vector3(0, 1, 0);
        GameObject sun = Child(background, "Sun", new Vector3(0, 520, 0));
        Add<Light>(sun);
        Add<LightmapLight>(sun);
    }

    // ---- prefabs ----

    static GameObject Prefab(string name, bool ui = false)
    {
        // Prefabs go under Engine.Prefabs rather than a root, so Active and ScreenLines never list
        // them.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(Engine.Prefabs.transform, false);
        return go;
    }

    GameObject ShopItemPrefab(string name, int levels)
    {
        GameObject item = Prefab(name, true);
        Add<Image>(item);
        // A shop item's button gets only the click sound here.
        Add<Button>(item).onClick.AddListener(ButtonClick);
        ShopItem shopItem = Add<ShopItem>(item);
        shopItem.Title = Text(item, "ItemTitle", string.Empty);
        shopItem.Icon = Add<Image>(UI(item, "Icon"));
        GameObject price = UI(item, "Price");
        Add<Image>(price).color = new Color(0.8f, 0.8f, 0.8f);
        shopItem.Cost = Text(price, "Cost", string.Empty);
        shopItem.UpgradeLevels = new List<GameObject>();
        for (int i = 0; i < levels; i++)
        {
            GameObject level = UI(item, "Level" + (i + 1));
            Add<Image>(UI(level, "Light"));
            shopItem.UpgradeLevels.Add(level);
        }
        shopItem.OwnedColor = Color.green;
        shopItem.EquippedColor = new Color(1, 0.8f, 0);
        return item;
    }

    static GameObject SfxEmitterPrefab()
    {
        GameObject emitter = Prefab("SFX_Emitter");
        // Emitters do not play on their own when they wake.
        Add<AudioSource>(emitter).playOnAwake = false;
        Add<SpotEffect>(emitter);
        return emitter;
    }

    static GameObject ImpactPrefab()
    {
        GameObject impact = Prefab("Impact", true);
        Add<Image>(impact);
        Add<Animator>(impact);
        Impact pop = Add<Impact>(impact);
        // Two animation controllers and two sprites for the impact pop.
        pop.Animations = new List<RuntimeAnimatorController> { new RuntimeAnimatorController { name = "PopSpin" }, new RuntimeAnimatorController { name = "PopBounce" } };
        pop.Sprites = new List<Sprite> { Sprite("Thud"), Sprite("Bump") };
        return impact;
    }

    static GameObject SnowPrefab()
    {
        GameObject snow = Prefab("Snow");
        Add<ParticleHandler>(snow);
        Add<ParticleSystem>(Child(snow, "Flakes"));
        return snow;
    }

    GameObject TilePrefab(string name, PlatformTypeHandler.Type type)
    {
        GameObject tile = Prefab(name);
        // Each tile has the same ground shape as StartGround but 20 long, with its top face at y
        // 0.
        Ground(tile, new Vector3(10, -5, 0), new Vector3(20, 10, 20));
        LevelSegmentData segment = Add<LevelSegmentData>(tile);
        segment.StaticMeshes = Child(tile, "Static");
        segment.DynamicMeshes = Child(tile, "Dynamic");
        PlatformTypeHandler platform = Add<PlatformTypeHandler>(tile);
        platform.PlatformType = type;
        platform.GrassDressing = Child(tile, "GrassDressing");
        platform.Materials = new List<Material> { Mat("Grass"), Mat("Rock") };
        return tile;
    }

    /// <summary>A creature as the scene file holds it: deserialized, so its constructor never runs.</summary>
    static DynamicsManager.DynamicDescriptor Creature(string name, float rarity, float height)
    {
        GameObject item = Prefab(name);
        Box(item, new Vector3(0, 0.75f, 0), new Vector3(1, 1.5f, 2), true);
        Add<Animator>(item);
        Add<SkinnedMeshRenderer>(Child(item, "Mesh"));
        // GetUninitializedObject runs no constructor and no field initializers. Every field
        // besides the three set below keeps its default of zero or null.
        DynamicsManager.DynamicDescriptor d = (DynamicsManager.DynamicDescriptor)RuntimeHelpers.GetUninitializedObject(typeof(DynamicsManager.DynamicDescriptor));
        d.Item = item;
        d.Rarity = rarity;
        d.HeightOffGround = height;
        return d;
    }

    // ---- building helpers ----

    GameObject Root(string name, bool ui)
    {
        GameObject root = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // A root is inactive from the start, so components added anywhere under it do not wake
        // until Build activates it.
        root.SetActive(false);
        // UI roots get a 1280-by-720 size; other roots have no RectTransform.
        if (ui) ((RectTransform)root.transform).sizeDelta = new Vector2(1280, 720);
        Roots.Add(root);
        return root;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the new local position relative to the parent, so localPos is an
        // offset from it.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPos;
        return go;
    }

    static GameObject UI(GameObject parent, string name, Vector2 size = default(Vector2))
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        ((RectTransform)go.transform).sizeDelta = size;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static TextMeshProUGUI Text(GameObject parent, string name, string text)
    {
        TextMeshProUGUI t = Add<TextMeshProUGUI>(UI(parent, name));
        t.text = text;
        return t;
    }

    static void ButtonClick() { SFXManager.Instance.ButtonClick(); }

    /// <summary>A button whose click calls what the game's button calls, then the click sound.</summary>
    static Button MakeButton(GameObject parent, string name, UnityAction action)
    {
        Button b = Add<Button>(UI(parent, name));
        // The Image gives the button a graphic.
        Add<Image>(b.gameObject);
        b.onClick.AddListener(action);
        // The game's action is added first and the click sound second.
        b.onClick.AddListener(ButtonClick);
        return b;
    }

    static void WatchAdButton(GameObject parent)
    {
        Button b = MakeButton(parent, "WatchAd", () => MarsAdManager.Instance.ShowIncentivizedAd());
        // Each WatchAd button carries an AdValue text with an AdValueSetter.
        Add<AdValueSetter>(Text(b.gameObject, "AdValue", string.Empty).gameObject);
    }

    void Indicator(GameObject parent, string name, string label)
    {
        GameObject holder = UI(parent, name);
        AffordableItemIndicator indicator = Add<AffordableItemIndicator>(holder);
        indicator.Indicator = Text(holder, name + "Text", label).gameObject;
        // mShop must already exist, so this works only after BuildShop has run.
        mShop.ShopIndicators.Add(indicator);
    }

    static void Currency(GameObject parent, string name)
    {
        GameObject holder = UI(parent, name);
        CurrencyTotalDisplay display = Add<CurrencyTotalDisplay>(holder);
        // The currency text starts as "0000".
        display.CurrencyText = Text(holder, name + "Text", "0000");
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = Add<BoxCollider>(go);
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    void Ground(GameObject go, Vector3 center, Vector3 size)
    {
        // Ground boxes share the one snow physics material and get a fresh Ground material each.
        Box(go, center, size, false).material = mGround;
        Add<MeshRenderer>(go).material = Mat("Ground");
    }

    /// <summary>
    /// Each call makes a new material on the Standard shader.
    /// </summary>
    static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }
    static Texture2D Tex(string name, int w, int h) { return new Texture2D(w, h) { name = name }; }
    static Sprite Sprite(string name) { return UnityEngine.Sprite.Create(Tex(name, 32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f)); }
    /// <summary>
    /// Mono at 44,100 samples a second, not streamed. A 60-second clip is 2,646,000 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

    // ---- the host's commands ----

    IEnumerable<T> Active<T>() where T : Component
    {
        // Only roots active in the hierarchy are searched, and within them only active objects.
        return Roots.Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<T>(false));
    }

    /// <summary>The first object of that name under the roots, active or not, else the first active one
    /// anywhere (such as the player once it has left the sledge).</summary>
    public GameObject Find(string name)
    {
        // Objects under the roots are searched in root order, inactive ones included.
        return Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).FirstOrDefault(g => g.name == name) ?? GameObject.Find(name);
    }

    /// <summary>A touch that begins on one frame and ends on the next at the same spot.</summary>
    public void Tap()
    {
        // The touch lands at the screen's centre.
        Vector2 spot = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.touches = new[] { new Touch { position = spot, phase = TouchPhase.Began } };
        Engine.Step();
        Input.touches = new[] { new Touch { position = spot, phase = TouchPhase.Ended } };
        Engine.Step();
        // The touch list is cleared after the second frame, so later frames see no touch.
        Input.touches = new Touch[0];
    }

    public void Wait(float seconds) { Engine.Run(seconds); }

    /// <summary>Presses the index-th active button of that name (a copy made from a prefab counts by
    /// its prefab's name), then runs a frame. False when there is no such button on screen.</summary>
    public bool Click(string name, int index = 0)
    {
        // Matching follows the order Active yields buttons. An instantiated copy's "(Clone)"
        // suffix is accepted.
        List<Button> buttons = Active<Button>().Where(b => b.name == name || b.name == name + "(Clone)").ToList();
        // A missing index returns false without running a frame.
        if (index >= buttons.Count) return false;
        try
        {
            buttons[index].onClick.Invoke();
        }
        catch (Exception e)
        {
            // A failing click handler is logged instead of thrown, so the host loop carries on and
            // the frame below still runs.
            Debug.LogException(e);
        }
        Engine.Step();
        return true;
    }

    /// <summary>Sets the active scrollbar of that name as a drag would, then runs a frame. False when
    /// there is no such scrollbar on screen.</summary>
    public bool Scroll(string name, float value)
    {
        // Only the first active scrollbar with that name is used; there is no index.
        Scrollbar bar = Active<Scrollbar>().FirstOrDefault(b => b.name == name);
        if (bar == null) return false;
        bar.value = value;
        Engine.Step();
        return true;
    }

    /// <summary>Each active text as "name: text" on one line, then each active button as "[name]".</summary>
    public List<string> ScreenLines()
    {
        // Trailing newlines are dropped and inner ones become " / ", so each text stays on one
        // line.
        List<string> lines = Active<TMP_Text>().Select(t => t.name + ": " + t.text.TrimEnd('\n').Replace("\n", " / ")).ToList();
        // "(Clone)" is stripped, so an instantiated button shows under the name that click
        // accepts.
        lines.AddRange(Active<Button>().Select(b => "[" + b.name.Replace("(Clone)", string.Empty) + "]"));
        return lines;
    }
}
