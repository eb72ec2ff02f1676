/*
 * Drives the continue-after-crash dialogue. OnEnable restarts a countdown, words the prompt from
 * the gap to the location highscore and picks the gem or video option, and Update drains the timer
 * image each frame. When the timer runs out or the player closes the dialogue, it closes and play
 * moves to the pinata or game-over state with a match report; paying with gems resumes the game
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//------------------------------------------------//

public class UISaveMe : MonoBehaviour
{
	public Image  timerImage;
	public float  timerStart;
	public float  duration =4.0f;
	public TextMeshProUGUI infoText;

	public GameObject saveMeVideo;
	public GameObject saveMeGems;
	public TextMeshProUGUI gemsCountText;

	//------------------------------------------------//

	void OnEnable()
	{
		timerImage.fillAmount=1.0f;
		timerStart=Time.time;

		// At or above the location highscore the record text is shown; otherwise VALUE is the
		// points still needed, so a highscore of 500 and a score of 320 give 180.
		if (GameState.Instance.board.score>=GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore)
		{
			infoText.GetComponent<I2.Loc.Localize>().SetTerm("New Record Continue to increase it");
		}
		else
		{
			infoText.GetComponent<I2.Loc.Localize>().SetTerm("Don t give up now 26 to beat your Record");
			GameState.SetLocalisedValue(infoText,"VALUE",(GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore-GameState.Instance.board.score).ToString());
		}

		// A positive save-me cost offers the gem option at that price; zero offers the video
		// option.
		if (GameState.Instance.board.saveMeCount>0)
		{
			saveMeVideo.SetActive(false);
			saveMeGems.SetActive(true);
			gemsCountText.text=GameState.Instance.board.saveMeCount.ToString();
		}
		else
		{
			saveMeVideo.SetActive(true);
			saveMeGems.SetActive(false);
		}

		StartCoroutine(SaveMeAnnouncerCoroutine());
	}

	//------------------------------------------//

	private IEnumerator SaveMeAnnouncerCoroutine()
	{
		float waitDuration = 0.3f;
		float startTime = Time.unscaledTime;
		while( ( Time.unscaledTime - startTime ) <= waitDuration )
		{
			yield return null;
		}
	}

	//------------------------------------------//

	public void SaveMeGems()
	{
		// Gold is deducted and the change saved before the board resumes; without enough gold the
		// run ends at game over.
		if (GameState.Instance.goldCount>=GameState.Instance.board.saveMeCount)
		{
			GameState.Instance.goldCount-=GameState.Instance.board.saveMeCount;
			SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, GameState.Instance.board.saveMeCount, "save_me_gems", "save_me");
			SkaterGoliath.Instance.SendCurrencyFlow(0, 1, GameState.Instance.board.saveMeCount, "save_me");
            GameState.Instance.SaveBase();
			GameState.Instance.board.SaveMe();
			GameState.Instance.gameUI.ChangeState(gameState.Game);
		}
		else
		{
			GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
			GetComponent<UIDialogue>().Close();
			GameState.Instance.gameUI.ChangeState(gameState.GameOver);
			SkaterGoliath.Instance.SendMatch();
		}
	}

	//------------------------------------------//

	void Start()
	{
	}
	
	//------------------------------------------//

	void Update()
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer &&
			Input.GetKeyDown(KeyCode.Escape) == true)
		{
			ButtonClose();
		}

		// Fraction of the countdown left, measured in scaled time: with duration 4, one second
		// after OnEnable gives 0.75, and at 4 seconds it reaches 0 and the timeout path runs.
		float fill = ((duration-(Time.time-timerStart))/duration);
		if (fill>0.0f)
		{
			timerImage.fillAmount=fill;
		}
		else
		{
			timerImage.fillAmount=0.0f;
			// time over -> to end scene
			GetComponent<UIDialogue>().Close();
			if (GameState.Instance.pickedUpPinata)
			{
				GameState.Instance.gameUI.ChangeState(gameState.Pinata);
			}
			else
			{
				GameState.Instance.gameUI.ChangeState(gameState.GameOver);
			}
			SkaterGoliath.Instance.SendMatch();
		}
	}

	//------------------------------------------//

	public void ButtonClose()
	{
		GetComponent<UIDialogue>().Close();
		if (GameState.Instance.pickedUpPinata)
		{
			GameState.Instance.gameUI.ChangeState(gameState.Pinata);
		}
		else
		{
			GameState.Instance.gameUI.ChangeState(gameState.GameOver);
		}
		SkaterGoliath.Instance.SendMatch();
	}

	//------------------------------------------//

};
