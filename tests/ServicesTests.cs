/*
 * Redirects the console into a synchronized string writer for the whole test, so the game's log
 * can be searched by the assertions. Sign-in, leaderboard rank and server events arrive over
 * several frames, so most of these checks poll with FramesUntil instead of stepping a fixed count.
 * The newsfeed test points the game at a file through an environment variable before Boot. Dispose
 * undoes the console redirection and the variable before the base class resets the engine and
 * deletes the data folder.
 */
using System;
using System.IO;
using System.Linq;
using SA.Android.GMS.Auth;
using Stubs;
using Xunit;

/// <summary>The outside services the game reaches: Play Games, the newsfeed, company pages, rating and sharing.</summary>
public class ServicesTests : SceneTest
{
    /// <summary>
    /// Kept so that Dispose can put the real console back; otherwise later tests would keep logging
    /// into this instance's writer.
    /// </summary>
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter log;

    public ServicesTests()
    {
        // The synchronized wrapper serializes writes from the game against the snapshot taken in
        // Log.
        log = TextWriter.Synchronized(output);
        Console.SetOut(log);
    }

    /// <summary>What the game has logged so far.</summary>
    string Log()
    {
        // Locking on the wrapper itself keeps a snapshot from catching a half-written line.
        lock (log)
            return output.ToString();
    }

    [Fact]
    public void PlayGamesSignsInRanksTheNewBestAndShowsTheLeaderboardAndTheAchievementsEarned()
    {
        Boot();
        Assert.True(FramesUntil(() => AN_GoogleSignIn.GetLastSignedInAccount() != null));
        // The two extra frames give the game time to act on the sign-in before the rank is checked
        // as still 0.
        Engine.Step(2);
        Assert.Equal(0, GameState.Instance.localPlayerRank);

        // The completed tutorial earns achievement_tutorial. At 50 games the run stays below the
        // 100-game achievement, which unlocks only after gamesPlayed becomes 100 and
        // CheckAchievements runs again.
        GameState.Instance.tutorialComplete = true;
        GameState.Instance.gamesPlayed = 50;
        GameState.Instance.board.score = 1500;
        GameState.Instance.board.Crash();
        Assert.True(FramesUntil(() => GameState.currentGameState == gameState.GameOver));

        Program.Run("tap UIMainMenu.ButtonLeaderboards");
        Assert.True(FramesUntil(() => Log().Contains("page shown: leaderboard YOUR_LEADERBOARD_ID (best score 1500)")));
        // The rank becomes 1 only after the leaderboard page has shown the 1500 best.
        Assert.True(FramesUntil(() => GameState.Instance.localPlayerRank == 1));
        UI.ChangeState(gameState.MainMenu);
        // Back at the menu, the new rank is shown with a leading #.
        Assert.Equal("#1", UI.UIMainMenu.GetComponent<UIMainMenu>().leaderboardsPositionText.text);

        UI.ChangeState(gameState.Settings);
        Program.Run("tap UISettings.ButtonGoogleAchievements");
        Assert.True(FramesUntil(() => Log().Contains("page shown: achievements (unlocked: achievement_tutorial)")));
        GameState.Instance.gamesPlayed = 100;
        GameState.Instance.CheckAchievements();
        Program.Run("tap UISettings.ButtonGoogleAchievements");
        Assert.True(FramesUntil(() => Log().Contains("page shown: achievements (unlocked: achievement_tutorial, achievement_100_games)")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheNewsFileGivesTheUnreadCountUrgentNewsAtTheMenuAndTheBoardMarksThemRead()
    {
        Directory.CreateDirectory(dataPath);
        string news = Path.Combine(dataPath, "news.txt");
        // Four lines make three news items, because the blank line is skipped, and the leading !
        // marks the one urgent item. At boot only the urgent item is shown, which leaves the other
        // two counted as unread.
        File.WriteAllLines(news, new[] { "! Server maintenance tonight", "New board in the store", "", "Weekend challenge" });
        // Set before Boot so that the game reads this file.
        Environment.SetEnvironmentVariable("NEWSFEED_PATH", news);
        Boot();
        UIMainMenu menu = UI.UIMainMenu.GetComponent<UIMainMenu>();
        Assert.Contains("Newsfeed board: 1 news" + Environment.NewLine + "  [urgent] Server maintenance tonight", Log());
        Assert.True(menu.newsCountHolder.activeSelf);
        Assert.Equal("2", menu.newsCountText.text);

        // Opening the board lists all three items and marks them read.
        Program.Run("tap UIMainMenu.ButtonNewsfeed");
        Assert.Contains("Newsfeed board: 3 news", Log());
        Assert.Contains("  Weekend challenge", Log());
        // Leaving and re-entering the menu refreshes the badge, which is now hidden.
        UI.ChangeState(gameState.Settings);
        UI.ChangeState(gameState.MainMenu);
        Assert.False(menu.newsCountHolder.activeSelf);
    }

    [Fact]
    public void TheMenuTheRatePromptAndThePrivacyDialogueOpenTheCompanyPages()
    {
        Boot();
        // Each tap opens one company page: More games, then customer support from the rate
        // prompt's Not really, then the privacy policy from the dialogue opened with the source
        // settings_popup.
        Program.Run("tap UIMainMenu.ButtonMoreGamesTest");
        Program.Run("tap UIRateUs.ButtonNotReally");
        UI.ShowGDPRDialogue("settings_popup");
        Program.Run("tap UIGDPR.PrivacyPolicy");

        Assert.Contains("OpenURL: " + CompanyInfoManager.MoreGamesUrl, Log());
        Assert.Contains("OpenURL: " + CompanyInfoManager.CustomerSupportUrl, Log());
        Assert.Contains("OpenURL: " + CompanyInfoManager.PrivacyPolicyUrl, Log());
        // The consent event reaches the server a few frames later and carries the dialogue's
        // source.
        Assert.True(FramesUntil(() => Scene.Server.Events.Any(e => e.Type == "privacy_policy_consent" && e.Json.Contains("\"privacy_policy\"") && e.Json.Contains("settings_popup"))));
    }

    [Fact]
    public void TheRatePromptShowsWhenEligibleADismissalDelaysItAndRateNowOpensTheStore()
    {
        Boot();
        GameState state = GameState.Instance;
        state.gamesPlayed = 9;
        state.prizesWonCount = 1;
        state.gamesSinceLastInterstitital = 2;
        // At 9 games played the prompt stays hidden; at 10, with the other counters unchanged, it
        // shows.
        UI.ShowRateUsDialogue();
        Assert.False(UI.UIRateUs.activeSelf);

        state.gamesPlayed = 10;
        UI.ShowRateUsDialogue();
        Assert.True(UI.UIRateUs.activeSelf);
        Program.Run("tap UIRateUs.ButtonClose");
        Assert.False(UI.UIRateUs.activeSelf);

        // Rebooting reloads the saved state. The close counted one dismissal and pushed the next
        // prompt about three days out, so the prompt stays hidden.
        Boot();
        state = GameState.Instance;
        state.gamesSinceLastInterstitital = 2;
        Assert.Equal(1, state.ratingDismissedCount);
        Assert.True(state.ratingDate > DateTime.UtcNow.AddDays(2.9));
        UI.ShowRateUsDialogue();
        Assert.False(UI.UIRateUs.activeSelf);

        // Moving the date into the past makes the prompt eligible again. Yes, then Rate now, marks
        // the game rated, closes the prompt and opens the store page.
        state.ratingDate = DateTime.UtcNow.AddSeconds(-1);
        UI.ShowRateUsDialogue();
        Program.Run("tap UIRateUs.ButtonYes");
        Program.Run("tap UIRateUs.ButtonRateNow");
        Assert.True(state.rated);
        Assert.False(UI.UIRateUs.activeSelf);
        Assert.Contains("OpenURL: market://details?id=com.example.topskater", Log());
    }

    [Fact]
    public void TheSharePromptShowsWhenEligibleASentShareIsSavedAndClosingCountsADismissal()
    {
        Boot();
        GameState state = GameState.Instance;
        state.gamesPlayed = 10;
        state.prizesWonCount = 1;
        // With the same counts the share prompt stays hidden until rated is true.
        UI.ShowWhatsAppShareDialogue();
        Assert.False(UI.UIShare.activeSelf);

        state.rated = true;
        UI.ShowWhatsAppShareDialogue();
        Assert.True(UI.UIShare.activeSelf);
        // Closing counts one dismissal and delays the next offer by about three days, the same as
        // the rate prompt.
        Program.Run("tap UIShare.ButtonClose");
        Assert.Equal(1, state.sharingDismissedCount);
        Assert.True(state.sharingDate > DateTime.UtcNow.AddDays(2.9));

        // Both sharingShown and the date are reset so the prompt can show a second time in this
        // session.
        state.sharingShown = false;
        state.sharingDate = DateTime.UtcNow.AddSeconds(-1);
        UI.ShowWhatsAppShareDialogue();
        Program.Run("tap UIShare.ButtonShare");
        Assert.False(UI.UIShare.activeSelf);
        Assert.Contains("WhatsApp share sent: Flip Skater: ", Log());
        // A sent share does not add to the dismissal count.
        Assert.Equal(1, state.sharingDismissedCount);

        // After the reboot the saved shared flag keeps the prompt from showing at all.
        Boot();
        Assert.True(GameState.Instance.shared);
        UI.ShowWhatsAppShareDialogue();
        Assert.False(UI.UIShare.activeSelf);
    }

    public override void Dispose()
    {
        // Must run before base.Dispose so that nothing logged during the reset lands in this
        // test's writer.
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("NEWSFEED_PATH", null);
        base.Dispose();
    }
}
