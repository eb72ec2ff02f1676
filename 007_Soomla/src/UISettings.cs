/*
 * Drives the settings screen, with GameState.Instance as the single store of the settings.
 * OnEnable shows or hides the option groups and sets every toggle from that shared state. Most
 * button handlers flip a GameState flag, redraw the matching toggle from the new value and play a
 * switch sound. Some also apply side effects: quality settings, music fades, cloud loading, ad
 * consent or Google Play achievements. On Android the back key either closes the sync dialogue or
 * returns to the main menu.
 */
using UnityEngine;
using TMPro;
using SA.Android.Utilities;
using SA.Android.Util;
using SA.Android.Content;
using SA.Android.GMS.Common;
using SA.Android.GMS.Auth;
using SA.Android.GMS.Games;
using SA.Android.App;
using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Common;

public class UISettings : MonoBehaviour
{
    public UIToggle tutorialToggle;
    public UIToggle highDetialToggle;
    public UIToggle saveMeToggle;
    public UIToggle musicToggle;
    public UIToggle sfxToggle;
    public UIToggle announcerToggle;
    public UIToggle targetedAdsToggle;
    public UIToggle leftHandedToggle;
    public UIToggle syncProgressToggle;

    public GameObject targetedAdsGroup;

    public TextMeshProUGUI iCloudText;
    public GameObject UISyncProgress;

    public GameObject syncProgressGroup;
    public GameObject restorePurchasesGroup;
    public GameObject googleAchievementsGroup;
    public GameObject highDetialGroup;

    public TextMeshProUGUI versionText;

    /// <summary>
    /// Runs each time the panel is shown, so the toggles are re-read from GameState rather than
    /// keeping their last visual state. The tutorial toggle is inverted: it shows on while the
    /// tutorial is not complete. The announcer toggle is always shown on.
    /// </summary>
    private void OnEnable()
    {
        highDetialGroup.SetActive(true);
        googleAchievementsGroup.SetActive(true);
        syncProgressGroup.SetActive(false);
        restorePurchasesGroup.SetActive(false);

        iCloudText.enabled = false;
        UISyncProgress.SetActive(false);

        tutorialToggle.SetOn(!GameState.Instance.tutorialComplete);
        highDetialToggle.SetOn(GameState.Instance.highDetail);
        saveMeToggle.SetOn(GameState.Instance.saveMeOn);
        musicToggle.SetOn(GameState.Instance.musicOn);
        sfxToggle.SetOn(GameState.Instance.soundOn);
        leftHandedToggle.SetOn(GameState.Instance.leftHanded);
        announcerToggle.SetOn(true);
        syncProgressToggle.SetOn(GameState.Instance.syncProgress);

        // The targeted-ads row appears only for EU countries. A consent value of 1 shows the
        // toggle on, and any other value shows it off.
        if(GameState.Instance.IsEUCountry(GameState.Instance.userCountry))
        {
            targetedAdsGroup.SetActive(true);
            targetedAdsToggle.SetOn(GameState.Instance.userConsent == 1);
        }
        else
        {
            targetedAdsGroup.SetActive(false);
        }

        // Shows ON for any non-null token. The text component is disabled above, so this line only
        // sets its content.
        iCloudText.text = "iCloud: "+((GameState.Instance.iCloudToken != null)?"ON":"OFF");
        versionText.text = "ver "+Application.version;
    }

    /// <summary>
    /// Android reports the hardware back button as Escape. An open sync dialogue is closed first,
    /// so one press does not also leave the screen.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
			if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(UISyncProgress.activeSelf)
                {
                    UISyncProgress.GetComponent<UIDialogue>().Close();
                }
                else
                {
                    GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
                }
            }
		}
    }

    public void ButtonBack()
    {
        GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
    }

    /// <summary>
    /// Flips the completion flag, resets the try count and copies the new value into the three
    /// related tutorial flags. Turning the tutorial back on (complete becomes false) therefore
    /// re-arms all of them. The "on" sound plays in that case.
    /// </summary>
    public void ButtonTutorial()
    {
        GameState.Instance.tutorialComplete = !GameState.Instance.tutorialComplete;
        tutorialToggle.SetOn(!GameState.Instance.tutorialComplete);
        GameState.Instance.tutorialTries = 0;
        GameState.Instance.trickTutorialComplete =
        GameState.Instance.trickCombineTutorialComplete =
        GameState.Instance.vendingTutorialComplete = GameState.Instance.tutorialComplete;

        if (GameState.Instance.tutorialComplete == false)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1f);
        }
    }

    /// <summary>
    /// No switch sound plays here. When on, all shadows are enabled and masterTextureLimit 0 keeps
    /// full-resolution textures. When off, shadows are disabled and a limit of 1 drops the top mip
    /// level, so textures render at half resolution.
    /// </summary>
    public void ButtonHighDetail()
    {
        GameState.Instance.highDetail = !GameState.Instance.highDetail;
        highDetialToggle.SetOn(GameState.Instance.highDetail);

        if (GameState.Instance.highDetail == true)
        {
            QualitySettings.shadows = (ShadowQuality)ShadowQuality.All;
            QualitySettings.masterTextureLimit = 0; //High Quality 
        }
        else
        {
            QualitySettings.shadows = (ShadowQuality)ShadowQuality.Disable;
            QualitySettings.masterTextureLimit = 1; //Med Quality 
        }
    }

    public void ButtonSaveMe()
    {
        GameState.Instance.saveMeOn = !GameState.Instance.saveMeOn;
        saveMeToggle.SetOn(GameState.Instance.saveMeOn);

        if (GameState.Instance.saveMeOn == false)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1f);
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
        }
    }
    
    /// <summary>
    /// The fade starts before the switch sound, so the sound plays whatever the new music state is.
    /// </summary>
    public void ButtonMusic()
    {
        GameState.Instance.musicOn = !GameState.Instance.musicOn;
        musicToggle.SetOn(GameState.Instance.musicOn);

        if (GameState.Instance.musicOn == true)
            GameState.Instance.FadeInMusic();
        else
            GameState.Instance.FadeOutMusic();

        if (GameState.Instance.musicOn == false)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1f);
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
        }
    }
    
    /// <summary>
    /// Turning effects off stops the environment's AudioSource and plays no switch sound. Turning
    /// them on plays the "on" sound.
    /// </summary>
    public void ButtonSfx()
    {
        GameState.Instance.soundOn = !GameState.Instance.soundOn;
        sfxToggle.SetOn(GameState.Instance.soundOn);

        if (GameState.Instance.soundOn == false)
        {
            GameState.Instance.environment.GetComponent<AudioSource>().Stop();
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
        }
    }

    public void ButtonLeftHanded()
    {
        GameState.Instance.leftHanded = !GameState.Instance.leftHanded;
        leftHandedToggle.SetOn(GameState.Instance.leftHanded);

        if (GameState.Instance.leftHanded  == false)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1f);
        }
        else
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
        }
    }

    /// <summary>
    /// Enabling sync always shows the dialogue. The flag is set, and cloud data loaded, only when
    /// the iCloud token is non-null and non-empty. Otherwise the flag stays false, so the toggle
    /// redrawn at the end stays off. Disabling only clears the flag and leaves loaded data alone.
    /// </summary>
    public void ButtonSyncProgress()
    {
        if(!GameState.Instance.syncProgress)
        {
            UISyncProgress.GetComponent<UIDialogue>().Show();
            if(GameState.Instance.iCloudToken != null && !GameState.Instance.iCloudToken.Equals(""))
            {
                GameState.Instance.syncProgress = true;
                SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
                GameState.Instance.data.LoadCloudData();
            }
        }
        else
        {
            GameState.Instance.syncProgress = false;
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1f);
        }

        syncProgressToggle.SetOn(GameState.Instance.syncProgress);
    }

    public void ButtonAnnouncer()
    {
    }

    /// <summary>
    /// Tapping while consent is 1 does not revoke it. It opens the GDPR dialogue and reports an
    /// impression, and consent stays 1. Any other value is set to 1, reported as a click and
    /// applied through RefreshGDPR. The "on" sound plays in both branches.
    /// </summary>
    public void ButtonTargetedAds()
    {
        if(GameState.Instance.userConsent == 1)
        {
            GameState.Instance.gameUI.ShowGDPRDialogue("settings_popup");
            SkaterGoliath.Instance.SendPrivacyPolicyConsent("impression", "", "settings_popup");
        }
        else
        {
            GameState.Instance.userConsent = 1;
            SkaterGoliath.Instance.SendPrivacyPolicyConsent("click", "gave_ad_permission", "settings");
            RefreshGDPR();
        }

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1f);
    }

    /// <summary>
    /// Redraws the toggle, saves the base data and then passes consent to the ad configurator as a
    /// boolean, true only when userConsent equals 1.
    /// </summary>
    public void RefreshGDPR()
    {
        targetedAdsToggle.SetOn(GameState.Instance.userConsent==1);
        GameState.Instance.SaveBase();
        bool resp = (GameState.Instance.userConsent==1)?true:false;
        Mc.Ads.Configurator.SetUserConsentGDPR(resp);
    }

    public void RestoreIAP()
    {
    }

    /// <summary>
    /// Proceeds only when the availability check returns 0, Google Play services' success code.
    /// With a previously signed-in account it signs in again and requests the achievements intent.
    /// Without one it only starts sign-in and does not request achievements here.
    /// </summary>
    public void ButtonGoogleAchievements()
    {
        if(AN_GoogleApiAvailability.IsGooglePlayServicesAvailable() == 0)
        {
            if(AN_GoogleSignIn.GetLastSignedInAccount() != null)
            {
                GameState.Instance.GoogleSignIn();
                AN_Games.GetAchievementsClient().GetAchievementsIntent((result)=>
                {
                    if(result.IsSucceeded)
                    {
                        AN_Intent intent = result.Intent;
                        // A proxy activity launches the achievements intent. When that activity
                        // returns, the proxy is finished whatever the result.
                        AN_ProxyActivity proxy = new AN_ProxyActivity();
                        
                        proxy.StartActivityForResult(intent, (intentResult) =>
                        {
                            proxy.Finish();
                        });
                    }
                    else
                    {
                        Debug.Log("Failed to Get Achievements Intent " + result.Error.FullMessage);
                    }
                });
            }
            else
            {
                GameState.Instance.GoogleSignIn();
            }
        }
    }

}
