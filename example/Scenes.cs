// The start, playing the host's part: builds the boot and game scenes as the Unity editor would
// have them (objects, components, wired fields, placeholder art, clip events), since the engine
// stand-in has no scene files. Public, so the tests build the very same scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ability = StatePersister.CharAbility;
using HowToGet = StatePersister.HowToGet;
using Tier = StatePersister.PriceTier;

/// <summary>
/// Every reference the game reads is written into its private or public fields by name through
/// reflection. A renamed field makes Set or Fill throw MissingFieldException while the scene is
/// built, and a changed field type makes FieldInfo.SetValue throw ArgumentException. Launch is the
/// entry point: Start clears the world, installs the builder for the game scene and builds the boot
/// scene, then frames run until the game scene exists. Find, Get and Texts read
/// EngineHost.AllGameObjects, so they see whatever the current world holds.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// GameScene is the only name the SceneBuilder set in Start accepts, and BuildBoot hands the
    /// same constant to the loader, so the two always agree.
    /// </summary>
    public const string BootScene = "Boot", GameScene = "Game";

    // The field in world units: the camera shows 9 x 16 (orthographic size 8 on the 1080 x 1920
    // screen). The runner runs up and down x = 0 from RunnerY between the gates at +-GateY, a coin
    // lies before each gate at +-CoinY, vehicles cross ten lanes from y = -LaneY up to LaneY
    // between spawn points at x = +-SpawnX.
    public const float CameraSize = 8f, GateY = 5.5f, CoinY = 4.5f, LaneY = 4f, SpawnX = 5f, RunnerY = -3f;
    /// <summary>
    /// These are the times passed to AddClipEvent: FallTime for the vehicle's "Fall" clip, which
    /// calls KillAfterFall, and BoomTime for the chest's "Boom" clip, which calls SwitchToShowGift.
    /// </summary>
    public const float BoomTime = 1f, FallTime = 0.5f;

    // The characters: every way to get one, both price tiers; entry 0 is opened from the start,
    // the random pick comes last (the shop places it first).
    public static readonly (string Name, HowToGet How, Tier Tier, Ability Ability)[] Characters =
    {
        ("Diver", HowToGet.ForCoins, Tier.LowPrice, Ability.None),
        ("Surfer", HowToGet.ForCoins, Tier.LowPrice, Ability.None),
        ("Captain", HowToGet.ForCoins, Tier.HighPrice, Ability.None),
        ("Swimmer", HowToGet.ForVideo, Tier.LowPrice, Ability.None),
        ("Diamond", HowToGet.Subscription, Tier.HighPrice, Ability.DoubleCoins),
        ("Pirate", HowToGet.FromChest, Tier.LowPrice, Ability.None),
        ("Random", HowToGet.ForCoins, Tier.HighPrice, Ability.RandomChar),
    };

    // The water palettes, one wave colour for each water colour.
    public static readonly Color[] WaterColors =
        { new Color(0.1f, 0.45f, 0.75f, 1f), new Color(0.05f, 0.6f, 0.6f, 1f), new Color(0.2f, 0.3f, 0.7f, 1f) };
    /// <summary>
    /// Indexes pair with WaterColors: palette k is WaterColors[k] with WaveColors[k], so both
    /// arrays must keep the same length. BuildBoot clones both into the persister, and BuildGame
    /// gives palette 0 to BGController as its start colours.
    /// </summary>
    public static readonly Color[] WaveColors =
        { new Color(0.4f, 0.7f, 0.95f, 1f), new Color(0.35f, 0.85f, 0.8f, 1f), new Color(0.5f, 0.55f, 0.95f, 1f) };

    /// <summary>
    /// Link writes this text into both the GDPR text and the membership popup's privacy text. The
    /// quoted ids terms, policy and autosub are what a tap on each link reports to the handler.
    /// Program's show command strips the tags before printing.
    /// </summary>
    public const string LinksText = "By playing you accept the <link=\"terms\">Terms of Use</link>, the "
        + "<link=\"policy\">Privacy Policy</link> and the <link=\"autosub\">subscription terms</link>.";

    // Texts the scene gives objects (by name) that the code never writes.
    private static readonly Dictionary<string, string> _labels = new Dictionary<string, string>
    {
        ["PlayText"] = "TAP TO PLAY", ["LevelText"] = "LEVEL 1",
        ["RemoveAdsText"] = "REMOVE POPUP ADS", ["VictoryText"] = "VICTORY", ["DefeatText"] = "DEFEAT",
        ["ScoreBackBestLabel"] = "NEW BEST", ["GiftButtonReadyNode"] = "FREE GIFT", ["ClaimButton"] = "CLAIM",
        ["ConnectingNode"] = "CONNECTING...", ["BackCounter"] = "3", ["NoThanxText"] = "NO, THANKS",
        ["SelectButton"] = "SELECT", ["SelectedButton"] = "SELECTED", ["NoVideosButton"] = "NO VIDEOS",
        ["GetFromChestButton"] = "FROM THE CHEST", ["DiamondMembershipButton"] = "MEMBERSHIP",
        ["ContinueButton"] = "OPEN", ["NoVideoButton"] = "NO VIDEO", ["CloseButton"] = "CLOSE",
    };

    // How many items the code indexes in each array field.
    private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>
    {
        ["shopAmmountText"] = 3, ["shopCostText"] = 4, ["shopCoinsBtnTR"] = 3, ["settingsIcons"] = 8,
    };

    /// <summary>
    /// DeclaredOnly means each GetField call sees one class only, so Field walks the base classes
    /// itself and Fill visits each level's fields once. NonPublic reaches the private fields that
    /// SerializeField exposes.
    /// </summary>
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// This regex is matched against the name Make receives, for example "PlayButton" or
    /// "SkinBtnTr". Such an object gets an Image and a Button even when its field is a plain
    /// GameObject.
    /// </summary>
    private static readonly Regex _buttonName = new Regex("(Button|Btn)(TR|Tr)?$");

    // A fresh world with the boot scene; its loader then loads the game scene.
    public static void Start(string dataPath = null)
    {
        // Resetting first lets Start be called again, for instance by a test, on a fresh world.
        EngineHost.Reset();
        // With a null path the data folder the engine already chose stays in use.
        if (dataPath != null)
        {
            Application.SetPersistentDataPath(dataPath);
        }
        // The builder must be in place before any frame runs, because the boot scene's
        // NextSceneLoader later asks for GameScene by name. Any other name throws
        // ArgumentException.
        EngineHost.SceneBuilder = name =>
        {
            if (name != GameScene)
            {
                throw new ArgumentException("no scene " + name);
            }
            BuildGame();
        };
        // The boot objects are created between BeginScene and EndScene, while the boot scene is
        // the one being built.
        EngineHost.BeginScene(BootScene);
        BuildBoot();
        EngineHost.EndScene();
    }

    // Start, then frames of 1/60 s until the game scene is loaded and its objects have started
    // (at most maxFrames); returns the frames run.
    public static int Launch(string dataPath = null, int maxFrames = 600)
    {
        // The loop polls for a MainGameManager, which only BuildGame creates, so its appearance
        // marks the game scene as loaded.
        Start(dataPath);
        int frames = 0;
        // When maxFrames is reached without a manager, the loop gives up without an error and the
        // caller only sees maxFrames + 1.
        while (Get<MainGameManager>() == null && frames < maxFrames)
        {
            EngineHost.RunFrame(1f / 60f);
            frames++;
        }
        // This one more frame lets the new scene's objects start. If the manager appears after 3
        // frames, Launch returns 4.
        EngineHost.RunFrame(1f / 60f);
        return frames + 1;
    }

    public static void BuildBoot()
    {
        GameObject managers = new GameObject("Managers");
        StatePersister sp = managers.AddComponent<StatePersister>();
        sp.waterColors = (Color[])WaterColors.Clone();
        sp.waveColors = (Color[])WaveColors.Clone();
        // Only entry 0 (Diver) gets openedFromStart. Each character's sound node is named after
        // it, such as "DiverSound", and gets a 160 px shop sprite and a 480 px big shop sprite.
        sp.chars = Characters.Select((c, i) => new StatePersister.CharInfo
        {
            name = c.Name, howToGet = c.How, priceTier = c.Tier, ability = c.Ability, openedFromStart = i == 0,
            soundNode = new InAudioNode(c.Name + "Sound"), shopSprite = new Sprite(160, 160), bigShopSprite = new Sprite(480, 480),
        }).ToArray();
        GameCenterManager gc = managers.AddComponent<GameCenterManager>();
        // _leaderboards is private, so it goes through Set, which searches every access level.
        Set(gc, "_leaderboards", new[]
        {
            new GameCenterManager.Leaderboard { name = "SCORE_LEADERBOARD", iosID = "board.score", androidID = "CgkIboard_score" },
            new GameCenterManager.Leaderboard { name = "COINS_LEADERBOARD", iosID = "board.coins", androidID = "CgkIboard_coins" },
        });

        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        // Every public InAudioNode field gets a node named after the field, so a new sound field
        // on SoundManager is filled without changing this code.
        foreach (FieldInfo f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(InAudioNode)))
        {
            f.SetValue(sound, new InAudioNode(f.Name));
        }
        sound.musicGroup = new InMusicGroup("musicGroup");
        sound.playMusicOnStart = true;

        GameObject iap = new GameObject("InAppManager");
        // The verifier is a second component on the same InAppManager object, handed to the
        // manager's private _verifier field.
        Set(iap.AddComponent<InAppManager>(), "_verifier", iap.AddComponent<InAppVerifier>());
        new GameObject("SceneLoader").AddComponent<NextSceneLoader>().sceneToLoad = GameScene;
    }

    public static void BuildGame()
    {
        // Size 8 gives 16 units of height; the 1080 x 1920 screen keeps 1080/1920 of that as
        // width, so 16 x 0.5625 = 9 units. At z = -10 the camera sits in front of the field at z =
        // 0.
        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(Animator));
        // MainCamera is the tag Unity's Camera.main looks for.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographic = true;
        cam.GetComponent<Camera>().orthographicSize = CameraSize;

        // World adds the SpriteRenderer before the listed components, so
        // GetComponent<SpriteRenderer> below always finds it.
        GameObject water = World("Water", null, 0, 0, typeof(ResizerForCamera), typeof(BGController));
        water.GetComponent<SpriteRenderer>().material = new Material("Water");
        water.GetComponent<ResizerForCamera>().resizeType = ResizerForCamera.ResizeType.BothXY;
        BGController bg = water.GetComponent<BGController>();
        // Wire takes alternating field names and values. The background starts in palette 0, and
        // the hidden colours are darker shades for the covered state.
        Wire(bg, "_waterSprite", water.GetComponent<SpriteRenderer>(), "_startBackColor", WaterColors[0],
            "_startWaveColor", WaveColors[0], "_hidedBackColor", new Color(0.05f, 0.1f, 0.2f, 1f),
            "_hidedWaveColor", new Color(0.1f, 0.15f, 0.3f, 1f), "_yChangeFactor", 0.1f);

        GatesController[] gates = new GatesController[2];
        CoinController[] coins = new CoinController[2];
        for (int i = 0; i < 2; i++)
        {
            // i = 0 is the up side (+1: gate at y 5.5, coin at 4.5), and i = 1 is the down side
            // (-1: gate at -5.5, coin at -4.5). Index 0 of gates and coins is therefore always the
            // up one, as the wiring of mgm assumes.
            float side = i == 0 ? 1 : -1;
            GameObject gate = World(i == 0 ? "GatesUp" : "GatesDown", null, 0, side * GateY, typeof(Animator), typeof(GatesController));
            // Each gate is tagged with its own name, "GatesUp" or "GatesDown", while both coins
            // share the tag "Coin".
            gate.tag = gate.name;
            // A width of 2 x SpawnX = 10 spans x from -5 to 5, the whole stretch between the spawn
            // points.
            Box(gate, 2 * SpawnX, 0.5f);
            gates[i] = gate.GetComponent<GatesController>();
            gates[i].gatesSide = i == 0 ? GatesController.GatesSide.Up : GatesController.GatesSide.Down;
            GameObject coin = World(i == 0 ? "CoinUp" : "CoinDown", null, 0, side * CoinY, typeof(Animator), typeof(CoinController));
            coin.tag = "Coin";
            Box(coin, 0.8f, 0.8f);
            // Coins start inactive.
            coin.SetActive(false);
            coins[i] = coin.GetComponent<CoinController>();
        }

        GameObject runner = World("Runner", null, 0, RunnerY, typeof(Animator), typeof(CharController));
        runner.tag = "Player";
        Box(runner, 0.8f, 0.8f);
        CharController ch = runner.GetComponent<CharController>();
        Wire(ch, "_anim", runner.GetComponent<Animator>(), "_spr", runner.GetComponent<SpriteRenderer>());
        // Point sets the world position after the parent, so the shadow lands at world y -3.3 and
        // the bubbles at -3.4, and both move with the runner.
        ch.shadow = World("Shadow", runner.transform, 0, RunnerY - 0.3f);
        ch.bubbles = Point("Bubbles", runner.transform, 0, RunnerY - 0.4f).AddComponent<ParticleSystem>();
        // RunnerStart is a root object, not a child of the runner, so it keeps the start point
        // while the runner moves.
        ch.startPosition = Point("RunnerStart", null, 0, RunnerY).transform;

        // Prefabs sit under an inactive holder: never live themselves, their copies are.
        GameObject prefabs = new GameObject("Prefabs");
        GameObject vehicle = World("Vehicle", prefabs.transform, 0, 0, typeof(Animator), typeof(PongEnemyController));
        vehicle.tag = "Shark";
        Box(vehicle, 1.2f, 0.6f);
        // The event fires at FallTime within the vehicle's "Fall" clip and calls KillAfterFall.
        vehicle.GetComponent<Animator>().AddClipEvent("Fall", "KillAfterFall", FallTime);
        Point("BubblesPart", vehicle.transform, 0, 0).AddComponent<ParticleSystem>();
        GameObject bang = World("Bang", prefabs.transform, 0, 0, typeof(ParticleSystem));
        GameObject finger = World("TutorialFinger", prefabs.transform, 0, 0);
        // The coin icon and the flying character are UI objects with a RectTransform, unlike the
        // world prefabs above.
        GameObject coinIcon = Ui("CoinIcon", prefabs.transform, 0, 0, 60, 60, typeof(Image));
        GameObject flyingChar = Ui("FlyingChar", prefabs.transform, 0, 0, 480, 480, typeof(Image));
        // The holder is deactivated only after all children are added. The children keep their own
        // active flags.
        prefabs.SetActive(false);

        // The score sits one unit above the up gate, at y 6.5, and starts hidden.
        GameObject scoreText = Point("ScoreText", null, 0, GateY + 1);
        scoreText.AddComponent<TextMeshPro>();
        scoreText.SetActive(false);

        MainGameManager mgm = new GameObject("GameManager").AddComponent<MainGameManager>();
        mgm.coinUpController = coins[0];
        mgm.coinDownController = coins[1];
        mgm.coinUpSpriteRend = coins[0].GetComponent<SpriteRenderer>();
        mgm.coinDownSpriteRend = coins[1].GetComponent<SpriteRenderer>();
        mgm.gatesUp = gates[0];
        mgm.gatesDown = gates[1];
        mgm.cameraAnimator = cam.GetComponent<Animator>();
        // The only vehicle kind is the Vehicle prefab.
        mgm.truckPrefabs = new[] { vehicle };
        mgm.bangPrefab = bang;
        // The spawn points are the lane ends: up lanes at y 4, down lanes at y -4, each at x -5
        // and x 5.
        mgm.upLeftSpawnPoint = Point("UpLeftSpawnPoint", null, -SpawnX, LaneY).transform;
        mgm.upRightSpawnPoint = Point("UpRightSpawnPoint", null, SpawnX, LaneY).transform;
        mgm.downLeftSpawnPoint = Point("DownLeftSpawnPoint", null, -SpawnX, -LaneY).transform;
        mgm.downRightSpawnPoint = Point("DownRightSpawnPoint", null, SpawnX, -LaneY).transform;
        // BuildUi is called last because the UI controller and the manager refer to each other.
        Wire(mgm, "_charController", ch, "_scoreText", scoreText.GetComponent<TextMeshPro>(), "_bgController", bg,
            "_tutorialFingerPrefab", finger);

        BuildUi(mgm, coinIcon, flyingChar);
    }

    private static void BuildUi(MainGameManager mgm, GameObject coinIcon, GameObject flyingChar)
    {
        // The canvas is as large as the 1080 x 1920 reference screen.
        GameObject canvas = Ui("Canvas", null, 0, 0, 1080, 1920,
            typeof(Canvas), typeof(CanvasScaler), typeof(Animator), typeof(StartUIController));
        // Placing the canvas at its centre makes local (0, 0) the screen centre for every Ui
        // child. GDPRText at local y -800 therefore sits 960 - 800 = 160 px above the bottom.
        canvas.transform.position = new Vector3(540, 960, 0);
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        Transform root = canvas.transform;
        StartUIController ui = canvas.GetComponent<StartUIController>();

        GameObject main = Ui("MainNode", root, 0, 0, 1080, 1920);
        GameObject settings = Ui("SettingsPopup", root, 0, 0, 900, 1100, typeof(NodeScaleOpenScript));
        GameObject skins = Ui("SkinsShop", root, 0, 0, 1080, 1920, typeof(NodeScaleOpenScript), typeof(SkinsShopController));
        GameObject shop = Ui("CoinsShop", root, 0, 0, 1080, 1920, typeof(NodeScaleOpenScript));
        GameObject chest = Ui("Chest", root, 0, 0, 1080, 1920, typeof(Animator), typeof(ChestNodeController));
        GameObject connecting = Ui("ConnectingNode", root, 0, 0, 1080, 1920);
        GameObject membership = Ui("MembershipPopup", root, 0, 0, 1000, 1600, typeof(DiamondMembershipController));
        GameObject end = Ui("EndGameNode", root, 0, 0, 1080, 1920, typeof(Image), typeof(Animator));
        GameObject revive = Ui("RevivePopup", root, 0, 0, 900, 1100, typeof(ReviveController));
        GameObject back = Ui("BackCounter", root, 0, 0, 400, 400, typeof(NodeAutoCloser));
        // Without groups, every empty serialized reference of NodeAutoCloser becomes a child of
        // BackCounter itself. Ui already labelled this object "3".
        Fill(back.GetComponent<NodeAutoCloser>(), back.transform);
        GameObject flasher = Ui("Flasher", root, 0, 0, 1080, 1920, typeof(Image), typeof(FlasherController));
        Set(flasher.GetComponent<FlasherController>(), "_image", flasher.GetComponent<Image>());
        // These four fields take GameObjects. If a field's type differs, SetValue throws
        // ArgumentException.
        Wire(mgm, "_uiController", ui, "_revivePopup", revive, "_flasher", flasher, "_backCounter", back);
        TMP_Text gdpr = Ui("GDPRText", main.transform, 0, -800, 1000, 120, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

        // "_diamodMembershipPopup" must match the controller's field name exactly as spelled, or
        // Field throws MissingFieldException.
        Wire(ui, "_mainGameManager", mgm, "_anim", canvas.GetComponent<Animator>(), "_coinsIconPrefab", coinIcon,
            "_flyingCharPrefab", flyingChar, "_backCounter", back, "_mainNode", main, "_skinsShopNode", skins,
            "_skinsShopController", skins.GetComponent<SkinsShopController>(), "_settingsPopupNode", settings,
            "_inAppShopNode", shop, "_chestNodeController", chest.GetComponent<ChestNodeController>(),
            "_connectingNode", connecting, "_diamodMembershipPopup", membership, "_endGameNode", end,
            "_GDPRText", gdpr);
        // These fields are already wired (_endGameNode, _inAppShopNode and so on), so FillField
        // returns the existing objects and their listed children go beneath them; the children of
        // _scorePongNode end up under ScorePongNode inside EndGameNode. A parent may head several
        // strings, as _inAppShopNode does, because the map is keyed by child.
        Fill(ui, main.transform,
            "_endGameNode: _scorePongNode _vectoryStoryNode _defeatStoryNode scoreBackBestLabel",
            "_scorePongNode: scoreBestBackText scoreCurBackText", "_vectoryStoryNode: _victoryText",
            "_defeatStoryNode: _defeatText", "_giftButton: _giftButtonReadyNode _giftButtonWaitNode _giftButtonBgImage",
            "_giftButtonWaitNode: _giftButtonTimeText",
            "_coinsButton: allCoinsImg allCoinsText _coinsUiCenter", "skinBtnTr: skinBtnIcon skinNotifNode",
            "_settingsPopupNode: soundIcon musicIcon notifIcon tapticIcon _tapticButton _settingsBG _settingsButContainer",
            "_inAppShopNode: videoAmmountText shopAmmountText shopCostText shopCoinsBtnTR watchVideoBtnTR _removeAdsBtn",
            "_inAppShopNode: _removeAdsText _watchVideoButton _coinsBtnCopy",
            "_coinsBtnCopy: _coinsNumberBtnCopy", "_skinsShopNode: mainSkinImg", "_playButton: _playText");
        // This runs after the GDPR text exists. It replaces whatever text the object had with
        // LinksText.
        Link(gdpr, mgm.OnLinkSelection);

        // Fill created _playButton as a Button, so the cast holds. Ui also labelled its "PlayText"
        // child "TAP TO PLAY".
        GameObject play = ((Button)GetField(ui, "_playButton")).gameObject;
        Wire(play.AddComponent<BtnScaleScript>(), "_objectsToScale", new[] { play.transform }, "_scaleOffset", 0.9f,
            "_refBtn", play.GetComponent<Button>());
        // skinNotifNode is a GameObject made by Fill, so NotifAlert and its Image are added to it
        // afterwards.
        GameObject notif = (GameObject)GetField(ui, "skinNotifNode");
        Set(notif.AddComponent<NotifAlert>(), "img", notif.AddComponent<Image>());

        ChestNodeController chestCtl = chest.GetComponent<ChestNodeController>();
        // The event fires at BoomTime within the chest's "Boom" clip and calls SwitchToShowGift.
        chest.GetComponent<Animator>().AddClipEvent("Boom", "SwitchToShowGift", BoomTime);
        Wire(chestCtl, "_uiController", ui, "_anim", chest.GetComponent<Animator>());
        // Fill runs after Wire, so _uiController and _anim are already set and are skipped.
        Fill(chestCtl, chest.transform, "_coinsBlock: _coinsNumber", "_timerObject: _timerText", "_continueButton: _videoIcon");

        DiamondMembershipController member = membership.GetComponent<DiamondMembershipController>();
        // The popup moves the privacy text within its block (anchoredPosition 0 or 268).
        GameObject block = Ui("PrivacyBlock", membership.transform, 0, -700, 1000, 120);
        // The transform of a Ui object is a RectTransform, which is what _privacyTextRT receives.
        GameObject privacy = Ui("PrivacyText", block.transform, 0, 0, 1000, 120, typeof(TextMeshProUGUI));
        Set(member, "_privacyTextRT", privacy.transform);
        Link(privacy.GetComponent<TextMeshProUGUI>(), member.OnLinkSelection);
        // The week button also gets a sub-text. The bonus container gets the coins bonus text.
        Fill(member, membership.transform, "_buttonsContainer: _weekButton _monthButton _yearButton",
            "_weekButton: _weekButtonText _weekButtonSubText", "_monthButton: _monthButtonText",
            "_yearButton: _yearButtonText", "_bonusConatainerRT: _coinsBonusText");

        ReviveController reviveCtl = revive.GetComponent<ReviveController>();
        Set(reviveCtl, "_uiController", ui);
        Fill(reviveCtl, revive.transform, "_noThanxButton: _noThanxText");

        // The skins shop is built before the loop below, while its node is still active.
        BuildSkinsShop(skins, ui);

        // Only the canvas, MainNode and whatever Fill put directly under them remain active. The
        // GDPR text is hidden even though its parent MainNode stays shown.
        foreach (GameObject popup in new[] { settings, skins, shop, chest, connecting, membership, end, revive, back, flasher,
            gdpr.gameObject })
        {
            popup.SetActive(false);
        }
    }

    // Three pages of three units in a horizontal scroll, the buttons and the big icon.
    private static void BuildSkinsShop(GameObject skins, StartUIController ui)
    {
        SkinsShopController shop = skins.GetComponent<SkinsShopController>();
        // The scroll area is raised 200 px above the screen centre.
        GameObject scroll = Ui("Scroll", skins.transform, 0, 200, 1080, 700, typeof(ScrollRect), typeof(EventTrigger));
        GameObject content = Ui("Content", scroll.transform, 0, 0, 0, 700, typeof(HorizontalLayoutGroup));
        for (int page = 0; page < 3; page++)
        {
            // Pages sit at local x 0, 800 and 1600, each 800 px wide.
            GameObject group = Ui("Page" + page, content.transform, page * 800, 0, 800, 700, typeof(LayoutElement));
            group.GetComponent<LayoutElement>().preferredWidth = 800;
            ShopUnit[] units = new ShopUnit[3];
            for (int i = 0; i < units.Length; i++)
            {
                // Within a page, the units sit at local x -250, 0 and 250. Their names run from
                // Unit0 to Unit8 as page x 3 + i.
                GameObject unit = Ui("Unit" + (page * 3 + i), group.transform, (i - 1) * 250, 0, 220, 220,
                    typeof(Image), typeof(Button), typeof(ShopUnit), typeof(ScrollBtnScript));
                units[i] = unit.GetComponent<ShopUnit>();
                Wire(units[i], "_bgColor", new Color(0.6f, 0.6f, 0.6f, 1f), "_disabledColor", new Color(0.25f, 0.25f, 0.25f, 1f));
                // With no groups, each empty reference field of ShopUnit becomes a child of its
                // unit.
                Fill(units[i], unit.transform);
                Wire(unit.GetComponent<ScrollBtnScript>(), "objectsToScale", new[] { unit.transform }, "scaleOffset", 0.9f);
            }
            // The field name is built as "_charUnitsBlock0" to "_charUnitsBlock2". A missing one
            // throws MissingFieldException.
            Set(shop, "_charUnitsBlock" + page, units);
            if (page == 0)
            {
                // Only page 0's LayoutElement is handed over.
                Set(shop, "_groupLayoutElement", group.GetComponent<LayoutElement>());
            }
        }
        Wire(shop, "_uiController", ui, "_layoutGroup", content.GetComponent<HorizontalLayoutGroup>(),
            "_contenTransform", content.transform, "_scrollRect", scroll.GetComponent<ScrollRect>(),
            "_mainCanvasTr", ui.transform, "_canvasScaler", ui.GetComponent<CanvasScaler>());
        Fill(shop, skins.transform, "_buyButton: _buyButtonText", "_buyForVideosButton: _buyForVideoButtonText");
        ScrollRect scrollRect = scroll.GetComponent<ScrollRect>();
        // The cast holds because Ui gives every object a RectTransform.
        scrollRect.content = (RectTransform)content.transform;
        scrollRect.onValueChanged.AddListener(shop.OnValueChanged);
        EventTrigger trigger = scroll.GetComponent<EventTrigger>();
        // The three drag listeners ignore the event data and only call the shop's drag hooks.
        BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.InitializePotentialDrag, data => shop.OnDragInit());
        BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.BeginDrag, data => shop.OnDragStart());
        BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.EndDrag, data => shop.OnDragEnd());
    }

    // ---- lookups ----

    // Live objects whose name is the path's last part and whose ancestors hold its other parts
    // in order ("Chest/CloseButton"); active ones first.
    public static IEnumerable<GameObject> FindAll(string path)
    {
        // "Chest/CloseButton" splits into ["Chest", "CloseButton"]. The last part is matched
        // against the object's own name, and the rest against its ancestors starting at index
        // parts.Length - 2.
        string[] parts = path.Split('/');
        // AllGameObjects includes inactive objects. OrderBy is stable, so objects of equal rank
        // keep their enumeration order.
        return EngineHost.AllGameObjects
            .Where(go => go.name == parts[parts.Length - 1] && HasAncestors(go.transform.parent, parts, parts.Length - 2))
            .OrderBy(go => go.activeInHierarchy ? 0 : 1);
    }

    public static GameObject Find(string path)
    {
        // Returns null when nothing matches.
        return FindAll(path).FirstOrDefault();
    }

    // The scene's component of a type (on an active object if there is one), or the one on the
    // object at a path.
    public static T Get<T>(string path = null) where T : Component
    {
        // When nothing is found, casting the null result yields null.
        return (T)Get(typeof(T), path);
    }

    public static Component Get(Type type, string path = null)
    {
        // Without a path every object is searched, active ones first. With a path, only the
        // objects FindAll matches are searched.
        IEnumerable<GameObject> objects = path == null
            ? EngineHost.AllGameObjects.OrderBy(go => go.activeInHierarchy ? 0 : 1) : FindAll(path);
        // The first object carrying the type wins. Objects without it are skipped.
        return objects.Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
    }

    // Each active object that shows a text, with the text.
    public static IEnumerable<(GameObject Object, string Text)> Texts()
    {
        // activeInHierarchy excludes objects under any hidden parent, such as everything inside a
        // closed popup.
        foreach (GameObject go in EngineHost.AllGameObjects.Where(go => go.activeInHierarchy))
        {
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            BitmapText bitmap = go.GetComponent<BitmapText>();
            // A TMP text takes precedence over a BitmapText. When the TMP text is disabled, an
            // enabled BitmapText on the same object is reported instead.
            if (tmp != null && tmp.enabled)
            {
                yield return (go, tmp.text);
            }
            else if (bitmap != null && bitmap.enabled)
            {
                yield return (go, bitmap.Text);
            }
        }
    }

    // A field of any access level, searched up the base classes.
    public static void Set(object target, string field, object value)
    {
        // Field throws MissingFieldException naming the type and the field when no class in the
        // chain declares it.
        Field(target.GetType(), field).SetValue(target, value);
    }

    // Sets fields from name, value pairs.
    private static void Wire(object target, params object[] pairs)
    {
        // Pairs must come in name, value order with an even count; an odd count reads past the end
        // and throws.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Set(target, (string)pairs[i], pairs[i + 1]);
        }
    }

    public static object GetField(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    // ---- building helpers ----

    private static bool HasAncestors(Transform t, string[] parts, int i)
    {
        // Each match moves to the previous part, and unmatched ancestors in between are skipped.
        // For Canvas/Chest/Box/CloseButton with ["Chest", "CloseButton"], Box fails, Chest
        // matches, i becomes -1, and the path is accepted.
        for (; i >= 0 && t != null; t = t.parent)
        {
            if (t.name == parts[i])
            {
                i--;
            }
        }
        // A single-part path starts with i = -1 and always passes.
        return i < 0;
    }

    private static FieldInfo Field(Type type, string name)
    {
        // The walk goes up the base classes because Declared finds only the fields a class
        // declares itself, including private fields of a base.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Declared);
            if (f != null)
            {
                return f;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }

    // A world object with a blank sprite at (x, y) under parent.
    private static GameObject World(string name, Transform parent, float x, float y, params Type[] components)
    {
        GameObject go = Point(name, parent, x, y);
        // Each world object gets a 1 x 1 sprite before its other components, which
        // GetComponent<SpriteRenderer> calls on World objects rely on.
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(1, 1);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    // An empty world object at (x, y) under parent.
    private static GameObject Point(string name, Transform parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, and position is world space, so the x and y given
        // are world coordinates even under a parent.
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    // A UI object (RectTransform) at a local position, with a size.
    private static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        // RectTransform comes first in the list so the object is created as a UI object.
        GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        go.transform.parent = parent;
        // localPosition is relative to the parent, unlike Point.
        go.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        // If the listed components already include a TMP_Text, that text is reused; otherwise a
        // TextMeshProUGUI is added. "BackCounter" gets a new one showing "3".
        if (_labels.TryGetValue(name, out string label))
        {
            (go.GetComponent<TMP_Text>() ?? go.AddComponent<TextMeshProUGUI>()).text = label;
        }
        return go;
    }

    private static void Box(GameObject go, float width, float height)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // Every collider here is a trigger.
        box.isTrigger = true;
    }

    // The text holds the three links; a tap on one calls handler, as the scene's event would.
    private static void Link(TMP_Text text, UnityAction<string, string, int> handler)
    {
        text.text = LinksText;
        // The link handler component is added to the text's object and forwards a tap on a link to
        // the given handler.
        text.gameObject.AddComponent<TMP_TextLinkHandle>().onLinkClick.AddListener(handler);
    }

    // Fills each still empty serialized reference field of c with a placeholder or a new UI object
    // named after the field ("_giftButton" -> "GiftButton", arrays "ShopCostText0".."3"), put under
    // the object of the field named before ':' in a group ("parent: child child"), else under root.
    private static void Fill(Component c, Transform root, params string[] groups)
    {
        Dictionary<string, string> parentOf = new Dictionary<string, string>();
        foreach (string[] group in groups.Select(g => g.Split(':')))
        {
            // Children are split on spaces and the parent name is trimmed. A child listed twice
            // keeps the last parent given.
            foreach (string child in group[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                parentOf[child] = group[0].Trim();
            }
        }
        // The walk stops before MonoBehaviour, so only fields declared by the component's own
        // classes are filled.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Declared))
            {
                // This applies Unity's serialization rule: a public field unless it has
                // HideInInspector, and a non-public field only with SerializeField.
                bool serialized = f.IsPublic ? !f.IsDefined(typeof(HideInInspector)) : f.IsDefined(typeof(SerializeField));
                // An array is judged by its element type. Fields named "icon" are left alone.
                if (serialized && IsReference(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType) && f.Name != "icon")
                {
                    FillField(c, f, root, parentOf);
                }
            }
        }
    }

    private static bool IsReference(Type type)
    {
        return typeof(UnityEngine.Object).IsAssignableFrom(type);
    }

    private static object FillField(Component c, FieldInfo f, Transform root, Dictionary<string, string> parentOf)
    {
        object value = f.GetValue(c);
        // Values that are already set win, so wiring done before Fill is kept. An empty array
        // counts as unset.
        if (value != null && !(value is Array array && array.Length == 0))
        {
            return value;
        }
        Transform parent = root;
        // The parent field is filled first, or its existing value is returned, so the child can be
        // placed under it. The recursion reaches as far up as the groups chain.
        if (parentOf.TryGetValue(f.Name, out string parentField))
        {
            object owner = FillField(c, Field(c.GetType(), parentField), root, parentOf);
            // The owner may be a GameObject or a component, and either way its transform is used.
            parent = owner is GameObject go ? go.transform : ((Component)owner).transform;
        }
        // Leading underscores are removed and the first letter is upper-cased: "_giftButton"
        // becomes "GiftButton", and "skinBtnTr" becomes "SkinBtnTr".
        string name = char.ToUpperInvariant(f.Name.TrimStart('_')[0]) + f.Name.TrimStart('_').Substring(1);
        if (f.FieldType.IsArray)
        {
            // The item count comes from _counts. An array field that is not listed throws
            // KeyNotFoundException; shopCostText yields ShopCostText0 to ShopCostText3.
            Array items = Array.CreateInstance(f.FieldType.GetElementType(), _counts[f.Name]);
            for (int i = 0; i < items.Length; i++)
            {
                items.SetValue(Make(f.FieldType.GetElementType(), name + i, parent), i);
            }
            value = items;
        }
        else
        {
            value = Make(f.FieldType, name, parent);
        }
        // The value is both stored and returned, so a recursive caller can use it as a parent.
        f.SetValue(c, value);
        return value;
    }

    // A blank asset, or a UI object carrying the field's component (a button also an Image).
    private static object Make(Type type, string name, Transform parent)
    {
        // Assets get fixed sizes: a 100 x 100 sprite and a 64 x 64 texture. A material is named
        // after its field.
        if (type == typeof(Sprite))
        {
            return new Sprite(100, 100);
        }
        if (type == typeof(Texture2D))
        {
            return new Texture2D(64, 64);
        }
        if (type == typeof(Material))
        {
            return new Material(name);
        }
        // Any type that is neither a GameObject nor a component throws, and so does any component
        // from the game's own assembly, so those must be wired explicitly before Fill.
        if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
            || type.Assembly == typeof(MainGameManager).Assembly)
        {
            throw new InvalidOperationException("the scene does not wire " + name + " (" + type.Name + ")");
        }
        List<Type> components = new List<Type>();
        // A Button field or a button-like name gets an Image and a Button. A GameObject field
        // named "_giftButton" therefore becomes a button as well.
        if (type == typeof(Button) || _buttonName.IsMatch(name))
        {
            components.Add(typeof(Image));
            components.Add(typeof(Button));
        }
        else if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && type != typeof(RectTransform))
        {
            components.Add(type);
        }
        // Made objects are 200 x 100 and sit at their parent's local origin.
        GameObject go = Ui(name, parent, 0, 0, 200, 100, components.ToArray());
        // A GameObject field receives the object itself; any other field receives the object's
        // component of the field type.
        return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
    }
}
