// The skins shop, the free gift, the coins shop, the membership and the rewarded video through the
// start's scenes, then the rules they rest on. Button methods are called as a click on the button would.
using System;
using System.Linq;
using System.Reflection;
using ELBELIA;
using SecPlayerPrefs;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game with Launch, drives it through the controllers found in the loaded
/// scenes, and checks stored state through Sp and the screen through Shows and TextOf. Restart is
/// how a test checks what still holds on a later launch.
/// </summary>
public class ShopTests : GameWorld
{
    // Names of InAppManager's product id constants.
    private const string CoinsS = "kCoinsIAPProductID_S", CoinsM = "kCoinsIAPProductID_M",
        CoinsL = "kCoinsIAPProductID_L", RemoveAds = "kRemoveAdsProductID", Week = nameof(InAppManager.kSubscrWEEKIAPProductID);

    /// <summary>
    /// Each of these properties looks its object up again on every access, so after a Restart it
    /// reaches the newly loaded scene's object rather than one from the previous launch.
    /// </summary>
    private static SkinsShopController Shop => Scenes.Get<SkinsShopController>();
    private static ChestNodeController Chest => Scenes.Get<ChestNodeController>();
    private static DiamondMembershipController Member => Scenes.Get<DiamondMembershipController>();
    private static InAppManager Iap => Toolbox.Instance.inAppManager;

    // The store's product, as InAppManager holds it, by the name of InAppManager's id constant.
    private static Product StoreProduct(string idConstant)
    {
        // Reflection reports const fields as static, so Static with both visibility flags finds
        // the constant whether it is public or not. GetValue(null) then reads it without an
        // instance.
        FieldInfo id = typeof(InAppManager).GetField(idConstant, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        // WithID looks the product up by that id string among the products of the store
        // controller, which is read from InAppManager's non-public _controller field.
        return ((IStoreController)Scenes.GetField(Iap, "_controller")).products.WithID((string)id.GetValue(null));
    }

    // Presses the shop unit at a slot (Unit0 Random, Unit1 Diver, Unit2 Surfer, Unit3 Captain,
    // Unit4 Swimmer, Unit5 Diamond, Unit6 Pirate).
    private static void PressUnit(int slot)
    {
        // Units are found by the object name "Unit" plus the slot. Slots are not character
        // indexes: the Surfer in slot 2 is chars[1], and the Diamond in slot 5 is index 4.
        Shop.ShopUnitPressed(Scenes.Get<ShopUnit>("Unit" + slot));
    }

    private static bool Interactable(string path)
    {
        // Reads whether the button accepts clicks, which Shows does not tell.
        return Scenes.Get<Button>(path).interactable;
    }

    // The week membership bought as a player would, with the store set to pay by this test: the
    // paid product goes through the verifier, which refuses; then the trusted server's answer.
    private void BuyWeekMembership()
    {
        PayWeekMembership();
        // PayWeekMembership leaves the membership inactive, so this direct OnVerifySuccess call
        // with the paid week product is what grants it.
        Iap.OnVerifySuccess(StoreProduct(Week));
    }

    // The store paid for the week membership, and the verifier refused it.
    private void PayWeekMembership()
    {
        Ui.ShowDiamondMembershipPopup();
        // Without this flag the test store declines, as the declined coin pack test shows, and no
        // receipt appears.
        StandardPurchasingModule.TestPaysPurchases = true;
        Member.BuyWeeekPressed();
        Assert.True(Shows("ConnectingNode"));
        // The connecting overlay appears as soon as buy is pressed; its going away marks the
        // store's answer as handled.
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        Product week = StoreProduct(Week);
        // A receipt with the membership still off means the payment went through but nothing was
        // granted.
        Assert.True(week.hasReceipt);
        Assert.False(Sp.SubscriptionActive);
    }

    // ---- skins shop ----

    [Fact]
    public void SkinsShopBuysForCoinsOrOpensCoinsShopWhenShortAndSelectsOpened()
    {
        Launch();
        Ui.OpenSkins();
        PressUnit(2);
        Assert.Equal("SURFER", TextOf("SelectedCharName"));
        Assert.True(Shows("BuyButton"));
        // The player starts with 0 coins, and the Surfer is priced at 50.
        Assert.Equal("50", TextOf("BuyButtonText"));

        // With 0 coins, under the 50 price, the same button opens the coins shop instead of
        // buying, and the Surfer stays locked.
        Shop.BuyCoinsButtonPressed();
        Assert.True(Shows("CoinsShop"));
        Assert.False(Sp.IfCharOpened("Surfer"));

        Ui.CloseCoins();
        // 70 coins cover the price: 70 − 50 = 20 coins are left, the Surfer is opened and selected
        // as index 1, and the skin button takes its shop sprite.
        Sp.TotalCoins = 70;
        Shop.BuyCoinsButtonPressed();
        Assert.Equal(20, Sp.TotalCoins);
        Assert.True(Sp.IfCharOpened("Surfer"));
        Assert.Equal(1, Sp.CurrentCharIndex);
        Assert.True(Shows("SelectedButton"));
        Assert.Same(Sp.chars[1].shopSprite, Scenes.Get<Image>("SkinBtnIcon").sprite);
        // The coins counter catches up over frames rather than at once, so the test waits for it
        // to read 20.
        FramesUntil(() => TextOf("AllCoinsText") == "20", 3);

        // The Diver in slot 1 is index 0 and already opened, so it offers select rather than buy;
        // selecting it moves both the index and the icon back.
        PressUnit(1);
        Assert.True(Shows("SelectButton"));
        Shop.SelectButtonPressed();
        Assert.Equal(0, Sp.CurrentCharIndex);
        Assert.True(Shows("SelectedButton"));
        Assert.Same(Sp.chars[0].shopSprite, Scenes.Get<Image>("SkinBtnIcon").sprite);
    }

    [Fact]
    public void VideosCountTowardsTheVideoCharacterAndTheLastOpensIt()
    {
        // With two videos needed, the button counts 2, then 1, and the second view opens the
        // Swimmer.
        RemoteSettings("{\"VideosForOpenChar\": 2}");
        Launch();
        Ui.OpenSkins();
        PressUnit(4);
        Assert.Equal("SWIMMER", TextOf("SelectedCharName"));
        Assert.Equal("2", TextOf("BuyForVideoButtonText"));

        Shop.ViewVideoButtonPressed();
        Assert.Equal("1", TextOf("BuyForVideoButtonText"));
        Assert.False(Sp.IfCharOpened("Swimmer"));

        // Once the Swimmer is opened, the video button gives way to the select button.
        Shop.ViewVideoButtonPressed();
        Assert.True(Sp.IfCharOpened("Swimmer"));
        Assert.True(Shows("SelectButton"));
        Assert.False(Shows("BuyForVideosButton"));
    }

    // ---- free gift ----

    [Theory]
    [InlineData("[120]", false, 120)]
    [InlineData("[-1]", false, 0)]
    [InlineData("[0]", false, 0)]
    [InlineData("[-1, 80]", true, 80)]
    public void ReadyGiftOpensChestWhoseClaimPaysCoinsOrOpensTheChestCharacter(string giftValues, bool pirateOpenedBefore, int coins)
    {
        // Traced rows: [120] pays 120 coins; [-1] and [0] pay nothing and open the Pirate instead;
        // [-1, 80] with the Pirate already opened pays 80.
        RemoteSettings("{\"GiftValues\": " + giftValues + "}");
        Launch();
        if (pirateOpenedBefore)
        {
            Sp.OpenChar("Pirate");
        }
        // A first launch with no earlier claim has the gift ready.
        Assert.True(Shows("GiftButtonReadyNode"));

        Ui.GiftButtonPressed();
        Assert.True(Shows("Chest/ContinueButton"));
        Assert.False(Shows("VideoIcon"));
        Chest.ContinueButtonPressed();
        FramesUntil(() => Shows("ClaimButton"), 2);
        // The coins number and the character icon exclude each other: coins above 0 show the
        // number, and 0 shows the icon.
        Assert.Equal(coins > 0, Shows("CoinsNumber"));
        Assert.Equal(coins == 0, Shows("CharIconImage"));

        Chest.ClaimButtonPressed();
        Assert.Equal(coins, Sp.TotalCoins);
        // The Pirate ends up opened when the chest gave it or when it was opened before the claim.
        Assert.Equal(coins == 0 || pirateOpenedBefore, Sp.IfCharOpened("Pirate"));
        Assert.False(Shows("Chest"));
        Assert.True(Shows("GiftButtonWaitNode"));
        Frames(120);
    }

    [Fact]
    public void GiftOnItsTimerShowsTimeLeftAndIsReadyAgainOnceTheIntervalHasPassed()
    {
        Launch();
        Ui.GiftClaimed();
        // The offset counts from the claim. Against the 14400-second default interval (4 hours),
        // 2.5 hours leaves just under 1.5 hours, so the text begins 01:29:.
        TimeManager.ClockOffset = TimeSpan.FromHours(2.5);
        Restart();
        Assert.True(Shows("GiftButtonWaitNode"));
        Assert.StartsWith("01:29:", TextOf("GiftButtonTimeText"));

        Ui.GiftButtonPressed();
        Assert.True(Shows("TimerObject"));
        Assert.StartsWith("01:29:", TextOf("TimerText"));
        // While the gift waits, the chest shows the countdown and a video icon.
        Assert.True(Shows("VideoIcon"));

        // The offset replaces the earlier one: 14400 + 5 seconds is 5 seconds past the interval
        // from the claim, so the restarted game has the gift ready.
        TimeManager.ClockOffset = TimeSpan.FromSeconds(14400 + 5);
        Restart();
        Assert.True(Shows("GiftButtonReadyNode"));
        Assert.False(Shows("GiftButtonWaitNode"));
    }

    // ---- coins shop ----

    [Fact]
    public void DeclinedPurchaseUnhidesTheCoinsShopWithoutCoins()
    {
        Launch();
        Ui.OpenCoins();
        // Index 0 is the small pack. With TestPaysPurchases not set, the store declines: no
        // receipt, no coins, and the coins shop shows again.
        Ui.BuyCoins(0);
        Assert.True(Shows("ConnectingNode"));
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        Assert.False(StoreProduct(CoinsS).hasReceipt);
        Assert.Equal(0, Sp.TotalCoins);
        Assert.True(Shows("CoinsShop"));
    }

    [Theory]
    [InlineData(CoinsS, 1000)]
    [InlineData(CoinsM, 3000)]
    [InlineData(CoinsL, 10000)]
    public void VerifiedCoinPackAddsItsCoins(string productId, int coins)
    {
        // Seeding Unity's random generator makes the frames that follow run the same way on every
        // run.
        UnityEngine.Random.InitState(8);
        Launch();
        Ui.OpenCoins();
        // The store and verifier are skipped and the pack is granted directly. The amounts match
        // the default ShopValues of 1000, 3000 and 10000.
        Iap.OnVerifySuccess(StoreProduct(productId));
        Assert.Equal(coins, Sp.TotalCoins);
        // Both the main counter and its copy on the button catch up over frames.
        FramesUntil(() => TextOf("AllCoinsText") == coins.ToString() && TextOf("CoinsNumberBtnCopy") == coins.ToString(), 3);
        Frames(120);
    }

    [Fact]
    public void RemoveAdsTurnsAdsOff()
    {
        Launch();
        Assert.True(AdsManager.Instance.BannerShowing);
        Ui.OpenCoins();
        Iap.OnVerifySuccess(StoreProduct(RemoveAds));
        Assert.True(Sp.NoAdsPurchased);
        Assert.False(Shows("RemoveAdsBtn"));
        Assert.Equal("REMOVE POPUP ADS PURCHASED", TextOf("RemoveAdsText"));
        Assert.True(Shows("BuyAdsNodeOff"));
        Assert.False(Shows("BuyAdsNodeOn"));

        // The no-ads purchase lasts across a restart: the banner stays off at launch and once a
        // run starts.
        Restart();
        Assert.False(AdsManager.Instance.BannerShowing);
        Assert.True(Shows("BuyAdsNodeOff"));
        Ui.PlayButtonPressed();
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
        Assert.False(AdsManager.Instance.BannerShowing);
    }

    [Fact]
    public void LocalVerificationRefusesAPaidCoinPack()
    {
        Launch();
        Ui.OpenCoins();
        StandardPurchasingModule.TestPaysPurchases = true;
        Ui.BuyCoins(2);
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        // The large pack was paid, since it has a receipt, yet no coins arrive. The 90 extra
        // frames show that the counter does not catch up to anything later.
        Assert.True(StoreProduct(CoinsL).hasReceipt);
        Assert.Equal(0, Sp.TotalCoins);
        Frames(90);
        Assert.Equal("0", TextOf("AllCoinsText"));
    }

    // ---- membership ----

    [Fact]
    public void MembershipPopupPausesARunningGameAndResumesItOnClose()
    {
        Launch();
        Ui.PlayButtonPressed();
        Frames(10);
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);

        // Opening the popup mid-run pauses the game and hides the banner; closing it restores
        // both.
        Ui.ShowDiamondMembershipPopup();
        Assert.Equal(Constants.GameState.GamePaused, Sp.gameState);
        Assert.False(AdsManager.Instance.BannerShowing);

        Member.CloseButtonPressed();
        Assert.False(Shows("MembershipPopup"));
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
        Assert.True(AdsManager.Instance.BannerShowing);
    }

    [Fact]
    public void VerifiedMembershipGivesBonusCoinsAndOpensMembershipCharacters()
    {
        Launch();
        Ui.OpenSkins();
        PressUnit(5);
        Assert.Equal("DIAMOND", TextOf("SelectedCharName"));
        // The Diamond offers the membership button where other characters offer buy.
        Assert.True(Shows("DiamondMembershipButton"));
        Shop.DiamondMembershipButtonPressed();
        Assert.True(Shows("MembershipPopup"));

        BuyWeekMembership();
        Assert.True(Sp.SubscriptionActive);
        // A new membership pays 500 coins at once and opens the Diamond, which can then be
        // selected as index 4.
        Assert.Equal(500, Sp.TotalCoins);
        Assert.False(Shows("MembershipPopup"));
        Assert.True(Sp.IfCharOpened("Diamond"));
        Assert.True(Shows("SelectButton"));
        Shop.SelectButtonPressed();
        Assert.Equal(4, Sp.CurrentCharIndex);
        FramesUntil(() => TextOf("AllCoinsText") == "500", 3);
    }

    [Fact]
    public void MembershipThatVerificationRefusedStaysInactiveAtTheNextChecks()
    {
        Launch();
        PayWeekMembership();
        // Neither opening the coins shop nor a restart turns on a membership that was refused, and
        // neither pays coins for it.
        Ui.OpenCoins();
        Assert.False(Sp.SubscriptionActive);
        Restart();
        Assert.False(Sp.SubscriptionActive);
        Assert.Equal(0, Sp.TotalCoins);
    }

    // ---- rewarded video ----

    [Fact]
    public void RewardedVideoPaysCoins()
    {
        UnityEngine.Random.InitState(9);
        Launch();
        Ui.OpenCoins();
        Ui.WatchRewardAD();
        // One rewarded ad pays 50 coins and counts as the day's first video, and the button is
        // still clickable afterwards.
        Assert.Equal(50, Sp.TotalCoins);
        Assert.Equal(1, Sp.VideosShowedToday);
        Assert.True(Interactable("WatchVideoButton"));
        FramesUntil(() => TextOf("AllCoinsText") == "50", 3);
        Frames(120);
    }

    // ---- rules ----

    [Fact]
    public void VideosLeftAreCappedByTheRemoteCountAndTheDailyLimitHoldsThemUntilAnotherDay()
    {
        RemoteSettings("{\"VideosForOpenChar\": 5, \"MaxVideosPerDay\": 2}");
        Launch();
        // One of the Swimmer's five videos watched, then the remote count lowered to one.
        Sp.VideoViewedForChar(3);
        Ui.OpenSkins();
        PressUnit(4);
        // VideoViewedForChar(3) is the Swimmer's index, and 5 − 1 = 4 videos are left.
        Assert.Equal("4", TextOf("BuyForVideoButtonText"));
        RemoteSettings("{\"VideosForOpenChar\": 1, \"MaxVideosPerDay\": 2}");
        Restart();
        Ui.OpenSkins();
        PressUnit(4);
        // After the restart the count left is capped by the lowered remote count: min(4, 1) = 1.
        Assert.Equal("1", TextOf("BuyForVideoButtonText"));

        // The coins shop's videos count towards the day's two; the skins shop then offers none.
        Action watchCoinsShopVideo = () =>
        {
            Ui.CloseSkins();
            Ui.OpenCoins();
            Ui.WatchRewardAD();
            Ui.CloseCoins();
            Ui.OpenSkins();
            PressUnit(4);
        };
        watchCoinsShopVideo();
        // After one coins shop video the day stands at 1 of 2, so the skins shop still offers a
        // video; after the second it stands at 2 of 2 and shows NoVideosButton.
        Assert.True(Shows("BuyForVideosButton"));
        watchCoinsShopVideo();
        Assert.True(Shows("NoVideosButton"));
        Assert.False(Shows("BuyForVideosButton"));

        // Another day: the day saved with the count is then yesterday's, and the count starts
        // again from that day's first video.
        Assert.Equal(DateTime.Today.Day, SecurePlayerPrefs.GetInt("LastDayVideoShowed"));
        // Only the day of the month is stored, so setting it to yesterday's number makes the next
        // video count as a new day's first, leaving one under the limit of 2.
        SecurePlayerPrefs.SetInt("LastDayVideoShowed", DateTime.Today.AddDays(-1).Day);
        watchCoinsShopVideo();
        Assert.True(Shows("BuyForVideosButton"));
        // The "1" is still the Swimmer's one video left; coins shop videos do not change it.
        Assert.Equal("1", TextOf("BuyForVideoButtonText"));
        Frames(150);
    }

    [Fact]
    public void GiftCountdownRunningOutWhileTheChestIsOpenOffersTheGift()
    {
        // TimeToGift is in seconds, as the 14400 default shows, so the countdown after the claim
        // runs out within a few seconds.
        RemoteSettings("{\"TimeToGift\": 3}");
        Launch();
        Ui.GiftClaimed();
        Ui.GiftButtonPressed();
        Assert.True(Shows("TimerObject"));
        FramesUntil(() => TextOf("TimerText") == "00:00:02", 2);
        // When it runs out, the open chest switches to the ready gift's continue button, with no
        // timer and no video icon.
        FramesUntil(() => Shows("GiftButtonReadyNode"), 3);
        Assert.False(Shows("TimerObject"));
        Assert.False(Shows("VideoIcon"));
        Assert.True(Shows("Chest/ContinueButton"));
    }

    [Fact]
    public void MembershipPaysDailyCoinsOnceForEachWholeDay()
    {
        Launch();
        BuyWeekMembership();
        Assert.Equal(500, Sp.TotalCoins);

        // 23 hours is under a whole day, so no daily coins are paid.
        TimeManager.ClockOffset = TimeSpan.FromHours(23);
        Ui.CheckSubscription();
        Assert.Equal(500, Sp.TotalCoins);

        // A launch two whole days on keeps the membership and pays both days, once.
        TimeManager.ClockOffset = TimeSpan.FromHours(49);
        // 49 hours holds two whole days at 500 each: 500 + 2 × 500 = 1500. Checking again pays
        // nothing more for the same days.
        Restart();
        Assert.True(Sp.SubscriptionActive);
        Assert.Equal(1500, Sp.TotalCoins);
        Ui.CheckSubscription();
        Assert.Equal(1500, Sp.TotalCoins);
        Frames(150);
    }

    [Fact]
    public void SwipeInTheSkinsShopTurnsThePageWithTheSliderSound()
    {
        Launch();
        Ui.OpenSkins();
        ScrollRect scroll = Scenes.Get<ScrollRect>("Scroll");
        Func<int> slides = () => InAudio.Played.Count(sound => sound == "sliderSoundNode");

        // A drag to the right on the first page stays there.
        EngineHost.Drag(scroll.gameObject, new Vector2(300, 0), 5);
        Frames(90);
        // The page stops read 0, 0.5 and 1 for the first, second and third pages. Each page turn
        // plays the slider sound once, so the count goes to 1, then 2.
        Assert.Equal(0f, scroll.horizontalNormalizedPosition);
        Assert.Equal(0, slides());

        // A slow drag past the middle settles on the next page; a fast one turns one more.
        EngineHost.Drag(scroll.gameObject, new Vector2(-500, 0), 400);
        Frames(90);
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 3);
        Assert.Equal(1, slides());
        EngineHost.Drag(scroll.gameObject, new Vector2(-200, 0), 5);
        Frames(90);
        Assert.Equal(1f, scroll.horizontalNormalizedPosition, 3);
        Assert.Equal(2, slides());
    }
}
