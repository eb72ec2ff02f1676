/*
 * A pop-up that restores its original background color and dialogue scale each time it opens, then
 * eases the dialogue in through GameState; Close only deactivates it. On Android, every active
 * instance also listens for the back key, and a static frame stamp lets one press close at most
 * one of the listed pop-ups.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Soomla.Store;
using MU.Goliath;




public class UIDialogue : MonoBehaviour
{
	public GameObject background;
	public GameObject dialogue;
	Color bgcolor;
	Vector3 scale;
	/// <summary>
	/// Shared by all instances; holds the frame in which a back press was last handled, so several
	/// open dialogs can't each act on the same press.
	/// </summary>
	static int backFrame = -1;
	void Awake()
	{
		// Cached once so Show can undo any color or scale changes left over from an earlier
		// opening.
		bgcolor = background.GetComponent<Image>().color;
		scale = dialogue.transform.localScale;
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		background.GetComponent<Image>().color = bgcolor;
		dialogue.transform.localScale = scale;
		GameState.Instance.EaseIn(dialogue, 0.3f);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}


    private void Update()
    {
        // Every active dialog runs this check, and the Android back key closes only the first open
        // pop-up in this fixed order: the first dialog to see the press in a frame takes it.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && backFrame != Time.frameCount)
        {
            backFrame = Time.frameCount;
            if (GameState.Instance.gameUI.UINotEnoughCoins.activeSelf)
            {
                GameState.Instance.gameUI.UINotEnoughCoins.GetComponent<UIDialogue>().Close();
                return;
            }

            if (GameState.Instance.gameUI.UINotEnoughGems.activeSelf)
            {
                GameState.Instance.gameUI.UINotEnoughGems.GetComponent<UIDialogue>().Close();
                return;
            }

            if (GameState.Instance.gameUI.UIHelpPinata.activeSelf)
            {
                GameState.Instance.gameUI.UIHelpPinata.GetComponent<UIDialogue>().Close();
                return;
            }

            if (GameState.Instance.gameUI.UIHelpChallenges.activeSelf)
            {
                GameState.Instance.gameUI.UIHelpChallenges.GetComponent<UIDialogue>().Close();
                return;
            }
        }
    }
}
