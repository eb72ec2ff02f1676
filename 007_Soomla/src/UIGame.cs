/*
 * Drives the in-run HUD: trick buttons, trick score pop-up, hype bar, pause dialog and tutorial
 * overlays. OnEnable hides the overlays, shows buttons only for unlocked, activated tricks and may
 * start a tutorial. During a trick, callers use StartTrickInfo, UpdateTrickScore and
 * HideTrickInfo, and SetHype drives the bar. Pause, debug and most tutorial screens freeze play by
 * setting Time.timeScale to 0, and the pause and tutorial handlers set it back to 1. The tutorial
 * is keyed on tutorialStep, which ContinueTutorial reads to pick a screen and
 * TutorialButtonPressed reads to dismiss it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using MU.Goliath;
using Soomla.Store;

public class UIGame : MonoBehaviour
{
	public GameObject target;
	public GameObject buttonDebug;
	public GameObject UIPause;
    public GameObject UITutorial;
    public TextMeshProUGUI debugText;
	public TextMeshProUGUI speedText;
	public TextMeshProUGUI scoreText;
	public TextMeshProUGUI bestScoreText;
	public TextMeshProUGUI pickupText;
	public TextMeshProUGUI landingText;
	public RectTransform trickButtonsHolder;
	public GameObject[] trickButtons;
	public TextMeshProUGUI[] trickScores;
	public GameObject trickInfo;
	public Image trickNameImage;
	public Image trickScoreImage;
	public Image trickMultiplierImage;
	public TextMeshProUGUI trickName;
	public TextMeshProUGUI trickScore;
    public TextMeshProUGUI trickMultiplier;
    public string[] trickNames;
    public GameObject hypeInfo;
    public Image hypeFill;
    /// <summary>
    /// Set true when tutorial step 0 is shown and false once step 2 is shown; reported with the
    /// "spin_completed" event at step 3.
    /// </summary>
    bool spinned_at_first_try = true;
    /// <summary>
    /// Set to the current trick by StartTrickInfo and cleared to -1 by OnRamp(true).
    /// </summary>
    int lastTrickId = -1;

    public int tutorialStep = 0;
    public GameObject tryAgainText;
    public GameObject[] tutorialSteps;

    public GameObject stepNewTrick;
    public GameObject stepNewTrickTapRight;
    public GameObject stepNewTrickTapLeft;
    public GameObject stepNewTrickPanel;

    public GameObject stepCombineTricks;
    public GameObject stepCombineTricksTapRight;
    public GameObject stepCombineTricksTapLeft;
    public GameObject stepCombineTricksPanel;

    /// <summary>
    /// The pending fade-out, kept so a new trick can stop it before it hides the pop-up
    /// mid-display.
    /// </summary>
    IEnumerator trickInfoCoroutine;

    public GameObject continueText;
    public Blink blink;
    public AudioSource scoreSfx;
    public Image angleImage;
    public Image currentAngleImage;
    public Image currentAngleImage2;

	void Start()
	{
	}
	
	void OnEnable()
	{
		angleImage.gameObject.SetActive(false);
		
		if (!Debug.isDebugBuild)
		{
			buttonDebug.SetActive(false);
		}
		
		continueText.SetActive(false);
		blink.enabled = false;
		
		UIPause.SetActive(false);
        UITutorial.SetActive(false);

        stepNewTrick.SetActive(false);
        stepNewTrickPanel.SetActive(false);

        stepCombineTricks.SetActive(false);
        stepCombineTricksPanel.SetActive(false);

        // The fade writes into the image material's alpha, so a fade cut short by disabling would
        // leave it low; it is reset to opaque here.
        trickNameImage.material.color = Color.white;
		if (trickInfoCoroutine!=null) StopCoroutine(trickInfoCoroutine);
		trickInfo.SetActive(false);

		hypeInfo.SetActive(false);

        trickButtonsHolder.gameObject.SetActive(GameState.Instance.tricksOn);

        SetTricksPosition();

        for (int i = 0; i < trickButtons.Length; i++)
		{
			if (trickButtons[i] != null)
			{
				trickButtons[i].SetActive(false);
			}
		}

		// trickButtons is indexed in step with data.tricks, so it needs at least as many entries.
		// For example, a trick at index 2 with id 3 that is unlocked and activated shows
		// trickButtons[2]; entries with id 0 or less stay hidden.
		for (int i = 0; i < GameState.Instance.data.tricks.Count; i++)
		{
			if (GameState.Instance.data.tricks[i].id > 0)
			{
				if (GameState.Instance.data.tricks[i].unlocked)
				{
					trickButtons[i].SetActive(GameState.Instance.data.tricks[i].activated);
				}
				else
				{
					trickButtons[i].SetActive(false);
				}
			}
		}


        // The basic tutorial restarts from step 0 until it is complete. Only after that is the
        // combine-tricks tutorial offered, and only when exactly three tricks are active.
        if (!GameState.Instance.tutorialComplete)
        {
            tutorialStep = 0;
            ContinueTutorial();
        }
        else if (!GameState.Instance.trickCombineTutorialComplete && GameState.Instance.data.GetActiveTrickCount() == 3)
        {
            StepCombineTricks();
        }

        GameState.SetLocalisedValue(bestScoreText, "BEST", GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore.ToString());
    }

    public void SetTricksPosition()
    {
        // Right-handed players get the button column anchored to the middle of the right edge, 50
        // units in and 100 down. Left-handed players get the mirror image at the left edge, 20
        // units in.
        if (!GameState.Instance.leftHanded)
        {

            trickButtonsHolder.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
            trickButtonsHolder.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
            trickButtonsHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, -100);
            trickButtonsHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 500);

        }
        else 
        {
            trickButtonsHolder.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
            trickButtonsHolder.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
            trickButtonsHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(20, -100);
            trickButtonsHolder.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 500);
        }

        // Trick Score Text alignment

        for (int i = 0; i < trickScores.Length; i++)
        {
            if (trickScores[i] != null)
            {
                // Score labels align right when the column is on the left, and left when it is on
                // the right.
                trickScores[i].alignment = GameState.Instance.leftHanded ? TextAlignmentOptions.Right : TextAlignmentOptions.Left;
            }
        }
    }

	
	void Update()
	{
        // The Android back key toggles pause. If the pause dialog is open, it closes it and
        // resumes; otherwise it calls PauseButon, which does nothing after a crash.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (UIPause.activeSelf)
            {
                UIPause.GetComponent<UIDialogue>().Close();
                UnpauseButon();
            }
            else
            {
                PauseButon();
            }
        }

        // On the aligned-board step, the blink hint turns on after five seconds. Unscaled time is
        // used because this step sets timeScale to 0. Every other frame falls through and keeps
        // the blink off.
        if (tutorialStep == 3)
        {
            if (tutorialSteps[3].activeSelf)
            {
                if (Time.unscaledTime - stepAlignedStart > 5)
                {
                    blink.enabled = true;
                    return;
                }
            }
        }
        blink.enabled = false;
    }
	
	
	public void DebugButton()
	{
		// Acts only in debug builds and only while the board hasn't crashed: it stops the board
		// sound and freezes time before showing the debug panel.
		if (Debug.isDebugBuild)
		{
			if (!GameState.Instance.board.crashed)
			{
				GameState.Instance.board.boardSfx.Stop();
				Time.timeScale = 0;
				GameState.Instance.gameUI.UIDebug.SetActive(true);
			}
		}
	}
	
	public void OnRamp(bool _onRamp)
	{
		if (_onRamp)
		{
			lastTrickId = -1;
		}
	}
	
	public void StartTrickInfo(int _trickId, int _score, float _multi)
	{
		if (trickInfoCoroutine!=null) StopCoroutine(trickInfoCoroutine);

		lastTrickId = _trickId;

		SetColorsAlpha(1f);

		// Trick ids start at 1, so id 1 maps to trickNames[0]; the id must lie between 1 and
		// trickNames.Length.
		trickName.text = trickNames[_trickId - 1];

		// Clears the remembered score so the next UpdateTrickScore call writes its text.
		prevTrickScore = -1;

		trickScoreImage.enabled = true;
		trickScore.enabled = true;
		trickScore.text = _score.ToString();

		// The multiplier shows only above 1; 1.5 is written as "1.5x" and 2 as "2.0x".
		if (_multi > 1)
		{
			trickMultiplierImage.enabled = true;
			trickMultiplier.enabled = true;
			trickMultiplier.text = string.Format ("{0:F1}x", _multi);
		}
		else
		{
			trickMultiplierImage.enabled = false;
			trickMultiplier.enabled = false;
		}

		trickInfo.SetActive(true);

		scoreSfxPitch = 0.9f;
	}

	public void UpdateTrickScore(int _score)
	{
		trickScoreImage.enabled = true;
		trickScore.enabled = true;
		// The text is rewritten only when the value changes, so per-frame calls with the same
		// score don't rebuild the label.
		if (prevTrickScore != _score)
		{
			trickScore.text = _score.ToString();
			prevTrickScore = _score;
		}
	}
	
	public void HideTrickInfo()
	{
		float duration = 0.7f;
		
		if (trickInfoCoroutine!=null) StopCoroutine(trickInfoCoroutine);
		trickInfoCoroutine = FadeOutTrickInfo(duration);
		
		// A coroutine can't start on an inactive object. In that case the pop-up is left as it is
		// until OnEnable hides it.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(trickInfoCoroutine);
		}
	}
	
	public IEnumerator FadeOutTrickInfo(float _duration)
	{
		// All three image materials fade linearly over _duration, starting from the name image's
		// color. The labels instead lerp from their current color each frame with t = elapsed³ /
		// _duration, so they fade slowly and then quickly: at 0.35 s of 0.7 s, t is about 0.06.
		Color startColor = trickNameImage.material.color;
		float startTime = Time.time;
		
		while (Time.time - startTime <= _duration)
		{
			float elapsed = Time.time - startTime;
			
			trickNameImage.material.color = Color.Lerp(startColor, new Color(startColor.r, startColor.g, startColor.b, 0), elapsed / _duration);
			trickScoreImage.material.color = Color.Lerp(startColor, new Color(startColor.r, startColor.g, startColor.b, 0), elapsed / _duration);
			trickMultiplierImage.material.color = Color.Lerp(startColor, new Color(startColor.r, startColor.g, startColor.b, 0), elapsed / _duration);
			
			trickName.color = Color.Lerp(trickName.color, new Color(trickName.color.r, trickName.color.g, trickName.color.b, 0), elapsed * elapsed * elapsed / _duration);
			trickScore.color = Color.Lerp(trickScore.color, new Color(trickScore.color.r, trickScore.color.g, trickScore.color.b, 0), elapsed * elapsed * elapsed / _duration);
			trickMultiplier.color = Color.Lerp(trickMultiplier.color, new Color(trickMultiplier.color.r, trickMultiplier.color.g, trickMultiplier.color.b, 0), elapsed * elapsed * elapsed / _duration);
			
			yield return null;
		}
		
		// Only the name image's material gets full alpha back here; the other two regain it
		// through SetColorsAlpha(1) on the next trick.
		trickInfo.SetActive(false);
		trickNameImage.material.color = new Color(startColor.r, startColor.g, startColor.b, 1);
	}
	
	public void SetColorsAlpha(float _alpha)
	{
		Color color = trickNameImage.material.color;
		trickNameImage.material.color = new Color(color.r, color.g, color.b, _alpha);
		
		color = trickScoreImage.material.color;
		trickScoreImage.material.color = new Color(color.r, color.g, color.b, _alpha);
		
		color = trickMultiplierImage.material.color;
		trickMultiplierImage.material.color = new Color(color.r, color.g, color.b, _alpha);

		trickName.color = new Color(trickName.color.r, trickName.color.g, trickName.color.b, _alpha);
		trickScore.color = new Color(trickScore.color.r, trickScore.color.g, trickScore.color.b, _alpha);
		trickMultiplier.color = new Color(trickMultiplier.color.r, trickMultiplier.color.g, trickMultiplier.color.b, _alpha);
	}

    public void SetHype(float _value, float _max)
    {
        // The bar shows only for a positive value and a nonzero maximum; for example, 30 of 120
        // fills it to 0.25.
        if (_value > 0 && _max != 0)
        {
            hypeInfo.SetActive(true);

            hypeFill.fillAmount = _value / _max;
        }
        else
        {
            hypeInfo.SetActive(false);
        }
    }
	
	public void Reset()
	{
		GameState.Instance.board.Reset ();
	}
	
	public void PauseButon()
	{
		// Does nothing after a crash. When music is on, it plays at quarter volume while paused.
		if (!GameState.Instance.board.crashed)
		{
			GameState.Instance.board.boardSfx.Stop();
			
			Time.timeScale = 0;
			UIPause.GetComponent<UIDialogue>().Show();
			
			if (GameState.Instance.musicOn)
			{
				GameState.Instance.SetMusicVolume(0.25f);
				GameState.Instance.FadeInMusic();
			}
		}
	}
	
	public void ExitButton()
	{
		// Time is restored first so the board and later play don't start frozen from the pause.
		Time.timeScale = 1.0f;
		GameState.Instance.board.Reset ();
		GameState.Instance.ClearPickups();

        GameState.Instance.board.ClearPinata();

    }
	
	public void UnpauseButon()
	{
		Time.timeScale = 1.0f;
		GameState.Instance.FadeOutMusic();
	}


    public void ContinueTutorial()
    {
        // Steps 1 to 3 freeze time until the tutorial button is pressed; steps 0 and 4 leave
        // timeScale as it is.
        switch (tutorialStep)
        {
            case 0:
                spinned_at_first_try = true;
                tryAgainText.SetActive(GameState.Instance.tutorialTries > 0);
                EnableTutorialStep(0);
                UITutorial.SetActive(true);
                break;
            case 1:
                GameState.Instance.board.boardSfx.Stop();
                Time.timeScale = 0f;
                EnableTutorialStep(1);
                UITutorial.SetActive(true);
                break;
            case 2:
                spinned_at_first_try = false;
                Time.timeScale = 0f;
                EnableTutorialStep(2);
                UITutorial.SetActive(true);
                break;
            case 3:
                Time.timeScale = 0f;
                EnableTutorialStep(3);
                UITutorial.SetActive(true);
                continueText.SetActive(false);

                // Start of the five-second wait after which Update turns on the blink hint.
                stepAlignedStart = Time.unscaledTime;

		        SkaterGoliath.Instance.SendTutorial("spin_completed", spinned_at_first_try);
                break;
            case 4:
                EnableTutorialStep(4);
                UITutorial.SetActive(true);
                break;
        }
    }

    float stepAlignedStart;

    public void TutorialButtonPressed()
    {
        // Only steps 0 and 1 advance tutorialStep (0 to 1, 1 to 2); later steps are reached only
        // by assigning the public field. Every case except 0 resumes time.
        switch (tutorialStep)
        {
            case 0:
                tutorialStep = 1;
                UITutorial.SetActive(false);
                // Starts the drop-in only if the board isn't already animating or dropping in, so
                // a second drop-in isn't launched on top of the first.
                if (!GameState.Instance.board.animating && !GameState.Instance.board.dropInRunning)
                {
                    GameState.Instance.board.anim.SetTrigger("dropIn");
                    StartCoroutine(GameState.Instance.board.DropIn());
                }
                break;
            case 1:
                Time.timeScale = 1.0f;
                tutorialStep = 2;
                UITutorial.SetActive(false);
                break;
            case 2:
                Time.timeScale = 1.0f;
                UITutorial.SetActive(false);
                break;
            case 3:
                Time.timeScale = 1.0f;
                UITutorial.SetActive(false);
		        SkaterGoliath.Instance.SendTutorial("board_aligned", false);
                break;
            case 4:
                Time.timeScale = 1.0f;
                UITutorial.SetActive(false);
		        SkaterGoliath.Instance.SendTutorial("spin_more_to_go_higher", false);
                break;

            default:
                Time.timeScale = 1.0f;
                UITutorial.SetActive(false);
                break;

        }
    }

    public void EnableTutorialStep(int _id)
    {
        // Shows only the step whose index equals _id; passing -1 hides them all.
        for (int i = 0; i < tutorialSteps.Length; i++)
        {
            if (tutorialSteps[i] != null)
            {
                tutorialSteps[i].SetActive(i == _id);
            }
        }
    }

    /// <summary>
    /// Clears the numbered steps, freezes play and shows the new-trick hint, with the tap marker on
    /// the player's handed side.
    /// </summary>
    public void StepNewTrick()
    {
        Time.timeScale = 0;
        EnableTutorialStep(-1);
        UITutorial.SetActive(true);

        stepNewTrick.SetActive(true);

        stepNewTrickTapRight.SetActive(!GameState.Instance.leftHanded);
        stepNewTrickTapLeft.SetActive(GameState.Instance.leftHanded);

        stepNewTrickPanel.SetActive(true);
    }

    public void StepNewTrickComplete()
    {
        GameState.Instance.trickTutorialComplete = true;

        Time.timeScale = 1;
        UITutorial.SetActive(false);

        stepNewTrick.SetActive(false);
        stepNewTrickPanel.SetActive(false);
    }

    /// <summary>
    /// Same layout as StepNewTrick, for the combine-tricks hint that OnEnable offers once three
    /// tricks are active.
    /// </summary>
    public void StepCombineTricks()
    {
        Time.timeScale = 0;
        EnableTutorialStep(-1);
        UITutorial.SetActive(true);

        stepCombineTricks.SetActive(true);

        stepCombineTricksTapRight.SetActive(!GameState.Instance.leftHanded);
        stepCombineTricksTapLeft.SetActive(GameState.Instance.leftHanded);

        stepCombineTricksPanel.SetActive(true);
    }

    public void StepCombineTricksComplete()
    {
        GameState.Instance.trickCombineTutorialComplete = true;

        Time.timeScale = 1;
        UITutorial.SetActive(false);

        stepCombineTricks.SetActive(false);
        stepCombineTricksPanel.SetActive(false);
    }

    /// <summary>
    /// Last score written by UpdateTrickScore; -1 means nothing has been written since the last
    /// StartTrickInfo.
    /// </summary>
    int prevTrickScore = -1;
	
	float scoreSfxPitch = 0.9f;
}
