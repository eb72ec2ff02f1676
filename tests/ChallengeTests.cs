/*
 * Plays runs and taps through the daily-challenges screen to check progress, the completion badge
 * and notification, claims, the one skip, the bonus chest and renewal after 24 h. It also checks
 * the analytics events a run and an offline coin spin send. The helpers find a challenge's item on
 * screen by its id and turn it into the numbered tap target the command language expects. They
 * also put a coin at the rider's position and poll the received events for a type whose JSON holds
 * given fragments. Several tests reshape Data.activeChallenges first, so later asserts index the
 * list by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>The daily challenges: their screen, progress, claims, skips, the bonus chest and the new
/// set every 24 h.</summary>
public class ChallengeTests : RunTest
{
    /// <summary>
    /// Resolved through GameState.Instance on every access, so it stays valid after a restart
    /// builds a new instance.
    /// </summary>
    static Data Data { get { return GameState.Instance.data; } }
    static UIChallenges Screen { get { return UI.UIChallenges.GetComponent<UIChallenges>(); } }

    /// <summary>The screen's items, in the order the Player numbers them (ChallengeItem#1...).</summary>
    static List<ChallengeItem> Items() { return Engine.Components(typeof(ChallengeItem)).Cast<ChallengeItem>().ToList(); }

    /// <summary>
    /// Single throws when no item, or more than one, shows the challenge, so each call also checks
    /// the challenge is listed exactly once.
    /// </summary>
    static ChallengeItem ItemOf(Data.Challenge challenge) { return Items().Single(i => i.challengeId == challenge.id); }

    /// <summary>Taps a button of the challenge's item (SkipChallenge or CliamReward).</summary>
    static void TapItem(Data.Challenge challenge, string button)
    {
        // Tap targets count items from 1 in the order Engine.Components returns them, so the list
        // index is shifted by one. For example, the second item becomes
        // ChallengeItem#2.CliamReward.
        Tap("ChallengeItem#" + (Items().IndexOf(ItemOf(challenge)) + 1) + "." + button);
    }

    /// <summary>A coin where the rider is: the rider's art carries its body and collider on the Player
    /// layer, the coin's art its trigger.</summary>
    static void CatchCoin()
    {
        GameObject body = Rider.character;
        body.layer = LayerMask.NameToLayer("Player");
        body.GetComponent<Rigidbody>().isKinematic = true;
        body.GetComponent<CapsuleCollider>();
        GameState.Instance.AddPickup(body.transform.position, Rider.activeLane);
        // Last picks the newest active pickup at that spot, so an older one at the same position
        // is not the one given the trigger.
        Engine.Components(typeof(Pickup)).Cast<Pickup>().Last(p => p.gameObject.activeSelf && p.transform.position == body.transform.position)
            .GetComponent<SphereCollider>().isTrigger = true;
        // Two frames let physics fire the trigger so the coin is counted for the run.
        Engine.Step(2);
    }

    /// <summary>Whether the analytics server stand-in receives an event of the type with these fields.</summary>
    internal static bool Received(string type, params string[] fields)
    {
        // Fragments are plain substring matches on the event's JSON, so keys and string values
        // must be written with their quotes exactly as serialised. Frames are stepped until a
        // matching event arrives.
        return FramesUntil(() => Scene.Server.Events.Any(e => e.Type == type && fields.All(e.Json.Contains)));
    }

    [Fact]
    public void AfterFourGamesTheScreenShowsThreeChallengesWithTheirProgressAndTimeLeft()
    {
        BootPastTutorials(3);
        // Before this run the menu hides the challenges button; the crash below is what brings in
        // three active challenges with the badge on.
        Assert.False(UI.UIMainMenu.GetComponent<UIMainMenu>().challengesButton.activeSelf);
        Tap("UIMainMenu.ButtonPlay");
        Crash();
        Assert.True(UI.UIGameOver.GetComponent<UIGameOver>().challengesButton.activeSelf);
        Assert.Equal(3, Data.activeChallenges.Count);
        Assert.True(GameState.Instance.challengesBadgeOn);

        Tap("GameUI.ChangeState Challenges");
        Engine.Step();
        Assert.True(UI.UIChallenges.activeSelf);
        // Opening the screen clears the badge.
        Assert.False(GameState.Instance.challengesBadgeOn);
        Assert.Equal(3, Items().Count);
        foreach (Data.Challenge challenge in Data.activeChallenges)
        {
            ChallengeItem item = ItemOf(challenge);
            Assert.Same(Screen.ChallengesHolder.transform, item.transform.parent);
            Assert.Equal(challenge.title, item.title.text);
            // Float challenges show one decimal on both sides (0.0/2.5), integer ones whole
            // numbers (0/5).
            Assert.Equal(challenge.isFloat ? "0.0/" + challenge.targetValue.ToString("F1") : "0/" + challenge.targetValue, item.progress.text);
            Assert.True(item.skipButton.activeSelf);
            Assert.False(item.claimButton.activeSelf);
        }
        // A fresh set lasts a day; a moment after it starts, the remaining time shows as 23h 59m
        // because only whole minutes are shown.
        Assert.Equal("New Daily Challenges in 23h 59m", Screen.timerText.text);
        Assert.False(Screen.buttonOpenBox.activeSelf);

        Tap("UIChallenges.ButtonBack");
        // Back returns to the screen the challenges were opened from, here the game-over results.
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RunsAndTheirCoinsAdvanceTheChallengesAndAFinishedOneGetsABadgeANotificationAndAnEvent()
    {
        BootPastTutorials(4);
        // An ad break was just shown, so the second run starts from the results.
        GameState.Instance.lastInterstitialTime = DateTime.UtcNow;
        GameState.Instance.challengesBadgeOn = false;
        Data.activeChallenges.Clear();
        // The set is replaced with copies of challenges 0, 1 and 13 with targets of 2, so two runs
        // can finish one. Challenge 13 counts runs whose score reaches ruleValue 1000: the 1200
        // run counts, the 900 run does not.
        Data.activeChallenges.Add(new Data.Challenge(Data.GetChallenge(0)) { targetValue = 2 });
        Data.activeChallenges.Add(new Data.Challenge(Data.GetChallenge(1)) { targetValue = 2 });
        Data.activeChallenges.Add(new Data.Challenge(Data.GetChallenge(13)) { targetValue = 2, ruleValue = 1000 });
        Data.Challenge total = Data.activeChallenges[0], oneRun = Data.activeChallenges[1], scores = Data.activeChallenges[2];

        Tap("UIMainMenu.ButtonPlay");
        CatchCoin();
        Rider.score = 1200;
        Crash();
        Assert.Equal(new[] { 1f, 1f, 1f }, Data.activeChallenges.Select(c => c.currentValue));
        // Nothing is finished after the first run, so the badge stays off.
        Assert.False(GameState.Instance.challengesBadgeOn);

        Tap("UIGameOver.ButtonPlay");
        CatchCoin();
        Rider.score = 900;
        Tap("Board.Crash");
        // One coin per run takes total from 1 to 2; oneRun stays 1 because no single run catches
        // more than one coin; scores stays 1 because 900 is below 1000.
        Assert.Equal(new[] { 2f, 1f, 1f }, Data.activeChallenges.Select(c => c.currentValue));
        Assert.Equal(new[] { true, false, false }, Data.activeChallenges.Select(c => c.completed));
        Assert.True(GameState.Instance.challengesBadgeOn);
        Assert.True(UI.UIChallengeNotification.activeSelf);
        Assert.Equal("Daily challenge Scrooge McRad is complete.", UI.challengeNotificationText.text);
        // completed_count is 1 because only total is finished.
        Assert.True(Received("daily_mission_complete", "\"description\":\"Catch coins in total\"", "\"target\":2", "\"completed_count\":1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AFinishedChallengeIsClaimedOnceForFiftyCoinsWithItsPopUpAndSaved()
    {
        BootPastTutorials(4);
        // Only index 1 is marked finished; index 0 stays unfinished so that its claim tap can be
        // shown to do nothing.
        Data.Challenge done = Data.activeChallenges[1];
        done.completed = true;
        Tap("GameUI.ChangeState Challenges");
        ChallengeItem item = ItemOf(done);
        Assert.True(item.claimButton.activeSelf);
        Assert.False(item.skipButton.activeSelf);
        int coins = GameState.Instance.coinsCount;

        // The claim pays 50 coins and writes the balance to PlayerPrefs at once, without waiting
        // for a quit.
        TapItem(done, "CliamReward");
        Assert.Equal(coins + 50, GameState.Instance.coinsCount);
        Assert.Equal(coins + 50, PlayerPrefs.GetInt("coinsCount"));
        Assert.True(done.rewardClaimed);
        Assert.True(Screen.UIComplete.activeSelf);
        Assert.False(item.claimButton.activeSelf);
        Assert.True(item.completedIcon.activeSelf);

        // A second claim of the same challenge and a claim of an unfinished one both leave the
        // balance at coins + 50.
        TapItem(done, "CliamReward");
        TapItem(Data.activeChallenges[0], "CliamReward");
        Assert.Equal(coins + 50, GameState.Instance.coinsCount);
        Assert.True(Received("currency_flow", "\"amount\":50", "\"reason\":\"challenge_finished\""));
    }

    [Fact]
    public void OneChallengeOfASetIsSkippedAfterItsVideoAndReplacedInItsPlace()
    {
        BootPastTutorials(4);
        Tap("GameUI.ChangeState Challenges");
        Data.Challenge skipped = Data.activeChallenges[1];
        int oldId = skipped.id;
        int[] others = { Data.activeChallenges[0].id, Data.activeChallenges[2].id };
        ChallengeItem item = ItemOf(skipped);

        TapItem(skipped, "SkipChallenge");
        // The skip plays a video that pauses the game with timeScale 0; the challenge is replaced
        // only after the video ends, so its id has not changed yet.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(oldId, skipped.id);
        // 125 frames let the video finish and the replacement happen.
        Engine.Step(125);
        // The same object stays in slot 1 with a new id that differs from both other challenges,
        // so the set keeps its order and the item is updated in place.
        Assert.Same(skipped, Data.activeChallenges[1]);
        Assert.NotEqual(oldId, skipped.id);
        Assert.DoesNotContain(skipped.id, others);
        Assert.True(skipped.skipped);
        Assert.Equal(skipped.id, item.challengeId);
        Assert.Equal(Data.GetChallenge(skipped.id).title, item.title.text);
        // A set allows one skip, so after it every item hides its skip button.
        Assert.All(Items(), i => Assert.False(i.skipButton.activeSelf));
        // The new id is saved in encrypted prefs under the key for slot 1; -1 would mean nothing
        // was saved.
        Assert.Equal(skipped.id, EncryptedPlayerPrefs.GetInt("ach1id", -1));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WhenAllThreeAreClaimedTheBonusChestOpensOnceAndItsPrizeIsPaidAndSaved()
    {
        BootPastTutorials(4);
        GameState game = GameState.Instance;
        // Only two are finished at first, to show that two claims do not yet reveal the chest.
        Data.activeChallenges[0].completed = Data.activeChallenges[1].completed = true;
        Tap("GameUI.ChangeState Challenges");
        TapItem(Data.activeChallenges[0], "CliamReward");
        TapItem(Data.activeChallenges[1], "CliamReward");
        Assert.False(Screen.buttonOpenBox.activeSelf);
        Data.activeChallenges[2].completed = true;
        TapItem(Data.activeChallenges[2], "CliamReward");
        Assert.True(Screen.buttonOpenBox.activeSelf);

        // Counts every copy of every board and skater, each duplicate plus one if unlocked, so an
        // item prize raises the total by exactly one.
        Func<int> owned = () => Data.boards.Sum(b => b.duplicates + (b.unlocked ? 1 : 0)) + Data.characters.Sum(c => c.duplicates + (c.unlocked ? 1 : 0));
        int coins = game.coinsCount, gems = game.goldCount, items = owned();
        Tap("UIChallenges.ButtonOpenBox");
        Assert.False(Screen.buttonOpenBox.activeSelf);
        // 65 frames let the chest finish opening before the prize and the claimed flag are
        // checked.
        Engine.Step(65);
        Assert.True(game.challengesClaimed);
        Assert.True(Screen.UIPrize.activeSelf);
        // One prize: a board or a skater (new or a duplicate), 25-75 coins or 1-2 gems.
        Assert.True(owned() == items + 1 ? game.coinsCount == coins && game.goldCount == gems
            : owned() == items && (game.coinsCount - coins is >= 25 and <= 75 && game.goldCount == gems || game.goldCount - gems is 1 or 2 && game.coinsCount == coins));
        Assert.True(Received("daily_mission_bonus_reward"));

        Tap("UIChallengePrizeDialogue.ButtonManage");
        Tap("UIChallengePrizeDialogue.Close");
        Assert.False(Screen.UIPrize.activeSelf);
        // After the dialog closes, the claimed flag and both balances are found in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("challengesClaimed"));
        Assert.Equal(game.coinsCount, PlayerPrefs.GetInt("coinsCount"));
        Assert.Equal(game.goldCount, PlayerPrefs.GetInt("goldCount"));
        // Leaving and reopening the screen shows the finished text without the chest button, so
        // the chest cannot be opened twice.
        Tap("GameUI.ChangeState MainMenu");
        Tap("GameUI.ChangeState Challenges");
        Assert.False(Screen.buttonOpenBox.activeSelf);
        Assert.Equal("Daily challenges complete", Screen.infoText.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANewSetComesWhenTheDayIsOverAtStartAndWhileTheScreenIsOpen()
    {
        BootPastTutorials(4);
        foreach (Data.Challenge challenge in Data.activeChallenges)
        {
            challenge.currentValue = 1;
            challenge.skipped = true;
        }
        GameState.Instance.challengesClaimed = true;
        // The game quits before the expiry is written, so the next boot reads this value.
        // challengesTime is stored as UTC ticks, here one minute in the past.
        Engine.Quit();
        PlayerPrefs.SetString("challengesTime", DateTime.UtcNow.AddMinutes(-1).Ticks.ToString());
        PlayerPrefs.Save();

        Boot();
        Assert.Equal(3, Data.activeChallenges.Count);
        // Renewal gives fresh challenges with no progress or skip, clears challengesClaimed and
        // turns the badge on.
        Assert.All(Data.activeChallenges, c => Assert.False(c.skipped || c.currentValue > 0));
        Assert.False(GameState.Instance.challengesClaimed);
        Assert.True(GameState.Instance.challengesBadgeOn);
        // The new expiry is a day after boot; the 0.1 h window allows for the time the boot took.
        Assert.InRange((GameState.Instance.challengesTime - DateTime.UtcNow).TotalHours, 23.9, 24);

        Tap("GameUI.ChangeState Challenges");
        Data.Challenge[] old = Data.activeChallenges.ToArray();
        // Expiring the time while the screen is open must swap the set within one frame and
        // refresh the items' titles.
        GameState.Instance.challengesTime = DateTime.UtcNow.AddSeconds(-1);
        Engine.Step();
        // No challenge of the new set equals any challenge in the saved old array.
        Assert.DoesNotContain(Data.activeChallenges, old.Contains);
        Assert.All(Data.activeChallenges, c => Assert.Equal(c.title, ItemOf(c).title.text));
        Assert.True(UI.UIChallengeNotification.activeSelf);
        Assert.Equal("New challenges now available", UI.challengeNotificationText.text);
        Assert.True(GameState.Instance.challengesTime > DateTime.UtcNow.AddHours(23.9));
        Assert.Empty(Engine.Errors);
    }
}

/// <summary>What the analytics server stand-in receives from the game.</summary>
public class GameAnalyticsTests : RunTest
{
    [Fact]
    public void TheEndOfARunSendsTheMatchAndTheCoinsItEarned()
    {
        BootPastTutorials(1);
        Tap("UIMainMenu.ButtonPlay");
        // Score, jumps and pickups are set on the rider just before the crash so the match and
        // currency events report them.
        Rider.score = 1850;
        Rider.jumpCount = 5;
        Rider.pickups = 3;
        Crash();
        // Only the key of duration is checked, since its value depends on how many frames the run
        // took.
        Assert.True(ChallengeTests.Received("match", "\"score\":1850", "\"jumps\":5", "\"save_me_count\":0", "\"duration\":"));
        Assert.True(ChallengeTests.Received("currency_flow", "\"flow\":\"earned\"", "\"currency\":\"coin\"", "\"amount\":6", "\"reason\":\"match_end\""));
    }

    [Fact]
    public void ACoinSpinWithTheServerDownKeepsItsEventsForTheUploadOnceItIsBack()
    {
        Boot();
        // 500 coins cover one 100-coin spin, which leaves 400.
        GameState.Instance.coinsCount = 500;
        Tap("GameUI.ChangeState Vending");
        // While the server is stopped the events cannot be sent, so they must be written to
        // Goliath.data under the persistent data path.
        Scene.Server.Stop();
        Tap("UIVending.ButtonSpin false");
        Assert.True(FramesUntil(() => UI.UIVending.GetComponent<UIVending>().UIPrize.activeSelf));
        Assert.Equal(400, GameState.Instance.coinsCount);
        string saved = Path.Combine(Application.persistentDataPath, "Goliath.data");
        // Polls until the file holds the spin's flow type and cost, proving the events reached
        // disk.
        Assert.True(FramesUntil(() => File.Exists(saved) && File.ReadAllText(saved).Contains("vending_coins") && File.ReadAllText(saved).Contains("\"cost\":100")));

        // The app goes to the background and comes back with the server up again.
        Engine.Pause(true);
        Scene.StartServices();
        // Resuming with the services running again is what must send the saved events.
        Engine.Pause(false);
        Assert.True(ChallengeTests.Received("virtual_currency_purchase", "\"currency_name\":\"coin\"", "\"currency_amount\":100", "\"product_id\":\"vending_coins\""));
        Assert.True(ChallengeTests.Received("currency_flow", "\"flow\":\"spent\"", "\"amount\":100", "\"reason\":\"vending_machine\""));
        Assert.True(ChallengeTests.Received("vending", "\"flow_type\":\"vending_coins\"", "\"currency\":\"coin\"", "\"cost\":100"));
        Assert.Empty(Engine.Errors);
    }
}
