/*
 * Runs the main menu. Start checks for Google Play Services and signs in, first asking the device
 * to make the services available if they are missing. OnEnable rebuilds the menu each time it
 * appears, covering the play label by language, debug buttons, newsfeed, spin button and unlocks.
 * It also activates the starter pack once, with a 48-hour deadline. Update then refreshes the
 * pinata, pack and challenges countdowns every frame and handles the Android back key. The other
 * methods are button handlers for play, newsfeed, pack purchase, leaderboards and the group
 * switch.
 */
using System;
using UnityEngine;
using ElmeMex.CompanyInfo;
using TMPro;
using SA.Android.GMS.Common;
using SA.Foundation.Templates;
using SA.Android.GMS.Auth;
using SA.Android.GMS.Games;
using SA.Android.App;
using SA.Android.Content;
using ElmeMex.Rate;

public class UIMainMenu : MonoBehaviour
{
    /// <summary>
    /// OnEnable shows these only in debug builds.
    /// </summary>
    public GameObject[] debugButtons;

    public GameObject newsfeedHolder;
    public GameObject newsCountHolder;
    public TextMeshProUGUI newsCountText;

    public TextMeshProUGUI pinataTimerText;
    public GameObject pinataButton;

    public TextMeshProUGUI packTimerText;
    public GameObject packButton;

    public TextMeshProUGUI challengesTimerText;
    public GameObject challengesButton;
    public GameObject ChallengesBadgeImage;

    /// <summary>
    /// Remembered panel state that OnEnable reapplies through NewsfeedOn each time the menu
    /// appears.
    /// </summary>
    public bool newsfeedOn = false;

    public GameObject buttonSpinNow;
    public TextMeshProUGUI buttonSpinNowText;
    public GameObject playImage;
    public GameObject playText;

    public GameObject leaderboardsButton;
    public TextMeshProUGUI leaderboardsPositionText;

    void Start()
    {
        // If Play Services are missing, the device is asked to resolve this, and sign-in is
        // attempted only when the resolution succeeds.
        if (AN_GoogleApiAvailability.IsGooglePlayServicesAvailable() == AN_ConnectionResult.SUCCESS)
        {
            Debug.Log("Google Api avaliable");
            GameState.Instance.GoogleSignIn();
        }
        else
        {
            Debug.Log("Google Api not avaliable on current device, trying to resolve");

            AN_GoogleApiAvailability.MakeGooglePlayServicesAvailable((SA_Result result) => {
                if (result.IsSucceeded)
                {
                    Debug.Log("Google Api resolved");
                    GameState.Instance.GoogleSignIn();
                }
                else
                {
                    Debug.Log("Google Api NOT resolved");
                }
            });
        }
    }


    /// <summary>
    /// Calls moveTaskToBack(true) on the current Android activity, which sends the app to the
    /// background instead of closing it; on other platforms nothing happens.
    /// </summary>
    public static void MoveTaskToBack()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass _player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _activity = _player.GetStatic<AndroidJavaObject>("currentActivity");
            _activity.Call<bool>("moveTaskToBack", true);
        }
    }


    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // On the main menu, the back key sends the app to the background rather than
                // navigating anywhere.
                MoveTaskToBack();
            }
        }

        // Pinata countdown: with less than an hour left it shows minutes and padded seconds,
        // otherwise hours and padded minutes; once the time has passed the label reads READY.
        TimeSpan result = GameState.Instance.pinataTime - DateTime.UtcNow;
        if (result.TotalSeconds > 0)
        {
            if (result.TotalHours < 1)
            {
                pinataTimerText.GetComponent<I2.Loc.Localize>().SetTerm("12m 34s");
                GameState.SetLocalisedValue(pinataTimerText, "MINUTES", $"{result.Minutes}", "SECONDS", $"{result.Seconds:D2}");
            }
            else
            {
                pinataTimerText.GetComponent<I2.Loc.Localize>().SetTerm("23h 12m");
                GameState.SetLocalisedValue(pinataTimerText, "HOURS", $"{result.Hours}", "MINUTES", $"{result.Minutes:D2}");
            }
        }
        else
        {
            pinataTimerText.GetComponent<I2.Loc.Localize>().SetTerm("READY");
        }

        // The pack button is handled here only while the pack is unpurchased, enabled and
        // initialised; in any other case it is hidden.
        if (GameState.Instance.packPurchased == false && GameState.Instance.packEnabled == true && GameState.Instance.packInitialised == true)
        {
            TimeSpan result3 = GameState.Instance.packTime - DateTime.UtcNow;
            if (result3.TotalSeconds > 0)
            {
                packButton.SetActive(true);
                // The hours include whole days, so 1 day 3 h 5 min 9 s left shows 27, 05 and 09.
                GameState.SetLocalisedValue(packTimerText, "HOURS", $"{(result3.Hours + (result3.Days * 24)):D2}", "MINUTES", $"{result3.Minutes:D2}", "SECONDS", $"{result3.Seconds:D2}");
            }
        }
        else
        {
            packButton.SetActive(false);
        }

        

        // The challenges countdown uses the same format as the pinata timer, but it keeps its last
        // text once the time has passed.
        TimeSpan result2 = GameState.Instance.challengesTime - DateTime.UtcNow;
        if (result2.TotalSeconds > 0)
        {
            if (result2.TotalHours < 1)
            {
                challengesTimerText.GetComponent<I2.Loc.Localize>().SetTerm("12m 34s");
                GameState.SetLocalisedValue(challengesTimerText,"MINUTES",$"{result2.Minutes}", "SECONDS", $"{result2.Seconds:D2}");
            }
            else
            {
                challengesTimerText.GetComponent<I2.Loc.Localize>().SetTerm("23h 12m");
                GameState.SetLocalisedValue(challengesTimerText, "HOURS", $"{result2.Hours}", "MINUTES", $"{result2.Minutes:D2}");
            }
        }

        ChallengesBadgeImage.SetActive(GameState.Instance.challengesBadgeOn);
        challengesButton.GetComponent<Bounce>().enabled = GameState.Instance.challengesBadgeOn;
    }

    private void OnEnable()
    {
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

        foreach (GameObject _button in debugButtons)
        {
            _button.SetActive(Debug.isDebugBuild);
        }

        ChallengesBadgeImage.SetActive(GameState.Instance.challengesBadgeOn);
        challengesButton.GetComponent<Bounce>().enabled = GameState.Instance.challengesBadgeOn;

        // Urgent newsfeed items open their board as soon as the menu appears.
        if (TopSkaterNewsfeed.Instance.AreThereShowableUrgents())
        {
            TopSkaterNewsfeed.Instance.ShowUrgentBoard();
        }

        UpdateNewsfeedInfo();
        NewsfeedOn(newsfeedOn);

        // The rating prompt appears when exactly one prize has been won and the rating has never
        // been dismissed.
        if (GameState.Instance.prizesWonCount == 1 && GameState.Instance.ratingDismissedCount == 0)
        {
            GameState.Instance.gameUI.ShowRateUsDialogue();
        }
        

        // The pinata button needs at least one pinata.
        pinataButton.SetActive(GameState.Instance.pinataCount >= 1);


        // Uses the same spin rule as the game over screen, but the button stays hidden until the
        // main tutorial is complete.
        int _canSpinCondition = GameState.Instance.coinsCount - GameState.Instance.GetSpinCost();
        double _canSpinTimeCondition = (GameState.Instance.freeSpinTime - DateTime.UtcNow).TotalSeconds;

        if (GameState.Instance.tutorialComplete == true)
        {
            if (_canSpinCondition >= 0)
            {
                buttonSpinNow.SetActive(true);
                buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Spin available");
                buttonSpinNow.GetComponent<Bounce>().enabled = true;
            }
            else if (_canSpinCondition < 0 && _canSpinTimeCondition <= 0)
            {
                buttonSpinNow.SetActive(true);
                buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Spin available");
                buttonSpinNow.GetComponent<Bounce>().enabled = true;
            }
            else
            {
                buttonSpinNow.SetActive(true);
                buttonSpinNowText.GetComponent<I2.Loc.Localize>().SetTerm("Get prizes");
                buttonSpinNow.GetComponent<Bounce>().enabled = false;
            }
        }
        else
        {
            buttonSpinNow.SetActive(false);
        }

        // Once all three tutorials are done and the pack has never been enabled or bought, it is
        // enabled with a deadline 48 hours from now and a notification is scheduled. Setting
        // packEnabled means this block runs only once. The pack dialog opens right away only if
        // the pack is already initialised.
        if (GameState.Instance.tutorialComplete == true && GameState.Instance.vendingTutorialComplete == true && GameState.Instance.trickTutorialComplete == true && GameState.Instance.packEnabled == false && GameState.Instance.packPurchased == false)
        {
            GameState.Instance.packEnabled = true;
            GameState.Instance.packTime = DateTime.UtcNow.AddHours(48);

            GameState.Instance.SetUpNotification(3, 0);
            if (GameState.Instance.packInitialised == true)
            {
                GameState.Instance.gameUI.ShowPackDialogue();
            }
        }

        // Hidden here; Update shows it while the pack countdown is running.
        packButton.SetActive(false);

        // The rank is shown as #n only when it is positive; for example, 12 becomes #12.
        if (GameState.Instance.localPlayerRank > 0)
        {
            leaderboardsPositionText.enabled = true;
            leaderboardsPositionText.text = "#" + GameState.Instance.localPlayerRank.ToString();
        }
        else
        {
            leaderboardsPositionText.enabled = false;
        }

        // Leaderboards and challenges unlock after four games, and leaderboards are hidden again
        // when Play Services are unavailable.
        leaderboardsButton.SetActive(GameState.Instance.gamesPlayed >= 4);
        challengesButton.SetActive(GameState.Instance.gamesPlayed >= 4);

        if (AN_GoogleApiAvailability.IsGooglePlayServicesAvailable() != AN_ConnectionResult.SUCCESS)
        {
            leaderboardsButton.SetActive(false);
        }
    }

    public void UpdateNewsfeedInfo()
    {
        // The badge shows the unread count and is hidden when the count is zero.
        if (TopSkaterNewsfeed.Instance.GetUnreadMessagesCount() > 0)
        {
            newsCountHolder.SetActive(true);
            newsCountText.text = TopSkaterNewsfeed.Instance.GetUnreadMessagesCount().ToString();
        }
        else
        {
            newsCountHolder.SetActive(false);
        }
    }

    public void NewsfeedOn(bool _on)
    {
        // Stores the state as well as applying it, so that OnEnable can restore it later.
        newsfeedOn = _on;
        newsfeedHolder.SetActive(newsfeedOn);
    }

    /// <summary>
    /// Plays the start sound, then starts the run announcer and the board's startGame animation
    /// trigger.
    /// </summary>
    public void ButtonPlay()
    {
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_startPlay, transform.position, pitchVariance.None, 1);
        GameState.Instance.StartRunAnnouncer();
        GameState.Instance.board.anim.SetTrigger("startGame");
    }

    public void ButtonNewsfeed()
    {
        TopSkaterNewsfeed.Instance.ShowBoard();

    }

    public void ButtonRateTest()
    {
        TopSkaterRate.Instance.ShowPopupOnConditions();
    }


    public void ButtonMoreGamesTest()
    {
        CompanyInfoManager.Instance.DisplayMoreGamesPage();
    }

    public void ButtonHelpPinata()
    {
        GameState.Instance.gameUI.ShowHelpPinataDialogue();
    }

    public void ButtonPack()
    {
        GameState.Instance.gameUI.ShowPackDialogue();

    }

    /// <summary>
    /// Starts a purchase of the starter pack using its store product id.
    /// </summary>
    public void ButtonBuyStarterPack()
    {
        GameState.Instance.PurchaseItem("flipskater.iap.pack01");
    }

    public void ButtonLeaderboards()
    {
        // If an account has signed in before, sign-in is refreshed and the leaderboard screen is
        // requested. If not, only sign-in is started, so the user has to press the button again.
        // Without Play Services the button is hidden.
        if (AN_GoogleApiAvailability.IsGooglePlayServicesAvailable() == AN_ConnectionResult.SUCCESS)
        {
            if (AN_GoogleSignIn.GetLastSignedInAccount() != null)
            {
                GameState.Instance.GoogleSignIn();

                AN_Games.GetLeaderboardsClient().GetLeaderboardIntent("YOUR_LEADERBOARD_ID", (result) =>
                {
                    if (result.IsSucceeded)
                    {
                        AN_Intent intent = result.Intent;
                        // The leaderboard intent is launched through a proxy activity, which is
                        // finished when the result comes back.
                        AN_ProxyActivity proxy = new AN_ProxyActivity();
                        proxy.StartActivityForResult(intent, (intentResult) =>
                        {
                            proxy.Finish();
                        });
                    }
                    else
                    {
                        Debug.Log("Failed to Get leaderboards Intent " + result.Error.FullMessage);
                    }
                });
            }
            else
            {
                GameState.Instance.GoogleSignIn();
            }
        }
        else
        {
            leaderboardsButton.SetActive(false);
        }

        
    }

    public void SetGroup(string _group)
    {
        // Sets the experiment group that isGroup checks, and updates the debug label with trial,
        // group and user id.
        GameState.Instance.playerGroup = _group;
        GameState.Instance.libraDebugText.text = "Trial: " + GameState.Instance.playerTrial + "\nGroup: " + GameState.Instance.playerGroup + "\nuserId: " + GameState.Instance.userId;

        // Physics2D.gravity is global, so group B plays with a weaker downward gravity of -9,
        // while everyone else gets the standard -9.81.
        if (GameState.Instance.isGroup("B"))
        {
            Physics2D.gravity = new Vector2(0, -9f);

        }
        else
        {
            Physics2D.gravity = new Vector2(0, -9.81f);
        }
    }
}
