/*
 * Runs a two-step rating prompt on one UIDialogue. Init points the dialogue at the main screen and
 * marks the rating as shown, Yes swaps it to the rate-now screen, and the other buttons close it
 * while recording a rating or a dismissal.
 */
using UnityEngine;

using Mit_McServices;
using Mit_McServices.CompanyInfo;

public class UIRateUs : MonoBehaviour
{
	public GameObject mainScreen;
	public GameObject rateNowScreen;

	//-------------------------------//
	public void Init()
	{
		GetComponent<UIDialogue>().dialogue=mainScreen;
		mainScreen.SetActive(false);
		rateNowScreen.SetActive(false);
		GameState.Instance.ratingShown=true;
	}

	//-------------------------------//

	public void ButtonYes()
	{
		GetComponent<UIDialogue>().Close();
		// Closes first, then retargets the shared dialogue and hides both screens so that Show
		// opens only the rate-now screen.
		GetComponent<UIDialogue>().dialogue=rateNowScreen;
		mainScreen.SetActive(false);
		rateNowScreen.SetActive(false);
		GetComponent<UIDialogue>().Show();
	}

	//-------------------------------//

	public void ButtonRateNow()
	{
		GetComponent<UIDialogue>().Close();
		GameState.Instance.rated = true;

		string appId = "com.example.topskater";
		Application.OpenURL("market://details?id="+appId);
    }

	//-------------------------------//

	public void ButtonNotReally()
	{
		GameState.Instance.RatingDismissed();
		GetComponent<UIDialogue>().Close();

		CompanyInfoManager.Instance.DisplayCustomerSupportPage();
    }

	//-------------------------------//

	public void ButtonClose()
	{
		GameState.Instance.RatingDismissed();
		GetComponent<UIDialogue>().Close();
	}

	//-------------------------------//

	void Update()
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer &&
			Input.GetKeyDown(KeyCode.Escape) == true)
		{
			// Escape acts only while either screen is active, and both cases dismiss the prompt.
			if (mainScreen.activeSelf)
			{
				ButtonClose();
			}
			else if (rateNowScreen.activeSelf)
			{
				ButtonClose();
			}
		}
	}
}
