/*
 * Drives the skater, board, trick and map screens with simulated touches and named taps on the
 * booted game. Each test checks both the in-memory Data records and the values written to
 * PlayerPrefs or EncryptedPlayerPrefs. Training and upgrades follow one pattern: a coin start that
 * is refused when short, a gem finish that is refused when short, and a video that completes a
 * level-1 step at once. Two tests quit and reboot to show that a selection or an expired timer
 * outlives the session. Most tests end by asserting that the engine logged no errors.
 */
using System;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>The skater, board, trick and map screens: equipping, training and upgrades, naming,
/// trick selection and locations.</summary>
public class SkaterBoardTests : RunTest
{
    /// <summary>Drags a carousel to the left by `pixels` at mid-screen, holds still so it does not
    /// coast, and lets go (touch down, touch down further on, touch up).</summary>
    static void Drag(float pixels)
    {
        Engine.Touch(true, 540f, 960f);
        Engine.Step();
        Engine.Touch(true, 540f - pixels, 960f);
        // Two frames at the far point with no further movement leave the drag with no speed before
        // the release.
        Engine.Step(2);
        Engine.Touch(false, 540f - pixels, 960f);
        // Sixty frames let the carousel settle before the next touch lands on the centred item.
        Engine.Step(60);
    }

    [Fact]
    public void ATappedUnlockedSkaterOrBoardRidesAndStaysEquippedALockedOneIsNotEquipped()
    {
        BootPastTutorials(1);
        Data data = GameState.Instance.data;
        // Will and the Tuxedo board, next to the first ones in their carousels, won at the vending machine.
        data.GetCharacter(1).unlocked = data.GetBoard(1).unlocked = true;

        Tap("GameUI.ChangeState Character");
        // One 300-pixel drag centres the second skater, id 1. The tap selects that skater and
        // swaps in its model.
        Drag(300f);
        TouchAt(540f, 960f);
        Assert.Equal(1, data.selectedCharacterId);
        Assert.Equal("CharM02(Clone)", Rider.character.name);
        // The second drag centres the next skater, which is locked, so the tap leaves id 1
        // selected.
        Drag(300f);
        TouchAt(540f, 960f);
        Assert.Equal(1, data.selectedCharacterId);

        Tap("GameUI.ChangeState Board");
        // The board carousel needs a 270-pixel drag to reach its second item.
        Drag(270f);
        TouchAt(540f, 960f);
        Assert.Equal(1, data.selectedBoardId);
        Assert.Equal("Board02(Clone)", Rider.boardModel.name);
        Drag(270f);
        TouchAt(540f, 960f);
        Assert.Equal(1, data.selectedBoardId);

        // The rider is rebuilt with both chosen models after the quit and reboot, which shows that
        // both selections were saved.
        Engine.Quit();
        Boot();
        Assert.Equal("CharM02(Clone)", Rider.character.name);
        Assert.Equal("Board02(Clone)", Rider.boardModel.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrainingIsPaidWithCoinsAndFinishedEarlyForGemsOrAVideoEachRefusedWhenShort()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Data.Character skater = game.data.GetCharacter(0);
        // Technique from level 3 costs 500 coins and 3 gems to finish early; earnings from level 1, a video.
        skater.technique = 3;
        skater.coincentration = 1;
        // 499 coins is one short of the 500 cost, so the start is refused with the
        // not-enough-coins dialog.
        game.coinsCount = 499;
        Tap("GameUI.ChangeState Character", "UICharacter.StartTraining 0");
        Assert.True(UI.UINotEnoughCoins.activeSelf);
        Assert.False(skater.trainingOn);

        // With 600 coins the start succeeds. The timer runs about 1800 seconds, and 600 − 500 =
        // 100 coins are saved at once.
        game.coinsCount = 600;
        Tap("UIDialogue@UINotEnoughCoins.Close", "UICharacter.StartTraining 0");
        Assert.True(skater.trainingOn);
        Assert.InRange((skater.trainingTime - DateTime.UtcNow).TotalSeconds, 1790, 1800);
        Assert.Equal(100, PlayerPrefs.GetInt("coinsCount"));

        // 2 gems is short of the 3 needed. With 4 gems the finish raises technique from 3 to 4 and
        // saves 4 − 3 = 1 gem.
        game.goldCount = 2;
        Tap("UICharacter.FinishTraining");
        Assert.True(UI.UINotEnoughGems.activeSelf);
        Assert.True(skater.trainingOn);
        game.goldCount = 4;
        Tap("UIDialogue@UINotEnoughGems.Close", "UICharacter.FinishTraining");
        Assert.Equal(4, skater.technique);
        Assert.False(skater.trainingOn);
        Assert.Equal(1, PlayerPrefs.GetInt("goldCount"));
        Assert.Equal("ACE style training complete", UI.trainingNotificationText.text);

        // Earnings at level 1 is paid with a video instead. Watching ad 4 completes the step with
        // no timer left running.
        Tap("UICharacter.StartTraining 1");
        Watch("GameState.ShowAd 4");
        Assert.Equal(2, skater.coincentration);
        Assert.False(skater.trainingOn);
        // The level is saved encrypted under ch0coincentration, with the skater id between the
        // prefix and the stat name.
        Assert.Equal(2, EncryptedPlayerPrefs.GetInt("ch0coincentration", 0));
        Assert.Equal("ACE earnings training complete", UI.trainingNotificationText.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnUpgradeIsPaidWithCoinsAndFinishedEarlyForGemsOrAVideoEachRefusedWhenShort()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Data.Board board = game.data.GetBoard(0);
        // Height from level 3 costs 500 coins and 3 gems to finish early; acceleration from level 1, a video.
        board.height = 3;
        board.acceleration = 1;
        // The same thresholds as the skater's training: 499 coins is refused, and 600 is accepted
        // and leaves 100.
        game.coinsCount = 499;
        Tap("GameUI.ChangeState Board", "UIBoard.StartUpgrade 0");
        Assert.True(UI.UINotEnoughCoins.activeSelf);
        Assert.False(board.trainingOn);

        game.coinsCount = 600;
        Tap("UIDialogue@UINotEnoughCoins.Close", "UIBoard.StartUpgrade 0");
        Assert.True(board.trainingOn);
        Assert.InRange((board.trainingTime - DateTime.UtcNow).TotalSeconds, 1790, 1800);
        Assert.Equal(100, PlayerPrefs.GetInt("coinsCount"));

        // 2 gems is refused. With 4 gems, height goes from 3 to 4 and 1 gem is left.
        game.goldCount = 2;
        Tap("UIBoard.FinishUpgrade");
        Assert.True(UI.UINotEnoughGems.activeSelf);
        Assert.True(board.trainingOn);
        game.goldCount = 4;
        Tap("UIDialogue@UINotEnoughGems.Close", "UIBoard.FinishUpgrade");
        Assert.Equal(4, board.height);
        Assert.False(board.trainingOn);
        Assert.Equal(1, PlayerPrefs.GetInt("goldCount"));
        Assert.Equal("STANDARD height upgrade complete", UI.trainingNotificationText.text);

        // The level-1 acceleration upgrade is paid with ad 5, completes at once and is saved as
        // bo0acceleration.
        Tap("UIBoard.StartUpgrade 1");
        Watch("GameState.ShowAd 5");
        Assert.Equal(2, board.acceleration);
        Assert.False(board.trainingOn);
        Assert.Equal(2, EncryptedPlayerPrefs.GetInt("bo0acceleration", 0));
        Assert.Equal("STANDARD acceleration upgrade complete", UI.trainingNotificationText.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ATrainingOrUpgradeWhoseTimeIsUpEndsWhileTheGameRunsAndAtTheNextStart()
    {
        BootPastTutorials(1);
        // 100 coins is enough to start technique training from level 0.
        GameState.Instance.coinsCount = 100;
        Tap("GameUI.ChangeState Character", "UICharacter.StartTraining 0");
        Data.Character skater = GameState.Instance.data.GetCharacter(0);
        // With the end time set to now, the next frame completes the training and shows its
        // notification.
        skater.trainingTime = DateTime.UtcNow;
        Engine.Step();
        Assert.Equal(1, skater.technique);
        Assert.False(skater.trainingOn);
        Assert.True(UI.UITrainingNotification.activeSelf);
        Assert.Equal("ACE style training complete", UI.trainingNotificationText.text);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("ch0technique", 0));

        Tap("GameUI.ChangeState Board", "UIBoard.StartUpgrade 0");
        Data.Board board = GameState.Instance.data.GetBoard(0);
        Assert.True(board.trainingOn);
        // The upgrade's time runs out while the game is closed.
        board.trainingTime = DateTime.UtcNow;
        // The boot itself finishes the expired upgrade, saves height 1 and sets the notification
        // text.
        Engine.Quit();
        Boot();
        // The reboot builds new Data objects, so the board is fetched again.
        board = GameState.Instance.data.GetBoard(0);
        Assert.Equal(1, board.height);
        Assert.False(board.trainingOn);
        Assert.Equal("STANDARD height upgrade complete", UI.trainingNotificationText.text);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("bo0height", 0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheUpgradeTutorialLeadsToASpareCopyOnceAndItsFirstUpgradeEndsIt()
    {
        Boot();
        GameState game = GameState.Instance;
        Data.Character skater = game.data.GetCharacter(0);
        Data.Board board = game.data.GetBoard(0);
        // With a spare copy of each, both screens open with their tutorial panel and without the
        // currency bar.
        skater.duplicates = board.duplicates = 1;
        UICharacter skaters = UI.UICharacter.GetComponent<UICharacter>();
        UIBoard boards = UI.UIBoard.GetComponent<UIBoard>();

        Tap("GameUI.ChangeState Character");
        Assert.True(skaters.ftuePanel.activeSelf);
        Assert.False(UI.UICurrency.activeSelf);
        Tap("GameUI.ChangeState Board");
        Assert.True(boards.ftuePanel.activeSelf);
        Assert.False(UI.UICurrency.activeSelf);

        // The first upgrade is paid with the board's spare copy. It also ends the tutorial and
        // saves that at once, so the skater screen no longer shows its panel either.
        Tap("UIBoard.StartUpgrade 0");
        Assert.False(boards.ftuePanel.activeSelf);
        Assert.True(UI.UICurrency.activeSelf);
        Assert.True(board.trainingOn);
        Assert.Equal(0, board.duplicates);
        Assert.Equal(1, PlayerPrefs.GetInt("upgradeTutorialComplete"));

        // The skater's spare copy pays for its training, with the tutorial no longer shown.
        Tap("GameUI.ChangeState Character");
        Assert.False(skaters.ftuePanel.activeSelf);
        Assert.True(UI.UICurrency.activeSelf);
        Tap("UICharacter.StartTraining 0");
        Assert.True(skater.trainingOn);
        Assert.Equal(0, skater.duplicates);
        // Coins stay at 0, because the training was paid with the spare copy.
        Assert.Equal(0, game.coinsCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANamedSkaterShowsItsNewName()
    {
        Boot();
        UICharacter skaters = UI.UICharacter.GetComponent<UICharacter>();
        Tap("GameUI.ChangeState Character", "UICharacter.ButtonSetName");
        Assert.True(skaters.UISetName.activeSelf);

        // The text is written straight into the input field. After Save and Close, one more frame
        // passes before the dialog is inactive.
        skaters.nameInputField.text = "Zed";
        Tap("UICharacter.ButtonSaveName", "UIDialogue@UISetName.Close");
        Engine.Step();
        Assert.False(skaters.UISetName.activeSelf);
        Assert.Equal("Zed", GameState.Instance.data.GetCharacter(0).name);
        Assert.Equal("Zed", skaters.itemNameText.text);
    }

    [Fact]
    public void ATrickSwitchedOffInItsCarouselHasNoButtonInTheRunAndOnAgainHasOne()
    {
        BootPastTutorials(1);
        // Method Air, next to the first trick in the carousel, won at the vending machine.
        Data.Trick trick = GameState.Instance.data.tricks[1];
        trick.unlocked = trick.activated = true;
        UIGame game = UI.UIGame.GetComponent<UIGame>();

        Tap("GameUI.ChangeState Trick");
        Drag(300f);
        // The toggle switches off trick 1, the one centred by the drag. A new run is then started
        // so that the trick buttons are rebuilt.
        Tap("UITrick.ActivateTrickToggle", "GameUI.ChangeState MainMenu", "UIMainMenu.ButtonPlay");
        Assert.False(trick.activated);
        // While the trick is off, the run has no visible button in slot 1.
        Assert.False(game.trickButtons[1].activeSelf);

        // The carousel is not dragged again, so the second toggle acts on trick 1 and switches it
        // back on.
        Tap("UIGame.ExitButton", "GameUI.ChangeState MainMenu", "GameUI.ChangeState Trick");
        Tap("UITrick.ActivateTrickToggle", "GameUI.ChangeState MainMenu", "UIMainMenu.ButtonPlay");
        Assert.True(game.trickButtons[1].activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PickingAnUnlockedLocationRebuildsTheEnvironmentAndResetsTheRiderALockedOneGoesToPurchase()
    {
        BootPastTutorials(1);
        GameState game = GameState.Instance;
        Data.Location won = game.data.locations[1];
        won.unlocked = true;
        GameObject first = game.environment;
        // The rider is moved away and marked not waiting, so the later asserts show that changing
        // location resets both.
        Rider.waiting = false;
        Rider.transform.position = new Vector3(50f, 50f, 0f);

        Tap("GameUI.ChangeState Map", "UIMap.ViewLocation 1", "UIMap.ButtonSelect");
        Engine.Step();
        Assert.Equal(won.id, game.data.selectedLocationId);
        // Unity's == reports a destroyed object as null, so the old environment was destroyed.
        Assert.True(first == null);
        Assert.Equal(won.prefab_name + "(Clone)", game.environment.name);
        // The rider is wired to the ramp inside the new environment.
        Assert.Same(game.environment.GetComponentInChildren<Ramp>(), Rider.ramp);
        Assert.True(Rider.waiting);
        Assert.NotEqual(new Vector3(50f, 50f, 0f), Rider.transform.position);
        Assert.Equal(won.id, EncryptedPlayerPrefs.GetInt("selectedLocationId", 0));

        // Location 2 is locked. Select leads to Buy, which opens the purchase dialog and leaves
        // both the selection and the lock unchanged.
        Tap("UIMap.ViewLocation 2", "UIMap.ButtonSelect", "UIMap.ButtonBuy");
        Engine.Step(2);
        Assert.Equal(won.id, game.data.selectedLocationId);
        Assert.False(game.data.locations[2].unlocked);
        Assert.True(UI.UIPurchase.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
