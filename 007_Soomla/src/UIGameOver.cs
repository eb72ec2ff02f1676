/*
 * Fills in and animates the end-of-run screen. Show reads the finished run from GameState.board
 * and the selected location and sets every stat label. It then picks the states of the spin, video
 * and challenges buttons. After that it either hands off to the Pinata state or starts
 * ShowCoroutine and runs the vending tutorial or a rating prompt. ShowCoroutine waits for any
 * interstitial to close, scales the panel and buttons in, and then saves. The performance boost
 * dialog hides the deck while it is open, and its close handler, also reached through the Android
 * back key in Update, shows the deck again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UIGameOver : MonoBehaviour
{    
    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI jumpsText;
    public TextMeshProUGUI heightText;
    public TextMeshProUGUI flipsText;
    public TextMeshProUGUI streakText;
    public TextMeshProUGUI coinsBonusText;
    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI adValueText;

    public GameObject buttonSpinNow;
    public TextMeshProUGUI buttonSpinNowText;
    public GameObject buttonViewVideo;

    public GameObject infoHolder;
    /// <summary>
    /// ShowCoroutine shrinks these to zero and pops them back in one after another.
    /// </summary>
    public GameObject[] buttons;
    public GameObject newRecord;
    public GameObject performanceBoostButton;

    public GameObject UIPerformanceBoost;

    public Image heightUpgradeFill;
    public Image heightUpgradeSlot;
    public Image accelerationUpgradeFill;
    public Image accelerationUpgradeSlot;

    public Image techniqueTrainFill;
    public Image techniqueUpgradeSlot;
    public Image coincentrationTrainFill;
    public Image coincentrationUpgradeSlot;

    public Color goldColor;
    public Color greyColor;

    /// <summary>
    /// TutorialEnabled shows or hides all of these objects together.
    /// </summary>
    public GameObject[] vendingTutorial;
    public GameObject vendingTutorialText;

    public GameObject playImage;
    public GameObject playText;

    public TextMeshProUGUI challengesTimerText;
    public GameObject challengesButton;
    public GameObject ChallengesBadgeImage;

    public void Show()
    {
        // Any language code starting with en, in any case, such as en-US, shows the play image;
        // other languages show the localized play text instead.
        if (I2.Loc.LocalizationManager.CurrentLanguageCode.StartsWith("en", StringComparison.InvariantCultureIgnoreCase))
        {
            playImage.SetActive(true);
            playText.SetActive(false);
        }
        else
        {
            playImage.SetActive(false);
            playText.SetActive(true);
        }

        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Show();
        UIPerformanceBoost.SetActive(false);
        TutorialEnabled(false);
        Data.Location currentLocation = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId);
        levelNameText.text = currentLocation.name;
        scoreText.text = GameState.Instance.board.score.ToString();
        bestScoreText.text = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore.ToString();
        // The active state of newRecord also serves as the flag that the boost button rule reads
        // here and in Refresh.
        newRecord.SetActive(GameState.Instance.board.newBestScore);

        performanceBoostButton.SetActive(false);
        // The performance boost offer appears only when the run set no new record and no boost
        // timer is still running.
        if (!newRecord.activeSelf && GameState.Instance.performanceBoostTimer <= 0)
        {
            performanceBoostButton.SetActive(true);
        }

        jumpsText.text = GameState.Instance.board.jumpCount.ToString();
        heightText.text = GameState.Instance.board.maxHeight.ToString("F1") + "m";
        flipsText.text = GameState.Instance.board.flipCount.ToString();
        streakText.text = GameState.Instance.board.longestStreak.ToString();
        // The bonus is one coin per full 600 points: a score of 1500 gives 1500 / 600 = 2.5, which
        // is floored to +2.
        coinsBonusText.text = "+" + Mathf.FloorToInt((int)GameState.Instance.board.score / 600f).ToString();
        coinsText.text = "+" + GameState.Instance.board.pickups.ToString();

        int _numberOfSpins = 0;

        // A value of zero or more means the coins cover a paid spin; the second value is the
        // number of seconds until the free spin, zero or less once it is due.
        int _canSpinCondition = GameState.Instance.coinsCount - GameState.Instance.GetSpinCost();
        double _canSpinTimeCondition = (GameState.Instance.freeSpinTime - DateTime.UtcNow).TotalSeconds;

        // The spin is offered when a paid spin is affordable or the free spin is due; otherwise
        // the button stays visible but reads Get prizes and stops bouncing.
        if (_canSpinCondition >= 0)
        {
            buttonSpinNow.SetActive(true);
            buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Spin available");
            buttonSpinNow.GetComponent<Bounce>().enabled = true;
            _numberOfSpins++;
        }
        else if (_canSpinCondition < 0 && _canSpinTimeCondition <= 0)
        {
            buttonSpinNow.SetActive(true);
            buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Spin available");
            buttonSpinNow.GetComponent<Bounce>().enabled = true;
            _numberOfSpins++;
        }
        else
        {
            buttonSpinNow.SetActive(true);
            buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Get prizes");
            buttonSpinNow.GetComponent<Bounce>().enabled = false;
        }

        // When fewer than two spins were counted above, the video button is shown and the current
        // ad value is written into the VALUE token of its localized text.
        if (_numberOfSpins < 2)
        {
            buttonViewVideo.SetActive(true);
            GameState.SetLocalisedValue(adValueText, "VALUE", GameState.Instance.currentAdValue.ToString());
        }
        else
        {
            buttonViewVideo.SetActive(false);
        }

        // With less than an hour left, the timer shows minutes and zero-padded seconds (5 min 7 s
        // left gives 5 and 07); otherwise it shows hours and padded minutes. Once the deadline has
        // passed, the text is left unchanged.
        TimeSpan result2 = GameState.Instance.challengesTime - DateTime.UtcNow;
        if (result2.TotalSeconds > 0)
        {
            if (result2.TotalHours < 1)
            {
                challengesTimerText.GetComponent<I2.Loc.Localize>().SetTerm("12m 34s");
                GameState.SetLocalisedValue(challengesTimerText, "MINUTES", $"{result2.Minutes}", "SECONDS", $"{result2.Seconds:D2}");
            }
            else
            {
                challengesTimerText.GetComponent<I2.Loc.Localize>().SetTerm("23h 12m");
                GameState.SetLocalisedValue(challengesTimerText, "HOURS", $"{result2.Hours}", "MINUTES", $"{result2.Minutes:D2}");
            }
        }

        ChallengesBadgeImage.SetActive(GameState.Instance.challengesBadgeOn);
        challengesButton.GetComponent<Bounce>().enabled = GameState.Instance.challengesBadgeOn;
        // The challenges button becomes available only after at least four games have been played.
        challengesButton.SetActive(GameState.Instance.gamesPlayed >= 4);

        // If a pinata was picked up during the run, the screen switches to the Pinata state and
        // returns early, so no intro animation, tutorial or rating prompt runs from here.
        if (GameState.Instance.pickedUpPinata == true)
        {
            GameState.Instance.gameUI.ChangeState(gameState.Pinata);
            return;
        }
        StartCoroutine(ShowCoroutine());

        // Until the vending tutorial is done, the currency bar and deck are hidden and the
        // tutorial objects are shown; the tutorial's hint text appears only after ShowCoroutine
        // finishes animating.
        if (GameState.Instance.vendingTutorialComplete == false)
        {
            GameState.Instance.gameUI.UICurrency.SetActive(false);
            GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Hide();
            vendingTutorialText.SetActive(false);
            TutorialEnabled(true);
        }
        else
        {
            // A new best triggers a rating prompt, or a share prompt once the game has been rated,
            // but only when gamesSinceLastInterstitital is at least 2.
            if (GameState.Instance.board.newBestScore == true)
            {
                if (GameState.Instance.gamesSinceLastInterstitital >= 2)
                {
                    if (GameState.Instance.rated == false)
                    {
                        GameState.Instance.gameUI.ShowRateUsDialogue();
                    }
                    else
                    {
                        GameState.Instance.gameUI.ShowWhatsAppShareDialogue();
                    }
                }
            }
            else
            {
                // Runs without a new best are counted, and the prompt fires on the run that brings
                // the count to exactly 5, not on later runs.
                GameState.Instance.noHighscoreGameplayRuns+=1;

                if (GameState.Instance.noHighscoreGameplayRuns == 5)
                {
                    if (GameState.Instance.rated == false)
                    {
                        GameState.Instance.gameUI.ShowRateUsDialogue();
                    }
                    else
                    {
                        GameState.Instance.gameUI.ShowWhatsAppShareDialogue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the boost button rule from Show, for when the boost timer or record state may have
    /// changed while the screen is open.
    /// </summary>
    public void Refresh()
    {
        performanceBoostButton.SetActive(false);
        if (!newRecord.activeSelf && GameState.Instance.performanceBoostTimer <= 0)
        {
            performanceBoostButton.SetActive(true);
        }
    }


    /// <summary>
    /// Waits one frame at a time until interstitialsPlacement reports that no ad is showing, so the
    /// panel animates in only after the ad is gone.
    /// </summary>
    IEnumerator ShowCoroutine()
    {
        while (GameState.Instance.interstitialsPlacement.IsShowing() == true)
        {
            yield return null;
        }

        // The spin button's bounce, as chosen in Show, is paused during the intro and restored
        // afterwards.
        bool _oldBounceState = buttonSpinNow.GetComponent<Bounce>().enabled;
        buttonSpinNow.GetComponent<Bounce>().enabled = false;


        infoHolder.transform.localScale = Vector3.zero;

        for (int j = 0; j < buttons.Length; j++)
        {
            buttons[j].transform.localScale = Vector3.zero;
        }


        // The info panel grows from zero to full size in 0.2 s with an OutBack ease, and the
        // coroutine waits for this to finish before going on.
        yield return infoHolder.transform.DOScale(1, 0.2f).SetEase(DG.Tweening.Ease.OutBack).SetDelay(0f).Play().WaitForCompletion();

        if (GameState.Instance.board.newBestScore == true)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_newBest, transform.position, pitchVariance.None, 1);
        }


        Sequence btnsSeq = DOTween.Sequence();

        float btnDelay = 0.05f;
        for (int i = 0; i < buttons.Length; i++)
        {
            // Every button tween is inserted at time 0 of the sequence and staggered by its own
            // delay: button i = 3 starts at 0.15 s and ends at 0.30 s.
            btnsSeq.Insert(0f, buttons[i].transform.DOScale(1, 0.15f).SetEase(DG.Tweening.Ease.OutBack).SetDelay(i * btnDelay));
        }
        yield return btnsSeq.Play().WaitForCompletion();

        buttonSpinNow.GetComponent<Bounce>().enabled = _oldBounceState;
        if (GameState.Instance.vendingTutorialComplete == false)
        {
            vendingTutorialText.SetActive(true);
        }


        // Sets each button to exactly full size once the sequence has completed.
        for (int j = 0; j < buttons.Length; j++)
        {
            buttons[j].transform.localScale = Vector3.one;
        }

        // Progress is saved only after the intro completes, so a call to Show that switched to
        // Pinata does not reach this save.
        GameState.Instance.SaveBase();

        yield return null;
    }

    public void EnableObject(GameObject _object)
    {
        _object.SetActive(true);
    }


    /// <summary>
    /// Waits three seconds measured with unscaledTime, so it still finishes when Time.timeScale is
    /// 0.
    /// </summary>
    IEnumerator NewBestAnnouncerCoroutine()
    {
        float waitDuration = 3.0f;
        float startTime = Time.unscaledTime;

        while (Time.unscaledTime - startTime <= waitDuration)
        {
            yield return null;
        }
    }

    void TutorialEnabled(bool _enabled)
    {
        for (int i = 0; i < vendingTutorial.Length; i++)
        {
            vendingTutorial[i].SetActive(_enabled);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The Android back key closes the topmost layer: first the boost dialog, which also brings
        // the deck back, then the help points dialog, and only when neither is open does it return
        // to the main menu.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIPerformanceBoost.activeSelf == true)
                {
                    UIPerformanceBoost.GetComponent<UIDialogue>().Close();
                    ButtonPerformanceBoostClose();
                }
                else
                {
                    if (GameState.Instance.gameUI.UIHelpPoints.activeSelf == true)
                    {
                        GameState.Instance.gameUI.UIHelpPoints.GetComponent<UIDialogue>().Close();
                    }
                    else
                    {
                        GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
                    }
                }
            }
        }
    }

    public void MainMenuButton()
    {
        // Restores normal time scale before the board, pickups and pinata are reset for the menu.
        Time.timeScale = 1f;
        GameState.Instance.board.Reset();
        GameState.Instance.ClearPickups();
        GameState.Instance.board.ClearPinata();
    }

    public void ButtonHelpPoints()
    {
        GameState.Instance.gameUI.ShowHelpPointsDialogue();
    }

    /// <summary>
    /// Fills the boost dialog with four stats from the selected board and character before showing
    /// it.
    /// </summary>
    public void ButtonPerformanceBoost()
    {
        Data.Board _boardData = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId);
        Data.Character _characterData = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);


        // Each stat level fills a tenth of its bar and moves the slot marker 43 units: level 4
        // gives a fill of 0.4 and x = 172.
        heightUpgradeFill.fillAmount = _boardData.height / 10f;
        heightUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * _boardData.height, 0);

        accelerationUpgradeFill.fillAmount = _boardData.acceleration / 10f;
        accelerationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * _boardData.acceleration, 0);

        techniqueTrainFill.fillAmount = _characterData.technique / 10f;
        techniqueUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * _characterData.technique, 0);

        coincentrationTrainFill.fillAmount = _characterData.coincentration / 10f;
        coincentrationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * _characterData.coincentration, 0);


        UIPerformanceBoost.GetComponent<UIDialogue>().Show();
        // The deck stays hidden while the dialog is open; ButtonPerformanceBoostClose shows it
        // again.
        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Hide();
    }

    public void ButtonPerformanceBoostClose()
    {
        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Show();
    }

    /// <summary>
    /// Resets the board and starts the next run directly from this screen.
    /// </summary>
    public void ButtonPlay()
    {
        GameState.Instance.board.Reset();
        GameState.Instance.board.anim.SetTrigger("startGame");
        GameState.Instance.StartRunAnnouncer();
    }
    
    /// <summary>
    /// Marks the vending tutorial as done, so later calls to Show and ShowCoroutine skip the
    /// tutorial objects and the hint text.
    /// </summary>
    public void ButtonVending()
    {
        GameState.Instance.vendingTutorialComplete = true;
    }
}
