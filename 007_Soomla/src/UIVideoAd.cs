using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// "Ad break" panel between a crash and the results. It plays the interstitial and then ends the run
/// the same way Board does without an ad, also when the ad could not be shown.
/// </summary>
public class UIVideoAd : MonoBehaviour
{
    /// <summary>
    /// Called on the inactive panel: it is activated first so the coroutine can run.
    /// </summary>
    public void ShowAdBreak ()
    {
        gameObject.SetActive(true);
        StartCoroutine(AdBreakCoroutine());
    }

    IEnumerator AdBreakCoroutine ()
    {
        // The panel stays up a moment before the ad covers it.
        float waitDuration = 1.0f;
        float startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= waitDuration)
        {
            yield return null;
        }

        GameState.Instance.lastInterstitialTime = DateTime.UtcNow;
        GameState.Instance.gamesSinceLastInterstitital = 0;
        GameState.Instance.interstitialsPlacement.Show(AdClosed);
    }

    void AdClosed ()
    {
        GameState.Instance.CheckAchievements();
        GameState.Instance.gameUI.ChangeState(gameState.GameOver);
        SkaterGoliath.Instance.SendMatch();
        gameObject.SetActive(false);
    }
}
