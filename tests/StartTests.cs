// The start of the game and what lies around a run: boot, the settings toggles, the return and
// chest reminders booked on pause, sharing, the sound rule and the remote settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using ELBELIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests launch the game, send engine messages with EngineHost.Broadcast, and read what
/// NotificationManager, NativeShare and InAudio recorded.
/// </summary>
public class StartTests : GameWorld
{
    /// <summary>
    /// The second launch shows every one of these except BuyAdsNodeOff, which shows only once
    /// no-ads is bought.
    /// </summary>
    private static readonly string[] _hiddenOnFirstLaunch =
        { "GiftButton", "SkinBtnTr", "BuyAdsNodeOn", "BuyAdsNodeOff", "CoinsButton", "GcButton", "SettingsButton" };

    /// <summary>
    /// The list is read again on every access, so each assert sees the reminders booked at that
    /// moment.
    /// </summary>
    private static IReadOnlyList<NotificationManager.Pending> Pending => NotificationManager.PendingNotifications;

    [Fact]
    public void BootRegistersManagersLoadsGameAndShowsStartScreen()
    {
        Launch(firstLaunch: true);

        Assert.Same(Scenes.Get<StatePersister>("Managers"), Sp);
        Assert.Same(Scenes.Get<GameCenterManager>("Managers"), Toolbox.Instance.gameCenterManager);
        Assert.Same(Scenes.Get<SoundManager>("SoundManager"), Toolbox.Instance.soundManager);
        Assert.Same(Scenes.Get<InAppManager>("InAppManager"), Toolbox.Instance.inAppManager);
        Assert.Equal(Scenes.GameScene, SceneManager.GetActiveScene().name);
        Assert.Equal(Constants.GameState.GameStartScreen, Sp.gameState);
        // The start UI's animation is triggered exactly once at boot.
        Assert.Equal(1, Scenes.Get<Animator>("Canvas").TriggerCount("ShowUI"));
        Assert.True(Shows("MainNode") && Shows("PlayButton") && Shows("GDPRText"));
        Assert.All(_hiddenOnFirstLaunch, name => Assert.False(Shows(name), name));
        Assert.Equal(1, Sp.SessionCounter);
        // Notifications are turned off here so that the later assert can show the setting lasts
        // across Restart.
        Ui.NotifPressed();

        Restart();

        Assert.Equal(2, Sp.SessionCounter);
        Assert.False(Shows("GDPRText"));
        Assert.False(Sp.NotificationsEnabledByUser);
        Assert.All(_hiddenOnFirstLaunch.Where(name => name != "BuyAdsNodeOff"), name => Assert.True(Shows(name), name));
        Assert.False(Shows("BuyAdsNodeOff"));
    }

    [Fact]
    public void EachSettingsToggleFlipsItsStoredValueAndIcon()
    {
        Launch();
        Ui.OpenSettings();
        // The icons come in pairs: OnIcon is the on sprite and OnIcon + 1 the off sprite, so sound
        // uses 0 and 1 and music uses 2 and 3.
        Sprite[] icons = (Sprite[])Scenes.GetField(Ui, "settingsIcons");
        var toggles = new (Action Press, Func<bool> Value, string Icon, int OnIcon)[]
        {
            (Ui.SoundPressed, () => Sp.SoundEnabled, "SoundIcon", 0),
            (Ui.MusicPressed, () => Sp.MusicEnabled, "MusicIcon", 2),
            (Ui.NotifPressed, () => Sp.NotificationsEnabledByUser, "NotifIcon", 4),
            (Ui.TapticPressed, () => Sp.TapticEnabled, "TapticIcon", 6),
        };

        foreach (var toggle in toggles)
        {
            bool before = toggle.Value();
            for (int press = 1; press <= 2; press++)
            {
                toggle.Press();
                // The first press flips the value and the second brings it back, so each toggle
                // ends as the test found it.
                bool now = press == 1 ? !before : before;
                Assert.Equal(now, toggle.Value());
                Assert.Same(icons[toggle.OnIcon + (now ? 0 : 1)], Scenes.Get<Image>(toggle.Icon).sprite);
                if (toggle.Icon == "MusicIcon")
                {
                    // The music toggle also starts or stops musicGroup.
                    Assert.Equal(now ? "musicGroup" : null, InAudio.Music.Playing);
                }
            }
        }
    }

    [Fact]
    public void PauseBooksReturnRemindersResumeClearsThemNoneWhenTurnedOff()
    {
        Launch();

        EngineHost.Broadcast("OnApplicationPause", true);
        // A pause books one return reminder for each default NotificationHours entry: 24, 72 and
        // 168 hours.
        Assert.Equal(new[] { 24.0, 72, 168 }, Pending.Select(n => Math.Round(n.Delay.TotalHours, 3)));
        Assert.All(Pending, n => Assert.Contains(n.Message, Constants.kReturnPhrases));

        EngineHost.Broadcast("OnApplicationPause", false);
        Assert.Empty(Pending);

        // With notifications turned off, a pause books nothing.
        Ui.NotifPressed();
        EngineHost.Broadcast("OnApplicationPause", true);
        Assert.Empty(Pending);
    }

    [Fact]
    public void PauseWithTheGiftOnItsTimerAlsoBooksTwoChestReminders()
    {
        Launch();
        Ui.GiftClaimed();
        Frames(30);

        EngineHost.Broadcast("OnApplicationPause", true);

        double[] chest = Pending.Where(n => Constants.kChestPhrases.Contains(n.Message))
            .Select(n => n.Delay.TotalSeconds).ToArray();
        // The first chest reminder falls at the gift's ready time, TimeToGift less the 30 frames
        // already run, with 2 seconds allowed; the second comes one interval later. With the three
        // return reminders that makes 5.
        Assert.Equal(2, chest.Length);
        Assert.InRange(chest[0], Sp.TimeToGift - 2, Sp.TimeToGift);
        Assert.InRange(chest[1], 2 * Sp.TimeToGift - 2, 2 * Sp.TimeToGift);
        Assert.Equal(5, Pending.Count);
    }

    [Fact]
    public void ShareWritesTheImageOnceAndSharesTheScoreMessage()
    {
        Launch();
        Gm.currentScore = 7;
        string path = Path.Combine(DataPath, "icon.jpg");

        Ui.ShareButtonPressed();

        Assert.True(File.Exists(path));
        Assert.Equal(string.Format(Sp.ShareString, 7), NativeShare.LastShare.Body);
        Assert.Equal(path, NativeShare.LastShare.FilePath);
        // Sharing hides the banner.
        Assert.False(ELBELIA.AdsManager.Instance.BannerShowing);

        // The test overwrites the image, and the second share leaves those bytes alone, so the
        // image is written only when missing; the message still takes the new score 9.
        File.WriteAllBytes(path, new byte[] { 1 });
        Gm.currentScore = 9;
        Ui.ShareButtonPressed();

        Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(path));
        Assert.Equal(string.Format(Sp.ShareString, 9), NativeShare.LastShare.Body);
    }

    [Fact]
    public void EffectsPlayOnlyWithSoundOn()
    {
        UnityEngine.Random.InitState(8);
        Launch();
        Assert.Contains("roarSoundNode", InAudio.Played);
        Ui.SoundPressed();
        int heard = InAudio.Played.Count;

        Ui.OpenSettings();
        Ui.PlayBtnSound();
        // With sound off, nothing new plays even after 16 × 60 frames.
        Frames(16 * 60);
        Assert.Equal(heard, InAudio.Played.Count);

        Ui.SoundPressed();
        Ui.PlayBtnSound();
        Assert.Equal("buttonSoundNode", InAudio.Played.Last());

        // While a fullscreen ad is open no effect plays; after it closes they play again.
        heard = InAudio.Played.Count;
        Action pressDuringAd = Ui.PlayBtnSound;
        // The handler presses the button while the ad is open and is removed right after, so later
        // fullscreen ads do not trigger it.
        AdsManager.OnFullscreenStarted += pressDuringAd;
        AdsManager.Instance.StartAdAtPlace("p_game_over");
        AdsManager.OnFullscreenStarted -= pressDuringAd;
        Assert.Equal(heard, InAudio.Played.Count);
        Ui.PlayBtnSound();
        Assert.Equal(heard + 1, InAudio.Played.Count);
    }

    [Fact]
    public void RemoteValuesComeFromTheRemoteSettingsFileElseDefaults()
    {
        Launch();
        Assert.Equal(new[] { 1000, 3000, 10000 }, Sp.ShopValues);
        Assert.Equal(new[] { -1, 50, 100, 150, 200, 300 }, Sp.GiftValues);
        Assert.Equal(new[] { 24, 72, 168 }, Sp.NotificationHours);
        Assert.Equal((50, 500, 14400), (Sp.LowPriceTier, Sp.HighPriceTier, Sp.TimeToGift));

        // After the restart, three coins shop labels, two reminder hours, a low price tier of 70
        // and a connect timeout of 2.5 are read from the file.
        RemoteSettings("{\"ShopValues\": [10, 20, 30], \"NotificationHours\": [2, 4], \"LowPriceTier\": 70,"
            + " \"ConnectTimeout\": 2.5}");
        Restart();

        Ui.OpenCoins();
        Assert.Equal(new[] { "10", "20", "30" }, Enumerable.Range(0, 3).Select(i => TextOf("ShopAmmountText" + i)));
        EngineHost.Broadcast("OnApplicationPause", true);
        Assert.Equal(new[] { 2.0, 4 }, Pending.Select(n => Math.Round(n.Delay.TotalHours, 3)));
        Assert.Equal((70, 2.5f), (Sp.LowPriceTier, Sp.ConnectTimeout));
    }
}
