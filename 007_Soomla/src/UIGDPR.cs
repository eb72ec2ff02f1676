/*
 * Handles the consent dialog's buttons. Each one stores the player's choice in
 * GameState.userConsent (1 for agree, 0 for decline), reports the click tagged with the context
 * field, and refreshes the consent display on the settings screen.
 */
using UnityEngine;
using ElmeMex.CompanyInfo;

public class UIGDPR : MonoBehaviour
{
    public string context = "";

    public void PrivacyPolicy()
    {
        CompanyInfoManager.Instance.DisplayPrivacyPolicy();
        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "privacy_policy", context);

    }

    public void ButtonGDPRAgree()
    {
        GameState.Instance.userConsent = 1;


        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "gave_ad_permission", context);
        GameState.Instance.gameUI.UISettings.GetComponent<UISettings>().RefreshGDPR();
        // Agreeing goes on to play an ad only during the Pinata state.
        if (GameState.currentGameState == gameState.Pinata)
        {
            GameState.Instance.ShowAd(3);
        }
    }

    public void ButtonGDPRDecline()
    {
        GameState.Instance.userConsent = 0;


        SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "denied_ad_permission", context);
        GameState.Instance.gameUI.UISettings.GetComponent<UISettings>().RefreshGDPR();
        // When consent is declined during the Pinata state, no ad is played, so the match is
        // reported and the game moves straight to Game Over.
        if (GameState.currentGameState == gameState.Pinata)
        {
            SkaterGoliath.Instance.SendMatch();
            GameState.Instance.gameUI.ChangeState(gameState.GameOver);
        }
    }
}
