// The scenes' smaller scripts one at a time: the water and the backgrounds, the button and popup
// effects, the notices, the animations, the score, the carousel, the chaser, the GDPR links and
// the shop UI, each built as a scene holds it or found in the start's scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from GameWorld's fresh world. Tests that call Launch use the start's scenes,
/// and the rest build only the objects they check.
/// </summary>
public class EffectsTests : GameWorld
{
    // An object as a scene holds it: its fields are wired before its scripts get Awake and OnEnable.
    private static GameObject Build(string name, Transform parent, Action<GameObject> wire, params Type[] components)
    {
        EngineHost.BeginScene();
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        wire?.Invoke(go);
        EngineHost.EndScene();
        return go;
    }

    /// <summary>
    /// Opens no scene bracket of its own, so when called from a Build callback the child exists
    /// before the parent's scripts get Awake. x and y are local to the parent.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, float x, float y, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Sums the absolute differences of all four channels, so a blink slightly off its peak still
    /// passes a loose bound. For example, (1, 0.05, 0.05, 1) against red gives 0 + 0.05 + 0.05 + 0
    /// = 0.1, which is under 0.15.
    /// </summary>
    private static void Near(Color expected, Color actual, float within = 0.01f)
    {
        Assert.True(Math.Abs(expected.r - actual.r) + Math.Abs(expected.g - actual.g) + Math.Abs(expected.b - actual.b)
            + Math.Abs(expected.a - actual.a) < within, "expected " + expected + ", got " + actual);
    }

    /// <summary>
    /// Passes when the two points lie less than 0.01 units apart.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void WaterCoversTheViewAndTakesPaletteAndHiddenColours()
    {
        // Seeds the engine's random numbers before launch, so the run repeats the same way each
        // time.
        UnityEngine.Random.InitState(4);
        Launch();
        GameObject water = Scenes.Find("Water");
        BGController bg = water.GetComponent<BGController>();
        Material material = water.GetComponent<SpriteRenderer>().material;
        // The water is scaled to cover the view, at 9.9 by 17.6 units.
        Near(new Vector3(9.9f, 17.6f, 1), water.transform.localScale);

        // Hiding fades the water to its hidden colour within 32 frames, about half a second at 60
        // frames a second.
        bg.ChangeColorToHideed();
        Frames(32);
        Near((Color)Scenes.GetField(bg, "_hidedBackColor"), material.GetColor("_WhiteColor"));

        // ChangeColor returns the palette index it picked, and both the water and the wave colours
        // reach that palette within 62 frames.
        int palette = bg.ChangeColor();
        Frames(62);
        Near(Scenes.WaterColors[palette], material.GetColor("_WhiteColor"));
        Near(Scenes.WaveColors[palette], material.GetColor("_BlackColor"));

        // Hiding and then unhiding brings back the picked palette's water colour rather than a
        // fixed one.
        bg.ChangeColorToHideed();
        Frames(32);
        bg.ChangeColorToUnHideed();
        Frames(32);
        Near(Scenes.WaterColors[palette], material.GetColor("_WhiteColor"));
    }

    [Fact]
    public void PlayButtonShrinksWhilePressedUnlessDisabled()
    {
        Launch();
        GameObject play = Scenes.Find("PlayButton");

        // A press shrinks the button to 0.9 within 10 frames, and a release brings it back to 1
        // within 30.
        EngineHost.PointerDown(play);
        Frames(10);
        Assert.Equal(0.9f, play.transform.localScale.x, 3);
        EngineHost.PointerUp(play);
        Frames(30);
        Assert.Equal(1f, play.transform.localScale.x, 3);

        // With the button no longer interactable, a press leaves the scale at 1.
        play.GetComponent<Button>().interactable = false;
        EngineHost.PointerDown(play);
        Frames(10);
        Assert.Equal(1f, play.transform.localScale.x, 3);
    }

    [Fact]
    public void SkinsShopPopsOpenAndItsUnitsShrinkWhilePressed()
    {
        Launch();
        Transform shop = Scenes.Find("SkinsShop").transform;
        GameObject unit = Scenes.Find("Unit1");

        // Opening sets the shop to 0.9 at once, and within 15 frames it pops up to full size.
        Ui.OpenSkins();
        Assert.Equal(0.9f, shop.localScale.x, 3);
        Frames(15);
        Assert.Equal(1f, shop.localScale.x, 3);

        // The shop's units shrink and return on press and release with the same timings as the
        // play button.
        EngineHost.PointerDown(unit);
        Frames(10);
        Assert.Equal(0.9f, unit.transform.localScale.x, 3);
        EngineHost.PointerUp(unit);
        Frames(30);
        Assert.Equal(1f, unit.transform.localScale.x, 3);
    }

    [Fact]
    public void FlasherAndAutoCloserFadeThenCloseThemselves()
    {
        Launch();
        GameObject flasher = Scenes.Find("Flasher");
        Image flash = flasher.GetComponent<Image>();
        // The flash is set to clear first, so seeing white on activation shows that enabling
        // resets the colour.
        flash.color = Color.clear;
        // The node is built here rather than found, with its closer image wired before Awake.
        GameObject node = Build("AutoClosedNode", null, go => Scenes.Set(go.GetComponent<NodeAutoCloser>(), "closer",
            go.GetComponent<Image>()), typeof(RectTransform), typeof(Image), typeof(NodeAutoCloser));
        Image closer = node.GetComponent<Image>();

        flasher.SetActive(true);
        Near(Color.white, flash.color);
        Frames(30);
        // Half a second in, the flash is only partly faded, and by 50 frames it has turned itself
        // off.
        Assert.InRange(flash.color.a, 0.01f, 0.99f);
        Frames(20);
        Assert.False(flasher.activeSelf);

        Frames(100);
        // The node has now run 150 frames (30 + 20 + 100) and its fill is near half. By 310 frames
        // it has closed itself.
        Assert.InRange(closer.fillAmount, 0.4f, 0.6f);
        Frames(160);
        Assert.False(node.activeSelf);
        // Turning the node on again refills it to 1 at once.
        node.SetActive(true);
        Assert.Equal(1f, closer.fillAmount);
    }

    [Fact]
    public void SkinNoticeShowsWhenACharacterIsAffordableAndBlinksRed()
    {
        Launch();
        GameObject notice = Scenes.Find("SkinNotifNode");
        Image image = notice.GetComponent<Image>();
        Assert.False(notice.activeInHierarchy);

        // Coins equal to the lowest price tier are enough to make a character affordable, which
        // brings up the notice.
        Sp.TotalCoins = Sp.LowPriceTier;
        Ui.UpdateSkinsNotif();
        Assert.True(notice.activeInHierarchy);
        Near(Color.white, image.color);
        // The checks expect red at 60 and 180 frames and white at 120, so one blink from white to
        // red and back lasts 120 frames.
        Frames(60);
        Near(Color.red, image.color, 0.15f);
        Frames(60);
        Near(Color.white, image.color, 0.15f);
        Frames(60);
        Near(Color.red, image.color, 0.15f);
    }

    /// <summary>
    /// Builds a four-sprite animation at 0.1 s a frame with a 0.5 s rest. It then records, frame by
    /// frame, the index of the sprite shown, or -1 when the sprite is none of the four.
    /// </summary>
    private static List<int> Animate(float seconds)
    {
        Sprite[] frames = Enumerable.Range(1, 4).Select(i => new Sprite(i, 1)).ToArray();
        GameObject go = Build("Anim", null, o =>
        {
            ImageAnimScript anim = o.GetComponent<ImageAnimScript>();
            Scenes.Set(anim, "animSprites", frames);
            Scenes.Set(anim, "randomSpr", false);
            Scenes.Set(anim, "animSpeed", 0.1f);
            Scenes.Set(anim, "animDelay", 0.5f);
        }, typeof(SpriteRenderer), typeof(ImageAnimScript));
        var shown = new List<int>();
        // Runs seconds * 60 frames, so 2 s gives 120 samples.
        for (int i = 0; i < seconds * 60; i++)
        {
            Frames(1);
            shown.Add(Array.IndexOf(frames, go.GetComponent<SpriteRenderer>().sprite));
        }
        return shown;
    }

    [Fact]
    public void ImageAnimationShowsEachFrameForItsSpeedAndRestsOnTheFirst()
    {
        List<int> shown = Animate(2);

        // The first rest on sprite 0 lasts the 0.5 s delay, 30 frames give or take one. Sprite 1
        // then holds for 0.1 s, which is 6 frames.
        int firstRest = shown.IndexOf(0);
        int restLength = shown.Skip(firstRest).TakeWhile(i => i == 0).Count();
        Assert.InRange(restLength, 29, 31);
        Assert.Equal(Enumerable.Repeat(1, 6), shown.Skip(firstRest + restLength).Take(6));
    }

    [Fact]
    public void SpinnerTurnsAndTheBombOnItStaysUpright()
    {
        GameObject bomb = null;
        // As a child one unit out, the bomb inherits the spinner's turn. The test expects its
        // holder script to cancel that, leaving the bomb's world rotation z at 0.
        GameObject spinner = Build("Spinner", null, go => bomb = Child(go, "Bomb", 1, 0, typeof(BombRotationHolder)),
            typeof(RotateInfinit));
        GameObject back = Build("SpinnerBack", null, go => go.GetComponent<RotateInfinit>().rotateConterClockwize = true,
            typeof(RotateInfinit));

        // 15 frames are a quarter of a second.
        Frames(15);

        // Clockwise, the spinner reaches 270 degrees (that is, -90). Counter-clockwise, the back
        // reaches 90. Both therefore turn 360 degrees a second.
        Assert.Equal(270f, spinner.transform.eulerAngles.z, 1);
        Assert.Equal(90f, back.transform.eulerAngles.z, 1);
        Assert.Equal(0f, bomb.transform.rotation.z, 3);
    }

    [Fact]
    public void SonarDrainsItsFillAndPingsEachPeriod()
    {
        int pings = 0;
        GameObject sonar = Build("Sonar", null, go =>
        {
            SonarController s = go.GetComponent<SonarController>();
            s.sonarImage = go.GetComponent<Image>();
            s.sonarPeriodTime = 1f;
            s.OnNeedToSonar = new UnityEvent();
            s.OnNeedToSonar.AddListener(() => pings++);
        }, typeof(RectTransform), typeof(Image), typeof(SonarController));

        // With a 1 s period, 30 frames leave half the fill and no ping yet. The first ping comes
        // by frame 62, and the second by frame 122, one period later.
        Frames(30);
        Assert.Equal(0.5f, sonar.GetComponent<Image>().fillAmount, 2);
        Assert.Equal(0, pings);
        Frames(32);
        Assert.Equal(1, pings);
        Frames(60);
        Assert.Equal(2, pings);
    }

    [Fact]
    public void ProgressBarShowsLevelsAndFillsBetweenItsPoints()
    {
        var parts = new Dictionary<string, GameObject>();
        ProgressBarController bar = Build("ProgressBar", null, go =>
        {
            parts["circle"] = Child(go, "CenterCircle", 0, 0);
            parts["fill"] = Child(go, "Front", 0, 0, typeof(RectTransform), typeof(Image));
            parts["prev"] = Child(go, "Prev", 0, 0, typeof(RectTransform), typeof(TextMeshProUGUI));
            parts["next"] = Child(go, "Next", 0, 0, typeof(RectTransform), typeof(TextMeshProUGUI));
            ProgressBarController p = go.GetComponent<ProgressBarController>();
            Scenes.Set(p, "_centerCircle", parts["circle"].transform);
            Scenes.Set(p, "_startPoint", Child(go, "Start", -2, 0).transform);
            Scenes.Set(p, "_endPoint", Child(go, "End", 2, 0).transform);
            Scenes.Set(p, "_frontProgressBar", parts["fill"].GetComponent<Image>());
            Scenes.Set(p, "_prevLevelNumber", parts["prev"].GetComponent<TextMeshProUGUI>());
            Scenes.Set(p, "_nextLevelNumber", parts["next"].GetComponent<TextMeshProUGUI>());
        }, typeof(ProgressBarController)).GetComponent<ProgressBarController>();

        // Level index 0 shows as levels 1 and 2, so the shown numbers are one-based.
        bar.InitWithLevelNumber(0);
        Assert.Equal(("1", "2"), (TextOf("Prev"), TextOf("Next")));
        // A progress of 0.25 sets the fill and moves the circle a quarter of the way from Start to
        // End: -2 + 0.25 * 4 = -1.
        bar.SetProgress(0.25f);
        Assert.Equal(0.25f, parts["fill"].GetComponent<Image>().fillAmount, 3);
        Near(new Vector3(-1, 0, 0), parts["circle"].transform.position);
        // Progress above 1 stops the circle at End (x = 2), not at -2 + 3 * 4 = 10.
        bar.SetProgress(3f);
        Near(new Vector3(2, 0, 0), parts["circle"].transform.position);
    }

    /// <summary>
    /// Launches, then builds a score parked at y -20 with its OneTimeScaler off. ObjectAppear lists
    /// that scaler among the scripts it turns on. With innerBounce set, an inner child bounces in
    /// as well.
    /// </summary>
    private GameObject BuildScore(bool innerBounce = false)
    {
        Launch();
        return Build("Score", null, go =>
        {
            go.transform.position = new Vector3(0, -20, 0);
            ObjectAppear appear = go.GetComponent<ObjectAppear>();
            if (innerBounce)
            {
                appear.innerSprite = Child(go, "Inner", 0, 0);
                appear.easeBackOutInnerSpr = true;
            }
            // A normalised y of 0.9 maps to 2 * 0.9 - 1 = 0.8 of the camera size above the centre,
            // which is where the appear test expects the score.
            appear.normPosInPortrait = new Vector2(0.5f, 0.9f);
            appear.whatToEnable = new MonoBehaviour[] { go.GetComponent<OneTimeScaler>() };
            go.GetComponent<OneTimeScaler>().enabled = false;
        }, typeof(RectTransform), typeof(BitmapText), typeof(ObjectAppear), typeof(OneTimeScaler), typeof(ScoreController));
    }

    [Fact]
    public void ScoreAppearsShowsItsValueWithAPulseAndGoesBack()
    {
        GameObject go = BuildScore();
        ScoreController score = go.GetComponent<ScoreController>();
        OneTimeScaler scaler = go.GetComponent<OneTimeScaler>();
        // Lets the new scripts run through their first frame before Appear is called.
        Frames(1);

        score.Appear();
        // Within 32 frames the score slides to its place and has turned the scaler on.
        Frames(32);
        Near(new Vector3(0, 0.8f * Scenes.CameraSize, 0), go.transform.position);
        Assert.True(scaler.enabled);

        // Setting Score writes the text at once and pulses the scale: 1.1 at 4 frames, then back
        // to 1 by frame 14.
        score.Score = 5;
        Assert.Equal("5", go.GetComponent<BitmapText>().Text);
        Frames(4);
        Assert.Equal(1.1f, go.transform.localScale.x, 3);
        Frames(10);
        Assert.Equal(1f, go.transform.localScale.x, 3);

        // A pulse asked for directly is slower: 1.1 near frame 9, and 1 again by frame 21.
        scaler.ScaleUpNow();
        Frames(9);
        Assert.Equal(1.1f, go.transform.localScale.x, 2);
        Frames(12);
        Assert.Equal(1f, go.transform.localScale.x, 3);

        // Disappear sends the score back to where it started, at y -20.
        score.Disappear();
        Frames(32);
        Near(new Vector3(0, -20, 0), go.transform.position);
    }

    [Fact]
    public void ScoreWithAnInnerBounceTurnsItsScriptsOnOnceTheBounceEnds()
    {
        GameObject go = BuildScore(innerBounce: true);
        Frames(1);

        // With the inner bounce, the scripts are checked after 45 frames rather than 32.
        go.GetComponent<ScoreController>().Appear();
        Frames(45);

        Assert.True(go.GetComponent<OneTimeScaler>().enabled);
    }

    [Fact]
    public void ScoreResetShowsZero()
    {
        GameObject go = BuildScore();
        ScoreController score = go.GetComponent<ScoreController>();
        Frames(1);
        score.Score = 5;

        // Resetting writes 0 at once, with no frames run in between.
        score.ResetScore();

        Assert.Equal("0", go.GetComponent<BitmapText>().Text);
    }

    [Fact]
    public void CarouselLoopsAndSnapsTheDraggedCharacterToTheCentre()
    {
        Launch();
        // Eight items, each 200 wide, are laid 216 apart under the launched Canvas.
        var items = new RectTransform[8];
        GameObject carousel = Build("Carousel", Scenes.Find("Canvas").transform, go =>
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = (RectTransform)Child(go, "Char" + i, i * 216, 0, typeof(RectTransform)).transform;
                items[i].sizeDelta = new Vector2(200, 200);
            }
            ScrollControllerNew scroll = go.GetComponent<ScrollControllerNew>();
            Scenes.Set(scroll, "_objects", items);
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            // Drag events reach the scroll through the trigger's listeners, including its
            // OnEndDrug handler.
            BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.BeginDrag, scroll.OnBeginDrag);
            BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.Drag, scroll.OnDrag);
            BtnScaleScript.AddEventTriggerListener(trigger, EventTriggerType.EndDrag, scroll.OnEndDrug);
        }, typeof(RectTransform), typeof(EventTrigger), typeof(ScrollControllerNew));
        int chosen = -1;
        carousel.GetComponent<ScrollControllerNew>().onElementChangedInScroll += i => chosen = i;
        Frames(1);
        // After one frame the carousel centres item 0 at x 540 and wraps the last item round to
        // its left, at 540 - 216 = 324, so the row loops with no end.
        Assert.Equal(540f, items[0].anchoredPosition.x, 1);
        Assert.Equal(324f, items[7].anchoredPosition.x, 1);

        // A 200-unit drag left, then a release with a small leftward delta, snaps item 1 to the
        // centre. It also scales item 1 to 2, reports index 1 and plays the slider sound.
        EngineHost.SendPointerEvent(carousel, EventTriggerType.BeginDrag);
        EngineHost.SendPointerEvent(carousel, EventTriggerType.Drag, new Vector2(-200, 0));
        EngineHost.SendPointerEvent(carousel, EventTriggerType.EndDrag, new Vector2(-1, 0));

        Assert.Equal(1, chosen);
        Assert.Equal("sliderSoundNode", InAudio.Played.Last());
        Assert.Equal(540f, items[1].anchoredPosition.x, 1);
        Assert.Equal(2f, items[1].localScale.x, 3);
    }

    [Fact]
    public void TiledBackgroundFillsTheViewAndGoesWhenDisabled()
    {
        Launch();
        // The template sits under an inactive parent, so the template itself is never shown. Its
        // sprite is one unit square.
        var prefabs = new GameObject("TilePrefabs");
        GameObject tile = Child(prefabs, "Tile", 0, 0, typeof(SpriteRenderer));
        tile.GetComponent<SpriteRenderer>().sprite = new Sprite(1, 1);
        prefabs.SetActive(false);

        GameObject tiled = Build("TiledBg", null, go => go.GetComponent<TiledSprite>().tilePrefab = tile, typeof(TiledSprite));

        // The tiles form 2 * 5 columns by 2 * 8 rows, 160 in all. The first is centred half a tile
        // in from the corner: -5 + 0.5 and -8 + 0.5.
        Assert.Equal(2 * 5 * 2 * 8, tiled.transform.childCount);
        Near(new Vector3(-4.5f, -7.5f, 0), tiled.transform.GetChild(0).position);
        // The test expects the tiles gone one frame after the background is disabled.
        tiled.SetActive(false);
        Frames(1);
        Assert.Equal(0, tiled.transform.childCount);
    }

    [Fact]
    public void BigRedGuyChasesTheRunningRunnerSlowingAsItClosesIn()
    {
        Launch();
        // Vehicles are held back so that nothing ends the run while the chase is measured.
        Gm.enemyesEnabled = false;
        Transform runner = Scenes.Find("Runner").transform;
        GameObject guy = Build("BigRedGuy", null, go =>
        {
            // The guy starts 10 units below the runner's line. Before Play it is expected to stay
            // put, even with canMove set.
            go.transform.position = new Vector3(0, Scenes.RunnerY - 10, 0);
            BigRedGuyController ctl = go.GetComponent<BigRedGuyController>();
            Scenes.Set(ctl, "_anim", go.GetComponent<Animator>());
            Scenes.Set(ctl, "_char", runner);
            Scenes.Set(ctl, "_startPosition", Scenes.Find("RunnerStart").transform);
            ctl.canMove = true;
        }, typeof(Animator), typeof(BoxCollider2D), typeof(BigRedGuyController));
        Transform t = guy.transform;
        Frames(30);
        Assert.Equal(Scenes.RunnerY - 10, t.position.y, 3);

        Ui.PlayButtonPressed();
        Frames(1);
        // Each gap is set afresh and one frame is measured. At 10 units behind, the guy climbs 3
        // units a second (0.05 a frame), while at 6.1 and at 3 it holds still.
        foreach ((float gap, float step) in new[] { (10f, 3f / 60), (6.1f, 0f), (3f, 0f) })
        {
            t.position = runner.position - new Vector3(0, gap, 0);
            float y = t.position.y;
            Frames(1);
            Assert.Equal(step, t.position.y - y, 2);
        }

        // Reaching the runner fires the Touch trigger exactly once.
        t.position = runner.position;
        Frames(1);
        Assert.Equal(1, guy.GetComponent<Animator>().TriggerCount("Touch"));
    }

    [Fact]
    public void TapOnAGdprLinkOpensItsAddress()
    {
        // A first launch, so the GDPR screen is up.
        Launch(firstLaunch: true);
        // A tap in the middle, away from the links, opens no address.
        EngineHost.Touch(new Vector2(540, 400));
        Frames(1);
        Assert.Null(Application.LastOpenedURL);

        // The three links sit along y 160, and each tap opens its own address.
        foreach ((float x, string url) in new[] { (348f, Sp.TermsURL), (600f, Sp.PrivacyURL), (950f, Sp.SubscrURL) })
        {
            EngineHost.Touch(new Vector2(x, 160));
            Frames(1);
            Assert.Equal(url, Application.LastOpenedURL);
        }
    }

    [Fact]
    public void ShopUiTogglesThePanelAndSoundAndMusicWithTheirIcons()
    {
        Launch();
        // Four distinct sprites let each icon swap be told apart: 0 is sound on, 1 sound off, 2
        // music on and 3 music off.
        Sprite[] pics = Enumerable.Range(1, 4).Select(i => new Sprite(i, i)).ToArray();
        ShopUIManager shop = Build("ShopUI", null, go =>
        {
            ShopUIManager s = go.GetComponent<ShopUIManager>();
            s.settingsCanvas = Child(go, "SettingsCanvas", 0, 0);
            s.soundSettingsIcon = Child(go, "SoundIcon", 0, 0, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            s.musicSettingsIcon = Child(go, "MusicIcon", 0, 0, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            (s.soundEnabledIcon, s.soundDisabledIcon, s.musicEnabledIcon, s.musicDisabledIcon) = (pics[0], pics[1], pics[2], pics[3]);
        }, typeof(ShopUIManager)).GetComponent<ShopUIManager>();

        // The canvas starts shown, so the first press hides it and the second shows it again.
        shop.SettingsButtonPressed();
        Assert.False(shop.settingsCanvas.activeSelf);
        shop.SettingsButtonPressed();
        Assert.True(shop.settingsCanvas.activeSelf);

        // Turning sound off swaps only the sound icon. A music press followed by a sound press
        // leaves sound on and music off, with icons to match.
        shop.SoundButtonPressed();
        Assert.False(Sp.SoundEnabled);
        Assert.Equal((pics[1], pics[2]), (shop.soundSettingsIcon.sprite, shop.musicSettingsIcon.sprite));
        shop.MusicButtonPressed();
        shop.SoundButtonPressed();
        Assert.Equal((true, false), (Sp.SoundEnabled, Sp.MusicEnabled));
        Assert.Equal((pics[0], pics[3]), (shop.soundSettingsIcon.sprite, shop.musicSettingsIcon.sprite));
    }
}
