// Jobs 5 to 9 (skins shop, free gift, coins shop, membership, rewarded video) through the start's
// scenes, then the rules they rest on. Button methods are called as a click on the button would.
using System;
using System.Reflection;
using ELBELIA;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameWorld
{
    // Names of InAppManager's product id constants.
    private const string CoinsS = "kCoinsIAPProductID_S", CoinsM = "kCoinsIAPProductID_M",
        CoinsL = "kCoinsIAPProductID_L", RemoveAds = "kRemoveAdsProductID", Week = nameof(InAppManager.kSubscrWEEKIAPProductID);

    private static SkinsShopController Shop => Scenes.Get<SkinsShopController>();
    private static ChestNodeController Chest => Scenes.Get<ChestNodeController>();
    private static DiamondMembershipController Member => Scenes.Get<DiamondMembershipController>();
    private static InAppManager Iap => Toolbox.Instance.inAppManager;

    // The store's product, as InAppManager holds it, by the name of InAppManager's id constant.
    private static Product StoreProduct(string idConstant)
    {
        FieldInfo id = typeof(InAppManager).GetField(idConstant, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        return ((IStoreController)Scenes.GetField(Iap, "_controller")).products.WithID((string)id.GetValue(null));
    }

    // Presses the shop unit at a slot (Unit0 Random, Unit1 Diver, Unit2 Surfer, Unit3 Captain,
    // Unit4 Swimmer, Unit5 Diamond, Unit6 Pirate).
    private static void PressUnit(int slot)
    {
        Shop.ShopUnitPressed(Scenes.Get<ShopUnit>("Unit" + slot));
    }

    private static bool Interactable(string path)
    {
        return Scenes.Get<Button>(path).interactable;
    }

    // The week membership bought as a player would, with the store set to pay by this test: the
    // paid product goes through the verifier, which refuses; then the trusted server's answer.
    private void BuyWeekMembership()
    {
        Ui.ShowDiamondMembershipPopup();
        StandardPurchasingModule.TestPaysPurchases = true;
        Member.BuyWeeekPressed();
        Assert.True(Shows("ConnectingNode"));
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        Product week = StoreProduct(Week);
        Assert.True(week.hasReceipt);
        Assert.False(Sp.SubscriptionActive);
        Iap.OnVerifySuccess(week);
    }

    // ---- job 5: skins shop ----

    [Fact]
    public void SkinsShop_SelectBuyForCoinsOrOpenCoinsShopWhenShort_SelectOpened()
    {
        Launch();
        Ui.OpenSkins();
        PressUnit(2);
        Assert.Equal("SURFER", TextOf("SelectedCharName"));
        Assert.True(Shows("BuyButton"));
        Assert.Equal("50", TextOf("BuyButtonText"));

        Shop.BuyCoinsButtonPressed();
        Assert.True(Shows("CoinsShop"));
        Assert.False(Sp.IfCharOpened("Surfer"));

        Ui.CloseCoins();
        Sp.TotalCoins = 70;
        Shop.BuyCoinsButtonPressed();
        Assert.Equal(20, Sp.TotalCoins);
        Assert.True(Sp.IfCharOpened("Surfer"));
        Assert.Equal(1, Sp.CurrentCharIndex);
        Assert.True(Shows("SelectedButton"));
        Assert.Same(Sp.chars[1].shopSprite, Scenes.Get<Image>("SkinBtnIcon").sprite);
        FramesUntil(() => TextOf("AllCoinsText") == "20", 3);

        PressUnit(1);
        Assert.True(Shows("SelectButton"));
        Shop.SelectButtonPressed();
        Assert.Equal(0, Sp.CurrentCharIndex);
        Assert.True(Shows("SelectedButton"));
        Assert.Same(Sp.chars[0].shopSprite, Scenes.Get<Image>("SkinBtnIcon").sprite);
    }

    [Fact]
    public void SkinsShop_VideosCountTowardsVideoCharacterAndTheLastOpensIt()
    {
        RemoteSettings("{\"VideosForOpenChar\": 2}");
        Launch();
        Ui.OpenSkins();
        PressUnit(4);
        Assert.Equal("SWIMMER", TextOf("SelectedCharName"));
        Assert.Equal("2", TextOf("BuyForVideoButtonText"));

        Shop.ViewVideoButtonPressed();
        Assert.Equal("1", TextOf("BuyForVideoButtonText"));
        Assert.False(Sp.IfCharOpened("Swimmer"));

        Shop.ViewVideoButtonPressed();
        Assert.True(Sp.IfCharOpened("Swimmer"));
        Assert.True(Shows("SelectButton"));
        Assert.False(Shows("BuyForVideosButton"));
    }

    // ---- job 6: free gift ----

    [Theory]
    [InlineData("[120]", false, 120)]
    [InlineData("[-1]", false, 0)]
    [InlineData("[-1, 80]", true, 80)]
    public void FreeGift_ReadyGiftOpensChest_ClaimPaysCoinsOrOpensChestCharacter(string giftValues, bool pirateOpenedBefore, int coins)
    {
        RemoteSettings("{\"GiftValues\": " + giftValues + "}");
        Launch();
        if (pirateOpenedBefore)
        {
            Sp.OpenChar("Pirate");
        }
        Assert.True(Shows("GiftButtonReadyNode"));

        Ui.GiftButtonPressed();
        Assert.True(Shows("Chest/ContinueButton"));
        Assert.False(Shows("VideoIcon"));
        Chest.ContinueButtonPressed();
        FramesUntil(() => Shows("ClaimButton"), 2);
        Assert.Equal(coins > 0, Shows("CoinsNumber"));
        Assert.Equal(coins == 0, Shows("CharIconImage"));

        Chest.ClaimButtonPressed();
        Assert.Equal(coins, Sp.TotalCoins);
        Assert.Equal(coins == 0 || pirateOpenedBefore, Sp.IfCharOpened("Pirate"));
        Assert.False(Shows("Chest"));
        Assert.True(Shows("GiftButtonWaitNode"));
        Frames(120);
    }

    [Fact]
    public void FreeGift_OnItsTimerShowsTimeLeft()
    {
        Launch();
        Ui.GiftClaimed();
        TimeManager.ClockOffset = TimeSpan.FromHours(2.5);
        Restart();
        Assert.True(Shows("GiftButtonWaitNode"));
        Assert.StartsWith("01:29:", TextOf("GiftButtonTimeText"));

        Ui.GiftButtonPressed();
        Assert.True(Shows("TimerObject"));
        Assert.StartsWith("01:29:", TextOf("TimerText"));
        Assert.True(Shows("VideoIcon"));
    }

    // ---- job 7: coins shop ----

    [Fact]
    public void CoinsShop_StoreDeclinesPurchase_ScreenUnhidesWithoutCoins()
    {
        Launch();
        Ui.OpenCoins();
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
    public void CoinsShop_VerifiedCoinPackAddsItsCoins(string productId, int coins)
    {
        UnityEngine.Random.InitState(8);
        Launch();
        Ui.OpenCoins();
        Iap.OnVerifySuccess(StoreProduct(productId));
        Assert.Equal(coins, Sp.TotalCoins);
        FramesUntil(() => TextOf("AllCoinsText") == coins.ToString() && TextOf("CoinsNumberBtnCopy") == coins.ToString(), 3);
        Frames(120);
    }

    [Fact]
    public void CoinsShop_RemoveAdsTurnsAdsOff()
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

        Restart();
        Assert.False(AdsManager.Instance.BannerShowing);
        Assert.True(Shows("BuyAdsNodeOff"));
        Ui.PlayButtonPressed();
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
        Assert.False(AdsManager.Instance.BannerShowing);
    }

    [Fact]
    public void CoinsShop_LocalVerificationRefusesPaidCoinPack()
    {
        Launch();
        Ui.OpenCoins();
        StandardPurchasingModule.TestPaysPurchases = true;
        Ui.BuyCoins(2);
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        Assert.True(StoreProduct(CoinsL).hasReceipt);
        Assert.Equal(0, Sp.TotalCoins);
        Frames(90);
        Assert.Equal("0", TextOf("AllCoinsText"));
    }

    // ---- job 8: membership ----

    [Fact]
    public void Membership_PopupPausesRunningGameAndResumesItOnClose()
    {
        Launch();
        Ui.PlayButtonPressed();
        Frames(10);
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);

        Ui.ShowDiamondMembershipPopup();
        Assert.Equal(Constants.GameState.GamePaused, Sp.gameState);
        Assert.False(AdsManager.Instance.BannerShowing);

        Member.CloseButtonPressed();
        Assert.False(Shows("MembershipPopup"));
        Assert.Equal(Constants.GameState.GameRunning, Sp.gameState);
        Assert.True(AdsManager.Instance.BannerShowing);
    }

    [Fact]
    public void Membership_VerifiedPurchaseGivesBonusCoinsAndOpensMembershipCharacters()
    {
        Launch();
        Ui.OpenSkins();
        PressUnit(5);
        Assert.Equal("DIAMOND", TextOf("SelectedCharName"));
        Assert.True(Shows("DiamondMembershipButton"));
        Shop.DiamondMembershipButtonPressed();
        Assert.True(Shows("MembershipPopup"));

        StandardPurchasingModule.TestPaysPurchases = true;
        Member.BuyWeeekPressed();
        FramesUntil(() => !Shows("ConnectingNode"), 2);
        Assert.Equal(0, Sp.TotalCoins);

        Iap.OnVerifySuccess(StoreProduct(Week));
        Assert.True(Sp.SubscriptionActive);
        Assert.Equal(500, Sp.TotalCoins);
        Assert.False(Shows("MembershipPopup"));
        Assert.True(Sp.IfCharOpened("Diamond"));
        Assert.True(Shows("SelectButton"));
        Shop.SelectButtonPressed();
        Assert.Equal(4, Sp.CurrentCharIndex);
        FramesUntil(() => TextOf("AllCoinsText") == "500", 3);
    }

    [Fact]
    public void Membership_DailyCoinsComeADayLater()
    {
        Launch();
        BuyWeekMembership();
        Assert.Equal(500, Sp.TotalCoins);

        TimeManager.ClockOffset = TimeSpan.FromHours(25);
        Restart();
        Assert.True(Sp.SubscriptionActive);
        Assert.Equal(1000, Sp.TotalCoins);
    }

    // ---- job 9: rewarded video ----

    [Fact]
    public void RewardedVideoPaysCoins()
    {
        UnityEngine.Random.InitState(9);
        Launch();
        Ui.OpenCoins();
        Ui.WatchRewardAD();
        Assert.Equal(50, Sp.TotalCoins);
        Assert.Equal(1, Sp.VideosShowedToday);
        Assert.True(Interactable("WatchVideoButton"));
        FramesUntil(() => TextOf("AllCoinsText") == "50", 3);
        Frames(120);
    }

    // ---- rules ----

    [Fact]
    public void OpenedCharacters_FromStartOrSavedFlag_ChestListHoldsClosedChestOnes()
    {
        Launch();
        Assert.True(Sp.IfCharOpened("Diver"));
        Assert.False(Sp.IfCharOpened("Surfer"));
        Assert.False(Sp.IfCharOpened("Diamond"));
        Assert.Equal(new[] { 5 }, Sp.GetChestClosedCharIndexes());

        Sp.OpenChar("Pirate");
        Sp.SaveSettings();
        Restart();
        Assert.True(Sp.IfCharOpened("Pirate"));
        Assert.Empty(Sp.GetChestClosedCharIndexes());
    }

    [Fact]
    public void VideosLeftCappedByRemoteCount_DailyLimitBlocksVideosUntilAnotherDay()
    {
        RemoteSettings("{\"VideosForOpenChar\": 5, \"MaxVideosPerDay\": 2}");
        Launch();
        Assert.False(Sp.VideoViewedForChar(3));
        Assert.Equal(4, Sp.GetVideosForCharIndex(3));
        Sp.SaveSettings();
        RemoteSettings("{\"VideosForOpenChar\": 1, \"MaxVideosPerDay\": 2}");
        Restart();
        Assert.Equal(1, Sp.GetVideosForCharIndex(3));

        Ui.OpenCoins();
        Ui.WatchRewardAD();
        Assert.True(Sp.CanShowVideoToday());
        Ui.WatchRewardAD();
        Assert.False(Sp.CanShowVideoToday());
        Ui.CloseCoins();
        Ui.OpenSkins();
        PressUnit(4);
        Assert.True(Shows("NoVideosButton"));
        Assert.False(Shows("BuyForVideosButton"));

        Sp.LastDayVideoShowed = DateTime.Today.Day % 28 + 1;
        PressUnit(4);
        Assert.True(Shows("BuyForVideosButton"));
        Sp.IncreaseTodayVideosCounter();
        Assert.Equal(1, Sp.VideosShowedToday);
        Frames(150);
    }

    [Fact]
    public void Gift_ReadyAgainOnceTheIntervalHasPassed()
    {
        Launch();
        Ui.GiftClaimed();
        Assert.True(Shows("GiftButtonWaitNode"));
        TimeManager.ClockOffset = TimeSpan.FromSeconds(14400 + 5);
        Restart();
        Assert.True(Shows("GiftButtonReadyNode"));
        Assert.False(Shows("GiftButtonWaitNode"));
    }

    [Fact]
    public void Gift_CountdownRunsOutWhileChestIsOpen_ChestOffersTheGift()
    {
        RemoteSettings("{\"TimeToGift\": 3}");
        Launch();
        Ui.GiftClaimed();
        Ui.GiftButtonPressed();
        Assert.True(Shows("TimerObject"));
        FramesUntil(() => TextOf("TimerText") == "00:00:02", 2);
        FramesUntil(() => Shows("GiftButtonReadyNode"), 3);
        Assert.False(Shows("TimerObject"));
        Assert.False(Shows("VideoIcon"));
        Assert.True(Shows("Chest/ContinueButton"));
    }

    [Fact]
    public void MembershipDailyCoins_OnceForEachWholeDay()
    {
        Launch();
        BuyWeekMembership();
        Assert.Equal(500, Sp.TotalCoins);

        TimeManager.ClockOffset = TimeSpan.FromHours(23);
        Ui.CheckSubscription();
        Assert.Equal(500, Sp.TotalCoins);

        TimeManager.ClockOffset = TimeSpan.FromHours(49);
        Ui.CheckSubscription();
        Assert.Equal(1500, Sp.TotalCoins);
        Ui.CheckSubscription();
        Assert.Equal(1500, Sp.TotalCoins);
        Frames(150);
    }

    [Theory]
    [InlineData(0.25f, 0f)]
    [InlineData(0.7f, 0.5f)]
    [InlineData(0.9f, 1f)]
    public void SkinsShop_PageFromScrollPosition(float position, float pageStart)
    {
        Launch();
        Ui.OpenSkins();
        ScrollRect scroll = Scenes.Get<ScrollRect>("Scroll");
        scroll.horizontalNormalizedPosition = position;
        Shop.OnValueChanged(new Vector2(position, 0));
        Shop.OnDragEnd();
        Frames(90);
        Assert.Equal(pageStart, scroll.horizontalNormalizedPosition, 3);
    }
}
