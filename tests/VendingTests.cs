/*
 * Drives the vending machine with named taps and frame steps, and reads its state through the
 * Vending and Prize helpers. Spun waits out each spin's reels. SpinAgain replays the Spin again
 * button's listeners in their order, so repeated spins in one test take the same path as a
 * player's taps. Tests fix Game.prizesOrder or the win count before spinning, so the prizes are
 * known in advance. They then check unlocks, coin and gem spending, the rising spin price and
 * which buttons the prize dialog offers.
 */
using System;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>Tests of the vending machine: its tutorial on the results, the spins and the prize dialog.</summary>
public class VendingTests : MenuTest
{
    /// <summary>
    /// Looked up on each access, so both helpers follow the current UI objects.
    /// </summary>
    static UIVending Vending { get { return UI.UIVending.GetComponent<UIVending>(); } }

    static UIPrizeDialogue Prize { get { return Vending.UIPrize.GetComponent<UIPrizeDialogue>(); } }

    /// <summary>Waits out the reels until the prize dialog is up, and the frame after it.</summary>
    static void Spun()
    {
        // The dialog must not already be up; otherwise a leftover dialog would satisfy the wait at
        // once.
        Assert.False(Vending.UIPrize.activeSelf);
        Assert.True(FramesUntil(() => Vending.UIPrize.activeSelf));
        Engine.Step();
    }

    /// <summary>The prize dialog's Spin again button, as its listeners in order.</summary>
    static void SpinAgain()
    {
        Tap("UIPrizeDialogue.ButtonSpinAgain");
        Tap("UIPrizeDialogue.Close");
        // false selects a paid spin; true, as used elsewhere, is the free daily spin.
        Tap("UIVending.ButtonSpin false");
    }

    [Fact]
    public void TheResultsLeadANewPlayerToTheVendingMachineUntilItsButtonIsUsed()
    {
        Boot();
        UIGameOver results = UI.UIGameOver.GetComponent<UIGameOver>();
        // For a new player the results screen hides the currency bar and the deck and points at
        // the machine. The pointer's text appears only after 60 frames.
        UI.ChangeState(gameState.GameOver);
        Assert.False(UI.UICurrency.activeSelf);
        Assert.False(UI.UIDeck.activeSelf);
        Assert.True(results.vendingTutorial[0].activeSelf);
        Assert.False(results.vendingTutorialText.activeSelf);
        Engine.Step(60);
        Assert.True(results.vendingTutorialText.activeSelf);

        // Tapping the results' vending button and entering the machine is what marks the tutorial
        // complete.
        Tap("UIGameOver.ButtonVending");
        Tap("GameUI.ChangeState Vending");
        Assert.True(Game.vendingTutorialComplete);
        Tap("UIVending.ButtonBack");
        // Back returns to the results after the transition frames. The currency bar and deck are
        // back, the pointer is gone and the flag is saved.
        Engine.Step(60);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.True(UI.UICurrency.activeSelf);
        Assert.True(UI.UIDeck.activeSelf);
        Assert.False(results.vendingTutorial[0].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("vendingTutorialComplete"));
    }

    [Fact]
    public void TheFreeSpinGivesTheFirstScriptedPrizeAndADayLaterCoinsThatCloseSaves()
    {
        Boot();
        // The prize order is fixed before entering the machine, so the first free spin's prize is
        // known.
        Game.prizesOrder = 213;
        UI.ChangeState(gameState.Vending);
        Assert.True(Vending.buttonFreeSpin.activeSelf);
        Assert.False(Vending.buttonSpin.activeSelf);
        Assert.Equal("Claim your free daily prize", Vending.freeSpinInfoText.text);

        Tap("UIVending.ButtonSpin true");
        Engine.Step();
        // While the reels turn, free spin, back and the currency bar are all hidden.
        Assert.False(Vending.buttonFreeSpin.activeSelf || Vending.buttonBack.activeSelf || UI.UICurrency.activeSelf);
        // Android Back does not leave the machine while it spins.
        Program.Run("key Escape");
        Engine.Step();
        Assert.Equal(gameState.Vending, GameState.currentGameState);
        Spun();
        Data.Character skater = Game.data.GetCharacter("flipskater.iap.character02");
        Assert.True(skater.unlocked);
        Assert.Equal(skater.name, Prize.prizeNameText.text);
        Assert.Equal("You have received new character", Prize.prizeTypeText.text);
        // A free spin costs nothing and is not counted in spinCount. The next one is about 24
        // hours away.
        Assert.Equal(0, Game.spinCount);
        Assert.Equal(0, Game.coinsCount);
        Assert.InRange((Game.freeSpinTime - DateTime.UtcNow).TotalHours, 23.9, 24);
        Assert.True(Vending.buttonSpin.activeSelf && Vending.buttonBack.activeSelf && UI.UICurrency.activeSelf);
        Assert.False(Vending.buttonFreeSpin.activeSelf);
        // Right after the spin, the countdown reads 23h 59m and some seconds.
        Assert.Matches("^Next free daily prize in 23h 59m [0-5][0-9]s$", Vending.freeSpinInfoText.text);

        Tap("UIPrizeDialogue.ButtonOK");
        Tap("UIPrizeDialogue.Close");
        // With freeSpinTime in the past, the free-spin button returns on the next frame.
        Game.freeSpinTime = DateTime.UtcNow.AddSeconds(-1);
        Engine.Step();
        Assert.True(Vending.buttonFreeSpin.activeSelf);
        Tap("UIVending.ButtonSpin true");
        Spun();
        // The second free spin pays between 25 and 75 coins, shown both in the dialog and in the
        // currency bar.
        Assert.InRange(Game.coinsCount, 25, 75);
        Assert.Equal(Game.coinsCount.ToString(), Prize.coinsText.text);
        Assert.Equal(Game.coinsCount.ToString(), UI.UICurrency.GetComponent<UICurrency>().coinsText.text);
        Assert.True(Prize.buttonOK.activeSelf);
        Assert.False(Prize.buttonSpinAgain.activeSelf);
        Assert.Equal(1, Game.prizesWonCount);
        // The coins are held in memory and saved to PlayerPrefs only when the dialog is dismissed
        // with OK and Close.
        Assert.Equal(0, PlayerPrefs.GetInt("coinsCount"));
        Tap("UIPrizeDialogue.ButtonOK");
        Tap("UIPrizeDialogue.Close");
        Assert.Equal(Game.coinsCount, PlayerPrefs.GetInt("coinsCount"));

        // Back skips the store visited from the machine.
        UI.ChangeState(gameState.Store);
        UI.ChangeState(gameState.Vending);
        Tap("UIVending.ButtonBack");
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
    }

    [Fact]
    public void PaidSpinsCostMoreEachTimeAGemPaysWhenCoinsAreShortAndWithNeitherTheSpinIsRefused()
    {
        // The analytics place this player in group A, whose scripted trick is trick12.
        PlayerPrefs.SetString("userId", "vending-c");
        PlayerPrefs.Save();
        Boot();
        // The group is assigned a few frames after boot, so the test waits for it before any spin.
        Assert.True(FramesUntil(() => Game.isGroup("A")));
        Game.prizesOrder = 132;
        Game.coinsCount = 300;
        Game.goldCount = 1;
        UI.ChangeState(gameState.Vending);
        // The first spin costs 100, which leaves 300 − 100 = 200 coins.
        Assert.Equal("100", Vending.spinPriceText.text);

        Tap("UIVending.ButtonSpin false");
        Assert.Equal(200, Game.coinsCount);
        Spun();
        Assert.True(Game.data.GetTrick("flipskater.iap.trick12").unlocked);
        // The price climbs 100, 200, 300, then 500 as spinCount goes from 0 to 3.
        Assert.Equal("200", Vending.spinPriceText.text);
        Assert.True(Prize.buttonSpinAgain.activeSelf && Prize.buttonManage.activeSelf);
        Assert.False(Prize.buttonOK.activeSelf);

        // The second spin costs 200, which leaves 0 coins.
        SpinAgain();
        Assert.Equal(0, Game.coinsCount);
        Spun();
        Assert.True(Game.data.GetLocation("flipskater.iap.location02").unlocked);
        Assert.Equal("300", Vending.spinPriceText.text);

        // The third spin costs 300 with no coins left, so the gem dialog opens and SpinGold spends
        // the single gem.
        SpinAgain();
        Assert.True(Vending.UISpinWithCash.activeSelf);
        Tap("UIVending.SpinGold");
        Spun();
        Assert.Equal(0, Game.goldCount);
        Assert.Equal(3, Game.spinCount);
        Assert.Equal("500", Vending.spinPriceText.text);
        Data.Character skater = Game.data.GetCharacter("flipskater.iap.character02");
        Assert.True(skater.unlocked);

        // Manage equips the skater just won and returns to the main menu.
        Tap("UIPrizeDialogue.ButtonManage");
        Assert.Equal(skater.id, Game.data.selectedCharacterId);
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);

        UI.ChangeState(gameState.Vending);
        // With no coins and no gems, the spin is refused with the not-enough-coins dialog and no
        // gem offer, and spinCount stays 3.
        Tap("UIVending.ButtonSpin false");
        Assert.True(UI.UINotEnoughCoins.activeSelf);
        Assert.False(Vending.UISpinWithCash.activeSelf);
        Assert.True(Vending.buttonBack.activeSelf);
        Assert.Equal(3, Game.spinCount);
    }

    [Fact]
    public void AfterTheScriptedPrizesARunOfBoardsEndsInAnotherKindAndADuplicateBoardOffersItsUpgrade()
    {
        Boot();
        // Three prizes won puts the machine past the scripted prizes. The large coin balance
        // covers the rising prices, and with every board owned, any board prize is a duplicate.
        Game.prizesWonCount = 3;
        Game.coinsCount = 100000;
        Game.upgradeTutorialComplete = true;
        foreach (Data.Board owned in Game.data.boards)
            owned.unlocked = true;
        UI.ChangeState(gameState.Vending);

        // No other kind of prize since the last one: a board.
        Tap("UIVending.ButtonSpin false");
        Spun();
        Assert.Contains("skateboard", Prize.prizeTypeText.text);
        // repeatableCounter counts the boards in the current run: one so far.
        Assert.Equal(1, Game.repeatableCounter);
        // Each board lengthens the run; half the draws are another kind, and from five boards on a
        // locked trick or location is favoured, so the run ends long before twelve.
        for (int boards = 1; Prize.prizeTypeText.text.Contains("skateboard") && boards < 12; boards++)
        {
            // Each pass starts with the counter equal to the boards seen. The cap of 12 keeps a
            // failing run from spinning forever.
            Assert.Equal(boards, Game.repeatableCounter);
            SpinAgain();
            Spun();
        }
        Assert.DoesNotContain("skateboard", Prize.prizeTypeText.text);
        // A prize of another kind resets the run to 0. It is an item that is now unlocked, named
        // in the dialog.
        Assert.Equal(0, Game.repeatableCounter);
        Assert.Contains(Game.data.characters.Where(c => c.unlocked).Select(c => c.name)
            .Concat(Game.data.tricks.Where(t => t.unlocked).Select(t => t.name))
            .Concat(Game.data.locations.Where(l => l.unlocked).Select(l => l.name)), name => name == Prize.prizeNameText.text);

        SpinAgain();
        Spun();
        // With the run reset, the next prize is a board again, and because it is already owned it
        // counts as a duplicate.
        Data.Board board = Game.data.boards.Single(b => b.name == Prize.prizeNameText.text);
        Assert.True(board.duplicates > 0);
        Assert.Equal("You already have this skateboard, so you unlocked a FREE UPGRADE", Prize.prizeTypeText.text);
        Assert.True(Prize.buttonUpgradeNow.activeSelf);
        Assert.False(Prize.buttonManage.activeSelf);
        // Upgrade now opens that board's screen with its free height upgrade on offer.
        Tap("UIPrizeDialogue.ButtonUpgradeNow");
        Engine.Step();
        Assert.Equal(gameState.Board, GameState.currentGameState);
        Assert.Equal(board.name, UI.UIBoard.GetComponent<UIBoard>().itemNameText.text);
        Assert.True(UI.UIBoard.GetComponent<UIBoard>().buttonStartHeightFree.activeSelf);
    }
}
