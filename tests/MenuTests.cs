/*
 * Covers the menus through taps and direct state changes: the main menu's refresh on entry, the
 * starter-pack offer, help dialogs, local reminders, store prices and purchases, settings, cloud
 * sync and ad consent. MenuTest adds helpers: Tap requires the command to reach its handler,
 * Product finds a full store id by its last part, Reenter passes through another screen, and
 * Reminder finds a scheduled notification by id. Checks read GameState.Instance, PlayerPrefs and
 * the active flags of screens after a few engine frames.
 */
using System;
using System.IO;
using System.Linq;
using Mc.Ads;
using SA.Android.App;
using SA.Android.Vending.Billing;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>Tests of the menus: main menu, store and purchases, settings, consent, reminders.</summary>
public abstract class MenuTest : SceneTest
{
    /// <summary>
    /// Resolved each time, so it follows the instance built by a later Boot.
    /// </summary>
    protected static GameState Game { get { return GameState.Instance; } }

    /// <summary>Taps a button as the Player does; the tap must reach its handler.</summary>
    protected static void Tap(string target)
    {
        // Any reply other than "ok" fails the test and shows the reply.
        Assert.Equal("ok", Program.Run("tap " + target));
    }

    /// <summary>The store's product id whose last part is `name` (coins01, gems02, pack01...).</summary>
    protected static string Product(string name)
    {
        // Matching on a dot plus the name stops coins01 matching an id that merely ends in those
        // letters; First throws if no product matches.
        return Game.data.localisedPrices.First(p => p.inapp_id.EndsWith("." + name)).inapp_id;
    }

    /// <summary>Moves to the screen through another one (a screen cannot be entered from itself).</summary>
    protected static void Reenter(gameState via, gameState screen)
    {
        UI.ChangeState(via);
        UI.ChangeState(screen);
        // One frame lets the screen's entry code run before anything is asserted.
        Engine.Step();
    }

    protected static AN_LocalNotifications.Notification Reminder(int id)
    {
        // Null when nothing with that id is scheduled, and SingleOrDefault throws if two share it.
        // The tests use id 0 for the free prize, 3 for the starter pack and 4 for new challenges.
        return AN_LocalNotifications.Scheduled.SingleOrDefault(n => n.Id == id);
    }
}

public class MainMenuTests : MenuTest
{
    [Fact]
    public void TheMenuResetsTheRiderShowsItsTimersBadgeSpinAndRankAndBackSendsTheAppAway()
    {
        Boot();
        UIMainMenu menu = UI.UIMainMenu.GetComponent<UIMainMenu>();
        // The board is moved away and marked not waiting, so that entering the menu visibly resets
        // it.
        Game.board.waiting = false;
        Game.board.transform.position = new Vector3(50f, 50f, 0f);
        Game.tutorialComplete = true;
        Game.freeSpinTime = DateTime.UtcNow.AddHours(5);
        Game.pinataTime = DateTime.UtcNow.AddMinutes(-1);
        Game.challengesTime = DateTime.UtcNow.AddHours(2.5);
        Game.challengesBadgeOn = true;
        Game.localPlayerRank = 3;
        // Passing through Settings makes the menu's entry code run again with these values.
        Reenter(gameState.Settings, gameState.MainMenu);

        Assert.True(Game.board.waiting);
        Assert.NotEqual(new Vector3(50f, 50f, 0f), Game.board.transform.position);
        Assert.Equal("READY", menu.pinataTimerText.text);
        // 2.5 h ahead shows as 2h 29m because a moment has passed and only whole minutes are
        // shown.
        Assert.Equal("2h 29m", menu.challengesTimerText.text);
        Assert.True(menu.ChallengesBadgeImage.activeSelf);
        Assert.Equal("Get prizes", menu.buttonSpinNowText.text);
        Assert.Equal("#3", menu.leaderboardsPositionText.text);

        Game.pinataTime = DateTime.UtcNow.AddMinutes(30);
        Game.coinsCount = 1000;
        Reenter(gameState.Settings, gameState.MainMenu);
        // 30 minutes ahead shows minutes and seconds, the format used under an hour.
        Assert.Matches("^29m [0-5][0-9]s$", menu.pinataTimerText.text);
        // The free spin is still 5 h away, but 1000 coins make a spin available, which changes the
        // button text from Get prizes.
        Assert.Equal("Spin available", menu.buttonSpinNowText.text);

        Game.coinsCount = 4321;
        // Escape on the main menu sends the app away and saves, as the coin count now in
        // PlayerPrefs shows.
        Program.Run("key Escape");
        Engine.Step();
        Assert.Equal(4321, PlayerPrefs.GetInt("coinsCount"));
    }

    [Fact]
    public void AfterTheTutorialsTheStarterPackOfferStartsOnceAndItsButtonShowsTheDialog()
    {
        Boot();
        Assert.True(FramesUntil(() => Game.packInitialised));
        UIMainMenu menu = UI.UIMainMenu.GetComponent<UIMainMenu>();
        // Finishing all three tutorials lets the offer start on the next menu entry.
        Game.tutorialComplete = Game.trickTutorialComplete = Game.vendingTutorialComplete = true;
        Reenter(gameState.Settings, gameState.MainMenu);

        Assert.True(Game.packEnabled);
        // The offer lasts 48 h, and reminder 3 fires exactly when it ends.
        Assert.InRange((Game.packTime - DateTime.UtcNow).TotalHours, 47.9, 48);
        Assert.Equal(Game.packTime, Reminder(3).FireAtUtc);
        Assert.True(UI.UIPack.activeSelf);
        Assert.True(menu.packButton.activeSelf);

        UI.UIPack.GetComponent<UIDialogue>().Close();
        DateTime ends = Game.packTime;
        // A second entry keeps the same end time and does not reopen the dialog, so the offer
        // starts only once.
        Reenter(gameState.Settings, gameState.MainMenu);
        Assert.Equal(ends, Game.packTime);
        Assert.False(UI.UIPack.activeSelf);

        Tap("UIMainMenu.ButtonPack");
        Assert.True(UI.UIPack.activeSelf);
    }

    [Fact]
    public void EachHelpButtonOpensItsHelpDialog()
    {
        Boot();
        Game.gamesPlayed = 4;
        Tap("UIMainMenu.ButtonHelpPinata");
        Assert.True(UI.UIHelpPinata.activeSelf);

        UI.ChangeState(gameState.Trick);
        Tap("UITrick.ButtonHelpPoints");
        Assert.True(UI.UIHelpPoints.activeSelf);
        // The points help is closed so that the results screen can open it again.
        UI.UIHelpPoints.GetComponent<UIDialogue>().Close();

        UI.ChangeState(gameState.GameOver);
        Tap("UIGameOver.ButtonHelpPoints");
        Assert.True(UI.UIHelpPoints.activeSelf);

        UI.ChangeState(gameState.Challenges);
        Tap("UIChallenges.ButtonHelpChallenges");
        Assert.True(UI.UIHelpChallenges.activeSelf);
    }

    [Fact]
    public void RemindersAreSetForTheFreePrizeAndForNewChallenges()
    {
        Boot();
        UI.ChangeState(gameState.Vending);
        Tap("UIVending.ButtonSpin true");
        Assert.True(FramesUntil(() => UI.UIVending.GetComponent<UIVending>().UIPrize.activeSelf));
        // No reminder is set while the prize dialog is open; tapping OK schedules one a day ahead.
        Assert.Null(Reminder(0));
        Tap("UIPrizeDialogue.ButtonOK");
        Assert.InRange((Reminder(0).FireAtUtc - DateTime.UtcNow).TotalHours, 23.9, 24);

        Game.gamesPlayed = 4;
        // An expired challenge time after four games renews the set within a frame and schedules
        // reminder 4 at the new expiry.
        Game.challengesTime = DateTime.UtcNow.AddMinutes(-1);
        Engine.Step();
        Assert.Equal(Game.challengesTime, Reminder(4).FireAtUtc);
        Assert.True(Game.challengesTime > DateTime.UtcNow.AddHours(23.9));
    }
}

public class StoreTests : MenuTest
{
    [Fact]
    public void BillingPricesReachTheSkaterBoardAndMapScreensAndMakeThePackOfferable()
    {
        Boot();
        Assert.True(FramesUntil(() => Game.packInitialised));
        Data data = Game.data;

        Data.Location location = data.locations.First(l => !l.unlocked);
        UI.ChangeState(gameState.Map);
        // Locations are viewed by list index, skaters and boards by id.
        Tap("UIMap.ViewLocation " + data.locations.IndexOf(location));
        Assert.Equal(data.GetLocalisedPrice(location.iap_id), UI.UIMap.GetComponent<UIMap>().priceText.text);

        Data.Character skater = data.characters.First(c => !c.unlocked);
        UI.ChangeState(gameState.Character);
        Engine.Step();
        Tap("UICharacter.ViewCharacter " + skater.id);
        Engine.Step();
        Assert.Equal(data.GetLocalisedPrice(skater.iap_id), UI.UICharacter.GetComponent<UICharacter>().priceText.text);

        // Of the boards, only two are sold for money.
        Data.Board board = data.boards.First(b => b.iap_id.EndsWith("26"));
        UI.ChangeState(gameState.Board);
        Engine.Step();
        Tap("UIBoard.ViewBoard " + board.id);
        Engine.Step();
        Assert.Equal(data.GetLocalisedPrice(board.iap_id), UI.UIBoard.GetComponent<UIBoard>().priceText.text);
        // The price must also be non-empty, so the equality above cannot pass on two empty
        // strings.
        Assert.NotEqual("", data.GetLocalisedPrice(board.iap_id));
    }

    [Fact]
    public void TheStoreShowsTheLocalPricesOfItsPacksScrollsToAKindAndAnUnpaidBuyGrantsNothing()
    {
        Boot();
        Assert.True(FramesUntil(() => Game.packInitialised));
        UI.ChangeState(gameState.Store);
        UIStore store = UI.UIStore.GetComponent<UIStore>();
        for (int i = 0; i < 4; i++)
        {
            // Slots 0-3 hold coins01-04 and slots 4-7 gems01-04; for example, i = 2 compares slot
            // 2 with coins03 and slot 6 with gems03.
            Assert.Equal(Game.data.GetLocalisedPrice(Product("coins0" + (i + 1))), store.priceText[i].text);
            Assert.Equal(Game.data.GetLocalisedPrice(Product("gems0" + (i + 1))), store.priceText[i + 4].text);
        }
        // The smallest and largest coin packs must differ, so the slots do not all show one
        // repeated price.
        Assert.NotEqual(store.priceText[0].text, store.priceText[3].text);

        Tap("UIStore.SetStorePosition 1");
        Engine.Step();
        // Unity's vertical normalized position runs from 0 at the bottom to 1 at the top, so
        // position 1 scrolls to the bottom and position 0 to the top.
        Assert.Equal(0f, store.scrollbar.verticalNormalizedPosition);
        Tap("UIStore.SetStorePosition 0");
        Assert.Equal(1f, store.scrollbar.verticalNormalizedPosition);

        // Billing does not succeed here, so the buy grants no coins and counts no purchase, yet
        // the purchase dialog still shows.
        Tap("UIStore.ButtonBuy " + Product("coins04"));
        Engine.Step(2);
        Assert.Equal(0, Game.coinsCount);
        Assert.Equal(0, Game.iapsCount);
        Assert.True(UI.UIPurchase.activeSelf);
    }

    [Fact]
    public void APaidPurchaseGrantsEachKindOnceSavesItRefreshesTheScreensAndSaysThanks()
    {
        Boot();
        Assert.True(FramesUntil(() => Game.packInitialised));
        Data data = Game.data;
        AN_Billing.PurchasesSucceed = true;

        UI.ChangeState(gameState.Store);
        Tap("UIStore.ButtonBuy " + Product("coins01"));
        Tap("UIStore.ButtonBuy " + Product("gems01"));
        Engine.Step(2);
        // coins01 grants 1000 coins and gems01 grants 10 gems.
        Assert.Equal(1000, Game.coinsCount);
        Assert.Equal(10, Game.goldCount);
        Assert.Equal("1000", UI.UICurrency.GetComponent<UICurrency>().coinsText.text);
        Assert.True(UI.UIPurchase.activeSelf);
        Tap("GameUI.HidePurchaseDialogue");

        UI.ChangeState(gameState.MainMenu);
        Tap("UIMainMenu.ButtonBuyStarterPack");
        Engine.Step(2);
        Assert.True(Game.packPurchased);
        // The starter pack adds 3000 coins and 30 gems: 1000 becomes 4000 and 10 becomes 40.
        Assert.Equal(4000, Game.coinsCount);
        Assert.Equal(40, Game.goldCount);

        Data.Character skater = data.characters.First(c => !c.unlocked);
        UI.ChangeState(gameState.Character);
        Engine.Step();
        Tap("UICharacter.ViewCharacter " + skater.id);
        Engine.Step();
        Tap("UICharacter.ButtonBuy");
        Engine.Step(2);
        Assert.True(skater.unlocked);
        Assert.False(UI.UICharacter.GetComponent<UICharacter>().buyButton.activeSelf);

        Data.Board board = data.boards.First(b => !b.unlocked);
        UI.ChangeState(gameState.Board);
        Engine.Step();
        Tap("UIBoard.ViewBoard " + board.id);
        Engine.Step();
        Tap("UIBoard.ButtonBuy");
        Engine.Step(2);
        Assert.True(board.unlocked);
        Assert.True(UI.UIBoard.GetComponent<UIBoard>().selectButton.gameObject.activeSelf);

        Data.Location location = data.locations.First(l => !l.unlocked);
        UI.ChangeState(gameState.Map);
        Tap("UIMap.ViewLocation " + data.locations.IndexOf(location));
        Tap("UIMap.ButtonBuy");
        Engine.Step(2);
        Assert.True(location.unlocked);
        Assert.True(UI.UIMap.GetComponent<UIMap>().selectButton.activeSelf);
        // Six purchases are counted: two currency packs, the starter pack, a skater, a board and a
        // location.
        Assert.Equal(6, Game.iapsCount);
        Assert.True(UI.UIPurchase.activeSelf);

        // A restart without the quit's own save keeps what the purchases saved.
        Boot();
        Assert.Equal(6, Game.iapsCount);
        Assert.Equal(4000, Game.coinsCount);
        Assert.True(Game.packPurchased);
        // Items are looked up again by store id because the restart builds new Data.
        Assert.True(Game.data.GetCharacter(skater.iap_id).unlocked);
        Assert.True(Game.data.GetBoard(board.iap_id).unlocked);
        Assert.True(Game.data.GetLocation(location.iap_id).unlocked);
    }
}

public class SettingsTests : MenuTest
{
    [Fact]
    public void EachSettingFlipsAndIsApplied()
    {
        Boot();
        UISettings settings = UI.UISettings.GetComponent<UISettings>();
        Game.tutorialComplete = Game.trickTutorialComplete = Game.vendingTutorialComplete = true;
        // A non-zero count shows that the tutorial reset clears it.
        Game.tutorialTries = 2;
        UI.ChangeState(gameState.Settings);
        Assert.False(settings.tutorialToggle.isOn);

        Tap("UISettings.ButtonTutorial");
        // Turning the tutorial toggle on clears every tutorial flag, including the trick-combine
        // one.
        Assert.False(Game.tutorialComplete || Game.trickTutorialComplete || Game.trickCombineTutorialComplete || Game.vendingTutorialComplete);
        Assert.Equal(0, Game.tutorialTries);
        Assert.True(settings.tutorialToggle.isOn);

        // The first tap lowers detail, turning shadows off and halving texture resolution (limit
        // 1); the second restores both.
        Tap("UISettings.ButtonHighDetail");
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        Tap("UISettings.ButtonHighDetail");
        Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
        Assert.Equal(0, QualitySettings.masterTextureLimit);

        Tap("UISettings.ButtonSaveMe");
        Assert.False(Game.saveMeOn);
        Assert.False(settings.saveMeToggle.isOn);

        AudioSource music = Game.GetComponent<AudioSource>();
        // Frames before and after the tap let the volume settle, and it reaches 0 once music is
        // off.
        Engine.Step(90);
        Tap("UISettings.ButtonMusic");
        Engine.Step(90);
        Assert.Equal(0f, music.volume);
        Assert.False(settings.musicToggle.isOn);

        // The location's ambience (its blank art has no clip of its own).
        AudioSource ambience = Game.environment.GetComponent<AudioSource>();
        ambience.clip = new AudioClip();
        ambience.loop = true;
        ambience.Play();
        // Sound off also stops ambience already playing; turning it back on plays the switch-on
        // sound.
        Tap("UISettings.ButtonSfx");
        Assert.False(Game.soundOn);
        Assert.False(ambience.isPlaying);
        Tap("UISettings.ButtonSfx");
        Engine.Step();
        Assert.Contains(SoundManager.Instance.sfx_settingsSwitch_on, Playing());

        Tap("UISettings.ButtonLeftHanded");
        Assert.True(Game.leftHanded);
        // Left-handed moves the trick buttons to the left edge, with anchorMin.x 0, once the game
        // screen is entered.
        Reenter(gameState.MainMenu, gameState.Game);
        Assert.Equal(0f, Game.uiGame.trickButtonsHolder.GetComponent<RectTransform>().anchorMin.x);
    }

    [Fact]
    public void SyncingProgressNeedsACloudAccount()
    {
        Boot();
        UISettings settings = UI.UISettings.GetComponent<UISettings>();
        UI.ChangeState(gameState.Settings);

        // Without an iCloud token the tap only opens the sync dialog and syncing stays off; with a
        // token each tap flips it.
        Tap("UISettings.ButtonSyncProgress");
        Assert.True(settings.UISyncProgress.activeSelf);
        Assert.False(Game.syncProgress);
        Assert.False(settings.syncProgressToggle.isOn);

        Game.iCloudToken = "token";
        Tap("UISettings.ButtonSyncProgress");
        Assert.True(Game.syncProgress);
        Assert.True(settings.syncProgressToggle.isOn);
        Tap("UISettings.ButtonSyncProgress");
        Assert.False(Game.syncProgress);
    }

    [Fact]
    public void TheOtherPageOpensFromSettingsAndAndroidBackReturnsThere()
    {
        Boot();
        UI.ChangeState(gameState.Settings);
        UI.ChangeState(gameState.Other);
        Assert.True(UI.UIOther.activeSelf);
        Assert.False(UI.UISettings.activeSelf);

        // On Other, Escape acts as back and returns to Settings.
        Program.Run("key Escape");
        Engine.Step();
        Assert.Equal(gameState.Settings, GameState.currentGameState);
        Assert.True(UI.UISettings.activeSelf);
        Assert.False(UI.UIOther.activeSelf);
    }
}

public class ConsentTests : MenuTest
{
    /// <summary>Boots as a player the analytics places in Germany.</summary>
    void BootInTheEU()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Country.data"), "de\n");
        Boot();
        // Waits until the game has picked up the country from the file.
        Assert.True(FramesUntil(() => Game.userCountry == "de"));
    }

    bool Received(string target)
    {
        // Matches a consent event whose JSON contains the target anywhere.
        return FramesUntil(() => Scene.Server.Events.Any(e => e.Type == "privacy_policy_consent" && e.Json.Contains(target)));
    }

    [Fact]
    public void OutsideTheEUTheCountryGivesConsentAndTheSettingsHideTheSwitch()
    {
        Boot();
        // Outside the EU consent becomes 1 by itself and reaches the ad configuration and
        // PlayerPrefs.
        Assert.True(FramesUntil(() => Game.userConsent == 1));
        Assert.False(Game.IsEUCountry(Game.userCountry));
        Assert.True(Configurator.UserConsentGDPR);
        Assert.Equal(1, PlayerPrefs.GetInt("userConsent"));

        UI.ChangeState(gameState.Settings);
        // The targeted-ads switch is hidden there.
        Assert.False(UI.UISettings.GetComponent<UISettings>().targetedAdsGroup.activeSelf);
    }

    [Fact]
    public void InTheEUTheSettingsSwitchGrantsConsentAndTheDialogDeclinesIt()
    {
        BootInTheEU();
        UISettings settings = UI.UISettings.GetComponent<UISettings>();
        // In the EU consent starts undecided at -1 and the ad configuration has none.
        Assert.Equal(-1, Game.userConsent);
        Assert.False(Configurator.UserConsentGDPR);
        UI.ChangeState(gameState.Settings);
        Assert.True(settings.targetedAdsGroup.activeSelf);
        Assert.False(settings.targetedAdsToggle.isOn);

        Tap("UISettings.ButtonTargetedAds");
        Assert.Equal(1, Game.userConsent);
        Assert.Equal(1, PlayerPrefs.GetInt("userConsent"));
        Assert.True(settings.targetedAdsToggle.isOn);
        Assert.True(Configurator.UserConsentGDPR);
        Assert.True(Received("gave_ad_permission"));

        // Turning the switch off goes through the GDPR dialog, where Decline sets consent to 0.
        Tap("UISettings.ButtonTargetedAds");
        Assert.True(UI.UIGDPR.activeSelf);
        Tap("UIGDPR.ButtonGDPRDecline");
        UI.UIGDPR.GetComponent<UIDialogue>().Close();
        Assert.Equal(0, Game.userConsent);
        Assert.Equal(0, PlayerPrefs.GetInt("userConsent"));
        Assert.False(settings.targetedAdsToggle.isOn);
        Assert.False(Configurator.UserConsentGDPR);
        Assert.True(Received("denied_ad_permission"));
    }

    [Fact]
    public void ThePinataVideoWaitsForConsentAgreePlaysItAndDeclineGoesToTheResults()
    {
        BootInTheEU();
        UI.ChangeState(gameState.GameOver);
        UI.ChangeState(gameState.Pinata);
        // ShowAd 3 asks for the rewarded video; with consent undecided the GDPR dialog comes first
        // and no video plays.
        Tap("GameState.ShowAd 3");
        Assert.True(UI.UIGDPR.activeSelf);
        Assert.False(RewardedVideo.IsShowing);

        Tap("UIGDPR.ButtonGDPRAgree");
        UI.UIGDPR.GetComponent<UIDialogue>().Close();
        Assert.True(RewardedVideo.IsShowing);
        Assert.True(FramesUntil(() => GameState.currentGameState == gameState.GameOver));
        // After agreeing, the video plays, ends at the results and pays double the ad value.
        Assert.Equal(Game.currentAdValue * 2, Game.coinsCount);
        Assert.Equal(1, Game.userConsent);

        // Consent is reset to 0 so the dialog appears again; declining goes straight to the
        // results with no video and no more coins.
        Game.userConsent = 0;
        UI.ChangeState(gameState.Pinata);
        Tap("GameState.ShowAd 3");
        Tap("UIGDPR.ButtonGDPRDecline");
        UI.UIGDPR.GetComponent<UIDialogue>().Close();
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.False(RewardedVideo.IsShowing);
        Assert.Equal(Game.currentAdValue * 2, Game.coinsCount);
        Assert.True(FramesUntil(() => Scene.Server.Events.Count(e => e.Type == "match") == 2));
    }
}
