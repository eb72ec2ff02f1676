/*
 * RunTest gives three test classes shared helpers. BootPastTutorials writes saved progress to
 * PlayerPrefs before booting, and Tap runs Player taps and requires each to answer "ok". Crash and
 * Watch wait out a crash or a rewarded video for a fixed number of frames, and TouchAt taps a
 * screen point. RunStartTests cover starting, dropping in, pausing and the debug panel.
 * RunEndTests cover the bookkeeping at a crash, the tutorial replay, the results and ad breaks,
 * and AfterRunTests the Save Me offer, the piñata, boost and coins videos, and whether rewards
 * need a video watched to the end. Many tests finish by asserting that Engine.Errors is empty.
 */
using System;
using Mc.Ads;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Runs in the blank scene: it holds no ramp, so a rider who drops in falls, and a test ends
/// the run as `tap Board.Crash` does in the Player.</summary>
public abstract class RunTest : SceneTest
{
    protected static Board Rider { get { return GameState.Instance.board; } }

    /// <summary>Boots with the saved progress of a player past the first-run tutorials.</summary>
    protected static void BootPastTutorials(int gamesPlayed)
    {
        // The keys are written and saved before Boot, so the booted game reads them as existing
        // progress.
        foreach (string done in new[] { "tutorialComplete", "trickTutorialComplete", "trickCombineTutorialComplete", "vendingTutorialComplete", "upgradeTutorialComplete" })
            PlayerPrefs.SetInt(done, 1);
        // The crash test boots with 1 and expects 2 after one run; the ad test boots with 4 so
        // that its one run is the fifth game.
        PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
        PlayerPrefs.Save();
        Boot();
    }

    /// <summary>Taps buttons as the Player does, in order.</summary>
    protected static void Tap(params string[] taps)
    {
        foreach (string tap in taps)
            Assert.Equal("ok", Program.Run("tap " + tap));
    }

    /// <summary>Ends the run and waits out the crash (1.3 s of real time).</summary>
    protected static void Crash()
    {
        Tap("Board.Crash");
        Engine.Step(90);
    }

    /// <summary>Taps a button that plays a rewarded video (its listeners in order) and waits until the
    /// video is over.</summary>
    protected static void Watch(params string[] taps)
    {
        Tap(taps);
        // While the video plays, time is frozen; this check runs after every tap, before the 125
        // frames stepped to finish the video.
        Assert.Equal(0f, Time.timeScale);
        Engine.Step(125);
    }

    /// <summary>A tap at a screen point (pixels), then the frames a drop-in takes.</summary>
    protected static void TouchAt(float x, float y)
    {
        Engine.Touch(true, x, y);
        Engine.Step();
        Engine.Touch(false, x, y);
        // Forty frames give the rider time to drop in before the test checks it.
        Engine.Step(40);
    }
}

public class RunStartTests : RunTest
{
    [Fact]
    public void PlayStartsARunFromTheMainMenuAndFromTheResults()
    {
        BootPastTutorials(1);
        Tap("UIMainMenu.ButtonPlay");
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.True(UI.UIGame.activeSelf);
        Assert.False(UI.UIMainMenu.activeSelf);
        Assert.Contains(SoundManager.Instance.sfx_startPlay, Playing());
        // After Play the rider waits for a tap before dropping in.
        Assert.True(Rider.waiting);

        Crash();
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Tap("UIGameOver.ButtonPlay");
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.True(UI.UIGame.activeSelf);
        Assert.False(UI.UIGameOver.activeSelf);
        Assert.True(Rider.waiting && !Rider.crashed);
        // A restart places the rider at the lane's starting point offset by (0.1, -0.25, 0).
        Assert.Equal(Rider.ramp.GetStartingPoint(Rider.activeLane) + new Vector3(0.1f, -0.25f, 0f), Rider.transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheRiderDropsInOnATouchOffTheUIATrickButtonOrTheTutorialButton()
    {
        BootPastTutorials(1);
        // A 200-by-200 Image under UIGame; a touch at (50, 50) leaves the rider waiting and its
        // body unsimulated, while one at (540, 960) drops it in.
        GameObject button = Engine.Blank("button", UI.UIGame.transform);
        button.AddComponent<Image>();
        button.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
        Rigidbody2D body = Rider.GetComponent<Rigidbody2D>();

        Tap("UIMainMenu.ButtonPlay");
        TouchAt(50f, 50f);
        Assert.True(Rider.waiting);
        Assert.False(body.simulated);
        TouchAt(540f, 960f);
        Assert.False(Rider.waiting);
        Assert.True(body.simulated);

        // Exit returns to the main menu; a new run then drops in on a trick press and release
        // alone.
        Tap("UIGame.ExitButton", "GameUI.ChangeState MainMenu", "UIMainMenu.ButtonPlay", "Board.FrontsideAir true", "Board.FrontsideAir false");
        Engine.Step(40);
        Assert.False(Rider.waiting);
        Assert.True(body.simulated);

        Tap("UIGame.ExitButton", "GameUI.ChangeState MainMenu");
        // Clearing tutorialComplete makes the next run open the tutorial, whose button drops the
        // rider in and hides the tutorial.
        GameState.Instance.tutorialComplete = false;
        Tap("UIMainMenu.ButtonPlay");
        UIGame game = UI.UIGame.GetComponent<UIGame>();
        Assert.True(game.UITutorial.activeSelf);
        Tap("UIGame.TutorialButtonPressed");
        Engine.Step(40);
        Assert.False(Rider.waiting);
        Assert.True(body.simulated);
        Assert.False(game.UITutorial.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PauseFreezesTimeResumeRestoresItAndExitResetsTheRiderCoinsAndPinata()
    {
        BootPastTutorials(2);
        UIGame game = UI.UIGame.GetComponent<UIGame>();
        Tap("UIMainMenu.ButtonPlay", "Board.FrontsideAir true", "Board.FrontsideAir false");
        // 60 × 4 frames let pickups spawn; a later check needs some to be active.
        Engine.Step(60 * 4);
        Assert.True(GameState.Instance.GetActivePickupCount() > 0);
        Assert.NotNull(Rider.pinata);

        Tap("UIGame.PauseButon");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(game.UIPause.activeSelf);
        Vector3 at = Rider.transform.position;
        Engine.Step(30);
        // With time at 0, thirty frames leave the rider where it was.
        Assert.Equal(at, Rider.transform.position);
        // The pause dialogue's Close, then the Unpause button, in that order.
        Tap("UIDialogue@UIPause.Close", "UIGame.UnpauseButon");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.UIPause.activeSelf);
        Engine.Step(5);
        Assert.NotEqual(at, Rider.transform.position);

        Tap("UIGame.PauseButon", "UIGame.ExitButton");
        // Exit from the pause menu restores time, puts the rider back to waiting and clears the
        // active pickups and the piñata.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Rider.waiting && !Rider.GetComponent<Rigidbody2D>().simulated);
        Assert.Equal(0, GameState.Instance.GetActivePickupCount());
        Assert.True(Rider.pinata == null);
        Tap("GameUI.ChangeState MainMenu");
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Tap("UIMainMenu.ButtonPlay");
        // The next run starts with the pause panel hidden.
        Assert.False(game.UIPause.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheDebugPanelFreezesTheRunAndClosingItRestoresTime()
    {
        BootPastTutorials(1);
        Tap("UIMainMenu.ButtonPlay", "UIGame.DebugButton");
        Assert.True(UI.UIDebug.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        Tap("UIDebug.Close");
        Assert.False(UI.UIDebug.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(gameState.Game, GameState.currentGameState);
    }
}

public class RunEndTests : RunTest
{
    [Fact]
    public void ACrashCountsTheGamePaysACoinPer600PointsAndKeepsTheLocationBest()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Data.Location location = game.data.GetLocation(game.data.selectedLocationId);
        int coins = game.coinsCount;
        Tap("UIMainMenu.ButtonPlay");
        // 1799 points pay 1799 / 600 = 2.998, rounded down to 2 coins.
        Rider.score = 1799;
        Rider.flipCount = 3;
        Rider.maxHeight = 4.5f;
        // Tapped directly, without Crash's wait, so the counts are checked before the 90 frames.
        Tap("Board.Crash");
        Assert.Equal(2, game.gamesPlayed);
        Assert.Equal(coins + 2, game.coinsCount);
        Assert.Equal(1799, location.highscore);
        Assert.Equal(3, location.flips);
        Assert.Equal(4.5f, location.highestVert);
        Engine.Step(90);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);

        Tap("UIGameOver.ButtonPlay");
        // 600 points pay exactly one more coin, and the best score stays at 1799.
        Rider.score = 600;
        Crash();
        Assert.Equal(3, game.gamesPlayed);
        Assert.Equal(coins + 3, game.coinsCount);
        Assert.Equal(1799, location.highscore);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ATutorialRunOfFewerThanFourJumpsIsPlayedAgainAndFourCompleteIt()
    {
        // Booted without saved progress, so Play opens the tutorial.
        Boot();
        GameState game = GameState.Instance;
        UIGame ui = UI.UIGame.GetComponent<UIGame>();
        Tap("UIMainMenu.ButtonPlay", "UIGame.TutorialButtonPressed");
        Engine.Step(40);
        // Three jumps are too few: the run stays in Game, counts a try, does not count a game, and
        // shows tutorial step 0 again.
        Rider.jumpCount = 3;
        Crash();
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.Equal(1, game.tutorialTries);
        Assert.Equal(0, game.gamesPlayed);
        Assert.True(Rider.waiting);
        Assert.True(ui.UITutorial.activeSelf);
        Assert.Equal(0, ui.tutorialStep);

        Tap("UIGame.TutorialButtonPressed");
        Engine.Step(40);
        // Four jumps complete the tutorial and lead to the results.
        Rider.jumpCount = 4;
        Crash();
        Assert.True(game.tutorialComplete);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
    }

    [Fact]
    public void TheResultsShowTheFiguresOfTheRun()
    {
        BootPastTutorials(1);
        Tap("UIMainMenu.ButtonPlay");
        Rider.score = 1250;
        Rider.jumpCount = 6;
        Rider.maxHeight = 3.4f;
        Rider.flipCount = 2;
        Rider.longestStreak = 4;
        Rider.pickups = 7;
        Crash();
        UIGameOver results = UI.UIGameOver.GetComponent<UIGameOver>();
        Assert.True(UI.UIGameOver.activeSelf);
        Assert.Equal("1250", results.scoreText.text);
        // The first run sets the best score, so newRecord shows.
        Assert.Equal("1250", results.bestScoreText.text);
        Assert.True(results.newRecord.activeSelf);
        Assert.Equal("6", results.jumpsText.text);
        Assert.Equal("3.4m", results.heightText.text);
        Assert.Equal("2", results.flipsText.text);
        Assert.Equal("4", results.streakText.text);
        // The bonus is 1250 / 600 = 2.08, rounded down to 2; the coins line shows the 7 pickups.
        Assert.Equal("+2", results.coinsBonusText.text);
        Assert.Equal("+7", results.coinsText.text);

        Tap("UIGameOver.ButtonPlay");
        Rider.score = 100;
        Crash();
        Assert.Equal("100", results.scoreText.text);
        Assert.Equal("1250", results.bestScoreText.text);
        // A lower second score keeps the best at 1250 and hides newRecord.
        Assert.False(results.newRecord.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AfterFiveGamesAnAdBreakPlaysThenItsCountersResetAndTheResultsShow()
    {
        // Four saved games, so this run is the fifth and ends on an ad break.
        BootPastTutorials(4);
        GameState game = GameState.Instance;
        Tap("UIMainMenu.ButtonPlay");
        Crash();
        Assert.True(UI.UIVideoAd.activeSelf);
        // The state stays Game while the ad shows, and becomes GameOver only after it ends.
        Assert.Equal(gameState.Game, GameState.currentGameState);

        Engine.Step(60 * 4);
        Assert.False(UI.UIVideoAd.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        // The ad resets the game counter and records its time.
        Assert.Equal(0, game.gamesSinceLastInterstitital);
        Assert.True(DateTime.UtcNow - game.lastInterstitialTime < TimeSpan.FromMinutes(1));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NoAdBreakBeforeFiveGamesWithin120SecondsOfTheLastOrAfterAPurchase()
    {
        // Three saved games: the fourth shows no ad.
        BootPastTutorials(3);
        GameState game = GameState.Instance;
        Tap("UIMainMenu.ButtonPlay");
        Crash();
        Assert.False(UI.UIVideoAd.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);

        // The fifth game's last ad was 100 s ago, under the 120 s the test name sets, so no ad
        // shows.
        game.lastInterstitialTime = DateTime.UtcNow.AddSeconds(-100);
        Tap("UIGameOver.ButtonPlay");
        Crash();
        Assert.False(UI.UIVideoAd.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);

        // The time limit is cleared, but a purchase is counted, so the sixth game still shows no
        // ad.
        game.lastInterstitialTime = DateTime.MinValue;
        game.iapsCount = 1;
        Tap("UIGameOver.ButtonPlay");
        Crash();
        Assert.False(UI.UIVideoAd.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        // The placement is ready, so the missing ad comes from the purchase, not from an unready
        // placement.
        Assert.True(game.interstitialsPlacement.IsReady());
    }
}

public class AfterRunTests : RunTest
{
    /// <summary>A run of 10 s or more ends on the Save Me offer (the player gave ad consent).</summary>
    static void CrashIntoSaveMe()
    {
        // A playTime of 10 meets the 10 s threshold in the summary, so the crash offers Save Me.
        Rider.playTime = 10f;
        Crash();
        Assert.Equal(gameState.SaveMe, GameState.currentGameState);
        Assert.True(UI.UISaveMe.activeSelf);
    }

    [Fact]
    public void SaveMeContinuesTheRunForAVideoThenForGems()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        // userConsent 1 is the ad consent the Save Me offer needs; three gold pay for the gem
        // option later.
        game.userConsent = 1;
        game.goldCount = 3;
        UISaveMe saveMe = UI.UISaveMe.GetComponent<UISaveMe>();
        Tap("UIMainMenu.ButtonPlay");
        CrashIntoSaveMe();
        Assert.True(saveMe.saveMeVideo.activeSelf);
        Assert.False(saveMe.saveMeGems.activeSelf);

        // Type 2 is the Save Me video; it resumes the run, not crashed or waiting, and counts one
        // save.
        Watch("GameState.ShowAd 2");
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.False(UI.UISaveMe.activeSelf);
        Assert.False(Rider.crashed || Rider.waiting);
        Assert.Equal(1, Rider.saveMeCount);

        CrashIntoSaveMe();
        // The second offer in the run costs gems, shown as 1.
        Assert.True(saveMe.saveMeGems.activeSelf);
        Assert.Equal("1", saveMe.gemsCountText.text);
        Tap("UISaveMe.SaveMeGems");
        Assert.Equal(2, game.goldCount);
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.False(Rider.crashed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SaveMeEndsTheRunWhenGemsAreShortOrItsFourSecondsRunOut()
    {
        BootPastTutorials(1);
        GameState.Instance.userConsent = 1;
        Tap("UIMainMenu.ButtonPlay");
        CrashIntoSaveMe();
        Watch("GameState.ShowAd 2");
        CrashIntoSaveMe();
        // No gold is set here, so the gem option opens the not-enough-gems dialogue and ends the
        // run.
        Tap("UISaveMe.SaveMeGems");
        Assert.True(UI.UINotEnoughGems.activeSelf);
        Assert.False(UI.UISaveMe.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);

        Tap("UIDialogue@UINotEnoughGems.Close", "UIGameOver.ButtonPlay");
        CrashIntoSaveMe();
        // 60 × 4 frames form the four seconds of the test name: 30 frames short the offer is still
        // open, and 30 more end it.
        Engine.Step(60 * 4 - 30);
        Assert.Equal(gameState.SaveMe, GameState.currentGameState);
        Engine.Step(30);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.False(UI.UISaveMe.activeSelf);
    }

    [Fact]
    public void APinataVideoPaysTheRewardClearsThePinataAndShowsTheResults()
    {
        BootPastTutorials(2);
        GameState game = GameState.Instance;
        game.userConsent = 1;
        Tap("UIMainMenu.ButtonPlay");
        // Setting the flag before the crash is enough to reach the Pinata screen.
        game.pickedUpPinata = true;
        Crash();
        Assert.Equal(gameState.Pinata, GameState.currentGameState);
        Assert.True(UI.UIPinata.activeSelf);

        int coins = game.coinsCount;
        Watch("GameState.ShowAd 3");
        // The piñata video pays twice currentAdValue, and the currency bar shows the new total.
        Assert.Equal(coins + 2 * game.currentAdValue, game.coinsCount);
        Assert.Equal(game.coinsCount.ToString(), UI.UICurrency.GetComponent<UICurrency>().coinsText.text);
        Assert.False(game.pickedUpPinata);
        // The next piñata is set more than 3.9 hours ahead.
        Assert.True(game.pinataTime > DateTime.UtcNow.AddHours(3.9));
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.False(UI.UIPinata.activeSelf);
        Assert.True(UI.UIGameOver.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABoostVideoRaisesEveryStatByOneWhileItRunsAndHidesItsButton()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Data.Board board = game.data.GetBoard(game.data.selectedBoardId);
        Data.Character skater = game.data.GetCharacter(game.data.selectedCharacterId);
        // Stats are read before the boost so each change can be compared with them.
        float speed = board.GetMaxSpeed(), acceleration = board.GetAcceleration(), delay = skater.GetPickupDelay(), multiplier = skater.GetScoreMultiplier();
        Tap("UIMainMenu.ButtonPlay");
        Crash();
        UIGameOver results = UI.UIGameOver.GetComponent<UIGameOver>();
        Assert.True(results.performanceBoostButton.activeSelf);

        Tap("UIGameOver.ButtonPerformanceBoost");
        Assert.True(results.UIPerformanceBoost.activeSelf);
        Assert.False(UI.UIDeck.activeSelf);
        // The three taps run before Watch's time check and wait, so the dialogue and the boost
        // panel are closed while the video plays.
        Watch("GameState.ShowAd 1", "UIDialogue@UIPerformanceBoost.Close", "UIGameOver.ButtonPerformanceBoostClose");
        Assert.False(results.UIPerformanceBoost.activeSelf);
        Assert.True(UI.UIDeck.activeSelf);
        Assert.True(UI.UIBoostNotification.activeSelf);
        Assert.Contains(SoundManager.Instance.sfx_statBoost_engaged, Playing());
        Assert.False(results.performanceBoostButton.activeSelf);
        // The boost adds 0.5 to max speed and 0.1 to acceleration, takes 0.2 off the pickup delay
        // and raises the score multiplier.
        Assert.Equal(speed + 0.5f, board.GetMaxSpeed(), 3);
        Assert.Equal(acceleration + 0.1f, board.GetAcceleration(), 3);
        Assert.Equal(delay - 0.2f, skater.GetPickupDelay(), 3);
        Assert.True(skater.GetScoreMultiplier() > multiplier);

        // A timer of 0.5 runs out within the 40 frames, restoring the stats and the boost button.
        game.performanceBoostTimer = 0.5f;
        Engine.Step(40);
        Assert.True(results.performanceBoostButton.activeSelf);
        Assert.Equal(speed, board.GetMaxSpeed());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ACoinsVideoPaysTheAdValueAndTheBarShowsIt()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Tap("UIMainMenu.ButtonPlay");
        Crash();
        int coins = game.coinsCount;
        Watch("GameState.ShowAd 0");
        // Type 0 pays currentAdValue once.
        Assert.Equal(coins + game.currentAdValue, game.coinsCount);
        Assert.Equal(game.coinsCount.ToString(), UI.UICurrency.GetComponent<UICurrency>().coinsText.text);
    }

    [Fact]
    public void AVideoOfAnyTypeGivesItsRewardOnlyWhenWatchedToTheEnd()
    {
        BootPastTutorials(4);
        GameState game = GameState.Instance;
        Data.Character skater = game.data.GetCharacter(game.data.selectedCharacterId);
        Data.Board board = game.data.GetBoard(game.data.selectedBoardId);
        // Technique and height start at 1 with training an hour from its end, so only a rewarded
        // finish moves them to 2.
        skater.technique = board.height = 1;
        skater.trainingOn = board.trainingOn = true;
        skater.trainingTime = board.trainingTime = DateTime.UtcNow.AddHours(1);
        Data.Challenge challenge = game.data.activeChallenges[0];
        int coins = game.coinsCount;
        game.userConsent = 1;

        // With the video not watched to the end, no ad type pays, and time returns to 1.
        RewardedVideo.WatchedToTheEnd = false;
        foreach (int type in new[] { 0, 1, 3, 2 })
            Watch("GameState.ShowAd " + type);
        Assert.Equal(coins, game.coinsCount);
        Assert.Equal(0f, game.performanceBoostTimer);
        Assert.False(Rider.gDoubledUp);
        Assert.Equal(0, Rider.saveMeCount);
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Assert.Equal(1f, Time.timeScale);

        // The same three videos first unwatched, then watched; only the watched pass skips the
        // challenge and finishes training and the upgrade.
        foreach (bool watched in new[] { false, true })
        {
            RewardedVideo.WatchedToTheEnd = watched;
            Tap("GameUI.ChangeState Challenges");
            Watch("UIChallenges.SkipChallenge " + challenge.id);
            Tap("GameUI.ChangeState Character");
            Watch("UICharacter.FinishTraining");
            Tap("GameUI.ChangeState Board");
            Watch("UIBoard.FinishUpgrade");
            Tap("GameUI.ChangeState MainMenu");
            Assert.Equal(watched, challenge.skipped);
            Assert.Equal(watched ? 2 : 1, skater.technique);
            Assert.Equal(watched ? 2 : 1, board.height);
        }
        Assert.Empty(Engine.Errors);
    }
}
