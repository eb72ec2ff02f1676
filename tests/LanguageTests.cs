/*
 * Drives the language picker and a failed store purchase through Program.Run: a chosen language
 * must relocalise the menu and survive a restart, and the purchase dialog must show failure texts.
 */
using System.Linq;
using Stubs;
using Xunit;

public class LanguageTests : SceneTest
{
    [Fact]
    public void ChoosingSpanishRelocalisesTheMenuAndIsKeptAcrossARestart()
    {
        Boot();
        Engine.Step();
        Assert.Equal("READY", UI.UIMainMenu.GetComponent<UIMainMenu>().pinataTimerText.text);

        Program.Run("tap UILanguage.ButtonLaunguage Spanish");
        Assert.Equal("LISTO", UI.UIMainMenu.GetComponent<UIMainMenu>().pinataTimerText.text);
        // An unknown language name is ignored, so the code stays es.
        Program.Run("tap UILanguage.ButtonLaunguage Klingon");
        Assert.Equal("es", I2.Loc.LocalizationManager.CurrentLanguageCode);
        Engine.Quit();

        Boot();
        Engine.Step();
        Assert.Equal("LISTO", UI.UIMainMenu.GetComponent<UIMainMenu>().pinataTimerText.text);
        Assert.True(UI.UIMainMenu.GetComponent<UIMainMenu>().playText.activeSelf);
    }

    [Fact]
    public void AFailedPurchaseShowsItsHeaderAndText()
    {
        Boot();
        string iapId = GameState.Instance.data.boards.First(b => !string.IsNullOrEmpty(b.iap_id)).iap_id;
        // Buys the first board with a store id; billing does not succeed here, so the dialog
        // reports failure.
        Program.Run("tap GameState.PurchaseItem " + iapId);
        Assert.True(FramesUntil(() => UI.UIPurchase.activeSelf));

        UIPurchase purchase = UI.UIPurchase.GetComponent<UIPurchase>();
        Assert.Equal("Purchase failed", purchase.headerText.text);
        Assert.Equal("The purchase could not be completed", purchase.infoText.text);
    }
}
