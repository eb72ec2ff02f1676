using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

public class BootTests : TestScene
{
    public BootTests() { Scene.StartServices(); }

    public override void Dispose()
    {
        Engine.Quit();
        Scene.StopServices();
        base.Dispose();
    }

    /// <summary>Loads the scene and waits until the analytics session of this launch has started.</summary>
    static void Boot()
    {
        int started = Scene.Server.Events.Count(e => e.Type == "init");
        Scene.Load();
        Assert.True(FramesUntil(() => Scene.Server.Events.Count(e => e.Type == "init") > started));
    }

    [Fact]
    public void TheSceneBootsToTheMainMenuWithTheLoadingScreenHidden()
    {
        Boot();

        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Assert.False(GameState.Instance.gameUI.UILoadingScreen.activeSelf);
        Assert.True(GameState.Instance.gameUI.UIMainMenu.activeSelf);
        Assert.True(GameState.Instance.gameUI.UICurrency.activeSelf);
        Assert.NotNull(GameState.Instance.environment);
        Assert.NotNull(GameState.Instance.board.ramp);
        Assert.Empty(Engine.Errors);
        Assert.Contains(Scene.Server.Events, e => e.Type == "client_init" && e.UserId == GameState.Instance.userId);
        Assert.Contains(Scene.Server.Events, e => e.Type == "session");
    }

    [Fact]
    public void ProgressAndSettingsSurviveARestart()
    {
        Boot();
        GameState.Instance.coinsCount = 1234;
        GameState.Instance.data.GetLocation(0).highscore = 777;
        Program.Run("tap UISettings.ButtonMusic");
        bool music = GameState.Instance.musicOn;
        Engine.Quit();

        Boot();
        Assert.Equal(1234, GameState.Instance.coinsCount);
        Assert.Equal(777, GameState.Instance.data.GetLocation(0).highscore);
        Assert.Equal(music, GameState.Instance.musicOn);
    }
}
