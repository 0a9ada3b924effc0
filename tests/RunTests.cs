// A run from Play to the end screen: turning, vehicles on their lanes, the gates, coins, the
// crash and its end sequence, the leaderboard, the revive offer and the lane bookkeeping.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;
using State = Constants.GameState;

public class RunTests : GameWorld
{
    // Lanes are 2 * LaneY / 10 apart, from -LaneY up.
    private const float LaneStep = 2 * Scenes.LaneY / 10;

    private static Transform Runner => Scenes.Find("Runner").transform;
    private static CharController Char => Scenes.Get<CharController>();
    private static List<PongEnemyController> Vehicles =>
        Scenes.FindAll("Vehicle(Clone)").Select(go => go.GetComponent<PongEnemyController>()).ToList();
    private bool[] Lanes => (bool[])Scenes.GetField(Gm, "_evilLanesBusyStatus");

    // Play once the button takes presses again, then frames until a vehicle hits the runner.
    private void PlayUntilHit()
    {
        FramesUntil(() => Scenes.Get<Button>("PlayButton").interactable, 2);
        Ui.PlayButtonPressed();
        FramesUntil(() => Sp.gameState == State.GameDead, 60);
    }

    // Play with the vehicles held back until the first coin is caught, then until a hit.
    private void PlayOneCoinUntilHit()
    {
        Gm.enemyesEnabled = false;
        Ui.PlayButtonPressed();
        FramesUntil(() => Gm.currentScore > 0, 5);
        Gm.enemyesEnabled = true;
        FramesUntil(() => Sp.gameState == State.GameDead, 60);
    }

    // The revive offer that a crash opens after the bang.
    private static ReviveController ReviveOffer()
    {
        FramesUntil(() => Shows("RevivePopup"), 1);
        return Scenes.Get<ReviveController>();
    }

    // Declines the revive offer once its button takes presses, as a player would.
    private static void Decline()
    {
        ReviveController revive = ReviveOffer();
        FramesUntil(() => Scenes.Get<Button>("NoThanxButton").interactable, 4);
        revive.NoThanxPressed();
    }

    // ---- a run ----

    [Fact]
    public void PlayStartsRunTapTurnsVehiclesCrossGatesTurnBack()
    {
        Launch();
        Random.InitState(2);
        Ui.PlayButtonPressed();
        Assert.Equal(State.GameRunning, Sp.gameState);
        Assert.True(Shows("ScoreText") && Shows("CoinUp") && Scenes.Get<Animator>("GatesUp").GetBool("Visible"));

        Frames(30);
        float y = Runner.position.y;
        Assert.True(y > Scenes.RunnerY);
        Tap();
        Frames(5);
        Assert.True(Runner.position.y < y);
        Assert.Equal(Constants.CharAction.RunDown, Char.currentCharAction);

        // The lower gate sends the runner back up.
        FramesUntil(() => Char.currentCharAction == Constants.CharAction.RunUp, 3);
        Assert.InRange(Runner.position.y, -Scenes.GateY, -Scenes.CoinY);

        // The next vehicle crosses from one side until it leaves the other.
        List<PongEnemyController> earlier = Vehicles;
        FramesUntil(() => Vehicles.Except(earlier).Any(), 2);
        PongEnemyController vehicle = Vehicles.Except(earlier).Single();
        float startX = vehicle.transform.position.x;
        Assert.Equal(Scenes.SpawnX, Math.Abs(startX), 3);
        float lastX = startX;
        FramesUntil(() =>
        {
            if (vehicle != null)
            {
                lastX = vehicle.transform.position.x;
            }
            return vehicle == null;
        }, 6);
        Assert.Equal(State.GameRunning, Sp.gameState);
        Assert.True(lastX * Math.Sign(startX) < -Scenes.SpawnX);

        // The upper gate sends it back down.
        FramesUntil(() => Char.currentCharAction == Constants.CharAction.RunDown, 4);
        Assert.InRange(Runner.position.y, Scenes.CoinY, Scenes.GateY);
        Assert.Equal(State.GameRunning, Sp.gameState);
    }

    // ---- coins ----

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public void CaughtCoinShowsTheOtherAndAddsToScoreAndTotal(bool doubleCoins, int perCoin)
    {
        Launch();
        if (doubleCoins)
        {
            // The DoubleCoins character, once opened, gives its ability from the next launch on.
            Sp.OpenChar(Scenes.Characters[4].Name);
            Sp.SaveSettings();
            Launch();
        }
        Gm.enemyesEnabled = false;
        Ui.PlayButtonPressed();
        Animator up = Scenes.Get<Animator>("CoinUp"), down = Scenes.Get<Animator>("CoinDown");
        Assert.False(down.GetTrigger("Up"));

        FramesUntil(() => Gm.currentScore > 0, 5);
        Assert.True(up.GetTrigger("Catch") && down.GetTrigger("Up"));
        Assert.Equal(doubleCoins, down.GetBool("Double"));
        Assert.Equal(perCoin, Sp.TotalCoins);
        Assert.Equal(perCoin.ToString(), TextOf("ScoreText"));

        // The upper coin, still under the runner as it turns at the gate, pays once; the lower one next.
        FramesUntil(() => Gm.currentScore > perCoin, 5);
        Assert.True(down.GetTrigger("Catch"));
        Assert.Equal(2 * perCoin, Gm.currentScore);
        Assert.Equal(2 * perCoin, Sp.TotalCoins);
        Assert.Equal(2, up.TriggerCount("Up"));
    }

    // ---- the end of a run ----

    [Fact]
    public void VehicleHitEndsRunVehiclesFallAndEndScreenShowsNewBest()
    {
        Launch();
        Random.InitState(3);
        // Slow vehicles, so some are still crossing when the revive offer is declined.
        Gm.minSpeedTime = Gm.maxSpeedTime = 20f;
        PlayOneCoinUntilHit();
        string score = Gm.currentScore.ToString();
        Assert.False(Scenes.Get<SpriteRenderer>("Runner").enabled);
        Assert.True(Shows("Flasher"));
        FramesUntil(() => !Shows("Flasher"), 1);

        Decline();
        List<PongEnemyController> fallen = Vehicles;
        Assert.NotEmpty(fallen);
        Frames(2);
        Assert.All(fallen, v => Assert.True(v.GetComponent<Animator>().GetTrigger("Fall") && !v.GetComponent<Collider2D>().enabled));
        FramesUntil(() => Shows("EndGameNode"), 2);
        FramesUntil(() => Vehicles.Count == 0, 1);
        Assert.False(Shows("Chest"));
        Assert.Equal(score, TextOf("ScoreCurBackText"));
        Assert.Equal(score, TextOf("ScoreBestBackText"));
        Assert.True(Shows("ScoreBackBestLabel"));

        Restart();
        Assert.Equal(score, Sp.BestScore.ToString());
        Assert.Equal(score, Sp.TotalCoins.ToString());
    }

    // ---- the leaderboard ----

    [Fact]
    public void SignsInAtStartAndReportsOnlyANewBest()
    {
        Launch();
        Assert.True(Toolbox.Instance.gameCenterManager.IsAuthenticated);
        Assert.Equal("Player", Toolbox.Instance.gameCenterManager.Username);

        Random.InitState(5);
        PlayOneCoinUntilHit();
        Decline();
        FramesUntil(() => Shows("EndGameNode"), 2);
        Assert.Equal(new long[] { 1 }, Social.ReportedScores("CgkIboard_score"));

        // A run that does not beat the best keeps it and reports nothing.
        PlayUntilHit();
        Decline();
        FramesUntil(() => Shows("EndGameNode"), 2);
        Assert.InRange(Gm.currentScore, 0, 1);
        Assert.False(Shows("ScoreBackBestLabel"));
        Assert.Equal("1", TextOf("ScoreBestBackText"));
        Assert.Equal(new long[] { 1 }, Social.ReportedScores("CgkIboard_score"));
    }

    // ---- revive ----

    // A run with one coin caught until a crash, then the revive offer with the given coins saved.
    private ReviveController CrashWithCoins(int coins)
    {
        Launch();
        PlayOneCoinUntilHit();
        Sp.TotalCoins = coins;
        return ReviveOffer();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CrashOffersReviveAndPayingOrAVideoBringsTheRunnerBackRunningWithTheRunsScore(bool video)
    {
        ReviveController revive = CrashWithCoins(150);
        int score = Gm.currentScore;
        Assert.Equal("100", TextOf("CoinsText"));
        Frames(30);

        if (video)
        {
            revive.ContinueVideoPressed();
        }
        else
        {
            revive.ContinueCoinsPressed();
        }
        Assert.Equal(video ? 150 : 50, Sp.TotalCoins);
        Assert.False(Shows("RevivePopup"));
        Assert.True(Shows("BackCounter"));
        Frames(60);
        Assert.Equal(State.GameDead, Sp.gameState);

        FramesUntil(() => Sp.gameState == State.GameRunning, 5);
        Assert.False(Shows("BackCounter"));
        Assert.True(Scenes.Get<SpriteRenderer>("Runner").enabled);
        Assert.Equal(score, Gm.currentScore);
        float y = Runner.position.y;
        Frames(10);
        Assert.NotEqual(y, Runner.position.y);
        Assert.False(Shows("EndGameNode"));
    }

    // ---- the rules these rest on ----

    [Fact]
    public void EveryThirdRunTheChestOfferHoldsTheEndScreenUntilClosed()
    {
        Launch();
        Random.InitState(4);
        for (int run = 1; run <= 2; run++)
        {
            PlayUntilHit();
            Decline();
            FramesUntil(() => Shows("EndGameNode"), 2);
            Assert.False(Shows("Chest"));
        }

        PlayUntilHit();
        Decline();
        FramesUntil(() => Shows("Chest"), 2);
        Assert.True(Shows("Chest/ContinueButton") && Shows("VideoIcon"));
        Frames(180);
        Assert.False(Shows("EndGameNode"));
        Assert.True(Shows("Chest/CloseButton"));

        Scenes.Get<ChestNodeController>().CloseChestNodeButtonPressed();
        Frames(2);
        Assert.True(Shows("EndGameNode"));
    }

    [Fact]
    public void PlayDuringARunChangesNothing()
    {
        Launch();
        Gm.enemyesEnabled = false;
        Ui.PlayButtonPressed();
        FramesUntil(() => Gm.currentScore > 0, 5);
        float y = Runner.position.y;

        Ui.PlayButtonPressed();
        Gm.StartPongMode();
        Frames(1);
        Assert.Equal(1, Gm.currentScore);
        Assert.Equal(1, Sp.sessionInDay);
        Assert.True(Runner.position.y > y);
    }

    [Fact]
    public void TooFewCoinsOpensCoinsShopAndHoldsCountdownUntilItCloses()
    {
        ReviveController revive = CrashWithCoins(40);
        Image circle = Scenes.Get<Image>("RevivePopup/CircleImage");
        Frames(30);
        revive.ContinueCoinsPressed();
        Assert.True(Shows("CoinsShop"));
        float held = circle.fillAmount;
        Frames(120);
        Assert.Equal(held, circle.fillAmount);

        // Closed still short: the countdown goes on.
        Ui.CloseCoins();
        Frames(30);
        Assert.True(circle.fillAmount < held);
        Assert.True(Shows("RevivePopup"));

        // Closed after buying enough: the revive is paid.
        revive.ContinueCoinsPressed();
        Sp.TotalCoins += 100;
        Ui.CloseCoins();
        Assert.Equal(40, Sp.TotalCoins);
        Assert.True(Sp.reviveSuccessful && Shows("BackCounter"));
    }

    [Fact]
    public void CountdownDeclinesByItself()
    {
        CrashWithCoins(500);
        Assert.False(Shows("NoThanxText"));
        int start = Time.frameCount;
        FramesUntil(() => Shows("NoThanxText"), 4);
        FramesUntil(() => !Shows("RevivePopup"), 3);
        Assert.InRange((Time.frameCount - start) / 60f, 4.9f, 5.2f);
        Assert.False(Sp.reviveSuccessful);
        Assert.True(Sp.canContinueAfterRevive);
        Assert.Equal(500, Sp.TotalCoins);
        Assert.False(Shows("BackCounter"));
        FramesUntil(() => Shows("EndGameNode"), 2);
    }

    [Fact]
    public void VehiclesSpawnOnlyOnFreeLanesAndAHitClearsThemAll()
    {
        Launch();
        Random.InitState(1);
        Ui.PlayButtonPressed();
        Array.Fill(Lanes, true);
        Frames(90);
        Assert.Empty(Vehicles);

        Gm.EnemyGone(3);
        FramesUntil(() => Vehicles.Count > 0, 2);
        Assert.Equal(3, Vehicles.Single().lane);
        Assert.Equal(3 * LaneStep - Scenes.LaneY, Vehicles[0].transform.position.y, 3);
        Assert.True(Lanes[3]);

        // The lanes the test holds have no vehicle to free them: the end of the run does.
        FramesUntil(() => Sp.gameState == State.GameDead, 60);
        Array.Fill(Lanes, true);
        Decline();
        FramesUntil(() => Shows("EndGameNode"), 3);
        Assert.DoesNotContain(true, Lanes);
    }
}
