/*
 * Boots the game scene through the Stubs engine and checks what a launch gives: the main menu,
 * progress kept across a quit, a billboard's facing, the navigation rules, music volume per
 * screen, notifications, button feedback, the sound pool and one data rule. SceneTest starts the
 * services in its constructor and stops them in Dispose after quitting the engine, so every test
 * gets fresh services. Boot must run before anything reads GameState.Instance. Tests then call UI
 * methods directly or through Program.Run, advance frames with Engine.Step and assert on GameState
 * and the screens' active flags.
 */
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Tests that start the game the way the Player does.</summary>
public abstract class SceneTest : TestScene
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts its own services here and
    /// Dispose stops them again.
    /// </summary>
    protected SceneTest() { Scene.StartServices(); }

    /// <summary>
    /// Loads the scene and waits until the analytics session of this launch has started. Events of an
    /// earlier session still queued go first, in a package of their own, and packages are 5 s apart.
    /// </summary>
    protected static void Boot()
    {
        // Counting the init events already received lets Boot serve a second launch in the same
        // test. It waits for the count to rise, so a restart does not return early on the previous
        // session's event.
        int started = Scene.Server.Events.Count(e => e.Type == "init");
        Scene.Load();
        // The large frame limit covers the 5 s wait when an earlier session's package is sent
        // first; a false result fails the assert.
        Assert.True(FramesUntil(() => Scene.Server.Events.Count(e => e.Type == "init") > started, 20000));
    }

    /// <summary>
    /// Read through GameState.Instance on every access, so it follows the instance made by the
    /// latest Boot and is never one captured before a restart.
    /// </summary>
    protected static GameUI UI { get { return GameState.Instance.gameUI; } }

    /// <summary>The clips the sound pool is playing now.</summary>
    protected static List<AudioClip> Playing()
    {
        // Looks at every pooled sfx object and keeps the clips of sources playing now; a clip
        // playing in two slots appears twice.
        return SoundManager.Instance.sfxs.Select(s => s.GetComponent<AudioSource>()).Where(a => a.isPlaying).Select(a => a.clip).ToList();
    }

    /// <summary>
    /// Teardown runs in reverse of setup: the running game quits first, then the services started
    /// in the constructor are stopped, then TestScene's own disposal runs.
    /// </summary>
    public override void Dispose()
    {
        Engine.Quit();
        Scene.StopServices();
        base.Dispose();
    }
}

public class BootTests : SceneTest
{
    [Fact]
    public void TheSceneBootsToTheMainMenuWithTheLoadingScreenHidden()
    {
        Boot();

        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Assert.False(UI.UILoadingScreen.activeSelf);
        Assert.True(UI.UIMainMenu.activeSelf);
        Assert.True(UI.UICurrency.activeSelf);
        Assert.NotNull(GameState.Instance.environment);
        Assert.NotNull(GameState.Instance.board.ramp);
        Assert.Empty(Engine.Errors);
        // The client_init event must carry the userId the game holds, which ties the server's
        // events to this player.
        Assert.Contains(Scene.Server.Events, e => e.Type == "client_init" && e.UserId == GameState.Instance.userId);
        Assert.Contains(Scene.Server.Events, e => e.Type == "session");
    }

    [Fact]
    public void ProgressAndSettingsSurviveARestart()
    {
        Boot();
        GameState.Instance.coinsCount = 1234;
        GameState.Instance.data.GetLocation(0).highscore = 777;
        // Music is flipped through the settings button so that whatever the button saves is
        // covered. The result is captured afterwards because the starting value may be on or off.
        Program.Run("tap UISettings.ButtonMusic");
        bool music = GameState.Instance.musicOn;
        // Quit followed by Boot reloads the scene while the services keep running, so the values
        // checked next can only come from what the game persisted.
        Engine.Quit();

        Boot();
        Assert.Equal(1234, GameState.Instance.coinsCount);
        Assert.Equal(777, GameState.Instance.data.GetLocation(0).highscore);
        Assert.Equal(music, GameState.Instance.musicOn);
    }

    [Fact]
    public void AFloatingLabelTurnsItsFaceAwayFromTheCameraSoItsTextReadsForwards()
    {
        Boot();
        Camera camera = Camera.main;
        // A camera both tilted and turned makes the facing check depend on the actual camera
        // rotation.
        camera.transform.rotation = Quaternion.Euler(20f, 30f, 0f);
        // The label sits under a blank holder, so it has a parent transform as a label in the
        // scene would.
        CameraFacingBillboard label = Engine.Blank("label", Engine.Blank("holder", null).transform).AddComponent<CameraFacingBillboard>();
        label.m_Camera = camera;
        Engine.Step();
        // The label's forward must point almost the same way as the camera's (a dot product above
        // 0.99, under about 8 degrees apart). Its front then faces away from the camera and the
        // text is not mirrored.
        Assert.True(Vector3.Dot(label.transform.rotation * Vector3.forward, camera.transform.rotation * Vector3.forward) > 0.99f);
    }
}

public class NavigationTests : SceneTest
{
    [Fact]
    public void OnlyTheAllowedMovesHappenAndBackReturnsToThePreviousScreen()
    {
        Boot();
        // Other cannot be entered from the main menu; the request is ignored and the state stays
        // MainMenu.
        UI.ChangeState(gameState.Other);
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);

        // Settings takes over the whole screen, so the menu, the currency bar and the deck are
        // hidden.
        UI.ChangeState(gameState.Settings);
        Assert.True(UI.UISettings.activeSelf);
        Assert.False(UI.UIMainMenu.activeSelf);
        Assert.False(UI.UICurrency.activeSelf);
        Assert.False(UI.UIDeck.activeSelf);

        UI.ChangeState(gameState.Store);
        // Back from the store returns to the screen it was opened from, here Settings and not the
        // main menu.
        UI.UIStore.GetComponent<UIStore>().ButtonBack();
        Assert.Equal(gameState.Settings, GameState.currentGameState);

        UI.ChangeState(gameState.Other);
        // Other opened from Settings goes back there and deactivates itself.
        UI.UIOther.GetComponent<UIOther>().ButtonBack();
        Assert.Equal(gameState.Settings, GameState.currentGameState);
        Assert.False(UI.UIOther.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScreensDuringARunKeepTheMusicLowAndTheMenusPlayItFull()
    {
        Boot();
        AudioSource music = GameState.Instance.GetComponent<AudioSource>();
        // 120 frames pass before the read, so a volume that changes over time has settled; the
        // third argument compares to two decimals.
        Engine.Step(120);
        Assert.Equal(1f, music.volume, 2);

        UI.ChangeState(gameState.Vending);
        Engine.Step(120);
        // A screen reached during a run, here Vending, lowers the music to a quarter while the
        // currency bar stays up.
        Assert.Equal(0.25f, music.volume, 2);
        Assert.True(UI.UICurrency.activeSelf);
    }

    [Fact]
    public void ANotificationShowsItsTextForAFewSecondsAndTheCurrencyBarShowsTheCounts()
    {
        Boot();
        // With these arguments the shown text is the second argument followed by "style training
        // complete".
        UI.ShowTrainingFinishedNotification("style complete", "MARK");
        Assert.True(UI.UITrainingNotification.activeSelf);
        Assert.Equal("MARK style training complete", UI.trainingNotificationText.text);
        // Four seconds at 60 frames each; by then the notification must have hidden itself.
        Engine.Step(60 * 4);
        Assert.False(UI.UITrainingNotification.activeSelf);

        GameState.Instance.coinsCount = 55;
        GameState.Instance.goldCount = 7;
        UICurrency currency = UI.UICurrency.GetComponent<UICurrency>();
        // The counts were written straight to GameState, so Refresh is called to copy them into
        // the texts. The gold count shows in the field named gemsText.
        currency.Refresh();
        Assert.Equal("55", currency.coinsText.text);
        Assert.Equal("7", currency.gemsText.text);
    }

    [Fact]
    public void ButtonsGiveATapSoundAndASquash()
    {
        Boot();
        GameObject button = Engine.Blank("button", UI.UIMainMenu.transform);
        button.AddComponent<ButtonAddSfx>();
        button.AddComponent<ButtonSquash>();
        // One frame lets the added components start, so the EventTrigger queried below exists.
        Engine.Step();

        // Only PointerDown entries are invoked, each with a blank pointer event on the current
        // EventSystem, which stands for the press without any input module.
        foreach (EventTrigger.Entry entry in button.GetComponent<EventTrigger>().triggers.Where(e => e.eventID == EventTriggerType.PointerDown))
            entry.callback.Invoke(new PointerEventData(EventSystem.current));
        // Three frames let the tap sound start and the squash scale the button above 1 on x.
        Engine.Step(3);

        Assert.Contains(SoundManager.Instance.sfx_tapButton, Playing());
        Assert.True(button.transform.localScale.x > 1f);
    }

    [Fact]
    public void ASoundPlayedAtALowPitchKeepsItsSlotUntilItEnds()
    {
        Boot();
        AudioSource source = SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, Vector3.zero, 0.7f, 1f);
        // After 75 frames the clip must still be playing in its pool slot. By 30 frames later its
        // pooled object has been deactivated, which frees the slot.
        Engine.Step(75);
        Assert.Contains(SoundManager.Instance.sfx_tapButton, Playing());
        Engine.Step(30);
        Assert.False(source.gameObject.activeSelf);
    }

    [Fact]
    public void TheEndOfAPerformanceBoostIsAnnouncedWithItsOwnSound()
    {
        Boot();
        // Half a second remains on the boost; 40 frames, about 0.67 s at 60 frames per second, run
        // past the end, and the timer must then read exactly 0.
        GameState.Instance.performanceBoostTimer = 0.5f;
        Engine.Step(40);

        Assert.Equal(0f, GameState.Instance.performanceBoostTimer);
        Assert.True(UI.UIBoostNotification.activeSelf);
        Assert.Contains(SoundManager.Instance.sfx_statBoost_ended, Playing());
        // Only the ended sound may play; the engaged sound must not, so the expiry is not taken
        // for a new boost.
        Assert.DoesNotContain(SoundManager.Instance.sfx_statBoost_engaged, Playing());
    }
}

public class DataRulesTests : SceneTest
{
    [Fact]
    public void ACheapSpinOffersOneOfTheFirstPrizeLocationsWhateverThePrizeOrder()
    {
        Boot();
        // 333 is an arbitrary prize order; a cheap spin must draw from locations 1, 2 and 4
        // whatever this value is.
        GameState.Instance.prizesOrder = 333;
        Data data = GameState.Instance.data;
        string[] firstPrizes = { data.GetLocation(1).iap_id, data.GetLocation(2).iap_id, data.GetLocation(4).iap_id };

        // Ten draws make it unlikely that a wrong rule passes by luck.
        for (int i = 0; i < 10; i++)
            Assert.Contains(GameState.Instance.data.GetRandomLockedLocation(), firstPrizes);
    }
}
