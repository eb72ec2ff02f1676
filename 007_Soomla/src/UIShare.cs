/*
 * Runs a share prompt. Init records that the prompt was shown. ButtonShare closes the dialogue,
 * hands a localized invitation to AN_WhatsappSharing, then marks and saves the shared flag.
 * ButtonClose reports the dismissal and closes.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using I2.Loc;
using SA.Android.Social;

public class UIShare : MonoBehaviour {

	public void Init(){
        GameState.Instance.sharingShown = true;
        
    }

	public void ButtonShare(){
        GetComponent<UIDialogue>().Close();

        AN_WhatsappSharing sharing = new AN_WhatsappSharing();
        sharing.SetText("Flip Skater: " + LocalizationManager.GetTranslation("This game is cool Give it a try and we can compare scores") + " https://flipskater.example/share");
        sharing.Share();
        // The flag is set as soon as Share() is called, with no check that the user finished
        // sharing, and SaveBase then persists it.
        GameState.Instance.shared = true;
        GameState.Instance.SaveBase();
    }
    public void ButtonClose(){
        GameState.Instance.SharingDismissed();
        GetComponent<UIDialogue>().Close();
    }
}
