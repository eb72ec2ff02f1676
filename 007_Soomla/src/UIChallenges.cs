/*
 * Runs the daily challenges screen. The first Show calls Init, which builds one list item per
 * active challenge. UpdateItemsInfo keeps those items in line with GameState's activeChallenges. A
 * skip is handled in two steps: SkipChallenge starts an ad, and SkipChallengeAdFinished replaces
 * the challenge. Claiming a completed challenge pays 50 coins. Once every challenge is complete, a
 * bonus box can be opened once, and it hands the prize to UIChallengePrizeDialogue. Update counts
 * down to challengesTime and requests a new set of challenges once that time has passed.
 */
using UnityEngine;
using System.Collections;
using System;
using TMPro;

public class UIChallenges : MonoBehaviour 
{
	/// <summary>
	/// The two debug buttons are active only in debug builds. Both Start and Show apply this rule.
	/// </summary>
	public GameObject buttonDebug1;
	public GameObject buttonDebug2;

	public GameObject ChallengesHolder;

	/// <summary>
	/// The screen that ButtonBack returns to. Store and Vending are never stored here, so coming
	/// back from a shop keeps the earlier screen as the Back target.
	/// </summary>
	public gameState previousGameState;

	public TextMeshProUGUI timerText;
	public TextMeshProUGUI infoText;

	public GameObject buttonOpenBox;

	public GameObject UIPrize;

	/// <summary>
	/// One item per active challenge, created in Init. It stays null until Init runs, and
	/// UpdateItemsInfo does nothing while it is null.
	/// </summary>
	private GameObject[] challengeItems;

	/// <summary>
	/// Written by SkipChallenge and ClaimChallenge. SkipChallengeAdFinished reads it to find which
	/// challenge to replace.
	/// </summary>
	private int currentChallengeId;

	public GameObject UIComplete;
	public TextMeshProUGUI completeInfoText;

	public GameObject chestHolder;

	/// <summary>
	/// Set by Init so that Show builds the item list only once.
	/// </summary>
	private bool inited = false;
	public Animator anim;

	void Awake()
	{
	}

	/// <summary>
	/// Creates one ChallengeItem per active challenge and fills in its title. The target goes into
	/// the VALUE slot of the localised description and the rule value into VALUE2. Values flagged
	/// as float use one decimal, so a target of 2.5 reads "2.5". Progress for a float challenge
	/// reads like "1.0/2.5". Otherwise the current value is rounded with F0 and the target uses its
	/// default format, such as "3/10".
	/// </summary>
	public void Init()
	{
		challengeItems = new GameObject[GameState.Instance.data.activeChallenges.Count];

		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++)
		{
			Data.Challenge challengeData = GameState.Instance.data.activeChallenges[a];

			challengeItems[a] = Instantiate(Resources.Load(GameState.prefabsPath+"ChallengeItem"), Vector3.zero, Quaternion.identity) as GameObject;
			challengeItems[a].SetActive(true);

			challengeItems[a].GetComponent<ChallengeItem>().challengeId = challengeData.id;
			challengeItems[a].GetComponent<ChallengeItem>().title.SetText(challengeData.title);
			challengeItems[a].GetComponent<ChallengeItem>().description.GetComponent<I2.Loc.Localize>().SetTerm(challengeData.description);

			GameState.SetLocalisedValue(challengeItems[a].GetComponent<ChallengeItem>().description,"VALUE",challengeData.isFloat ? challengeData.targetValue.ToString("F1") : challengeData.targetValue.ToString());
			GameState.SetLocalisedValue(challengeItems[a].GetComponent<ChallengeItem>().description,"VALUE2",challengeData.isRuleFloat ? challengeData.ruleValue.ToString("F1") : challengeData.ruleValue.ToString());

			if(GameState.Instance.data.activeChallenges[a].isFloat)
			{
				challengeItems[a].GetComponent<ChallengeItem>().progress.SetText(challengeData.currentValue.ToString("F1")+"/"+challengeData.targetValue.ToString("F1"));
			}
			else
			{
				challengeItems[a].GetComponent<ChallengeItem>().progress.SetText(challengeData.currentValue.ToString("F0")+"/"+challengeData.targetValue);
			}

			// Passing false for worldPositionStays keeps the item's local layout values when it
			// moves under the holder.
			challengeItems[a].transform.SetParent(ChallengesHolder.transform,false);
		}

        // Set before UpdateItemsInfo. The array is already filled at this point, so the refresh
        // below can set each item's buttons and progress state.
        inited = true;

		UpdateItemsInfo();
	}

    void Start()
    {
		if(Debug.isDebugBuild)
		{
			buttonDebug1.SetActive(true);
			buttonDebug2.SetActive(true);
		}
		else
		{
			buttonDebug1.SetActive(false);
			buttonDebug2.SetActive(false);
		}
    }

	/// <summary>
	/// Every frame, counts down to challengesTime. Only the hours and minutes parts are shown: 5
	/// hours 7 minutes fills HOURS with 5 and MINUTES with 07. Once the time has passed, the timer
	/// is hidden and ResetChallenges is called.
	/// </summary>
	void Update()
	{
		TimeSpan timeSpan = GameState.Instance.challengesTime - DateTime.UtcNow;

		if(timeSpan.TotalSeconds > 0)
		{
			timerText.enabled = true;

			timerText.GetComponent<I2.Loc.Localize>().SetTerm("New Daily Challenges in 22h 12m");
			GameState.SetLocalisedValue(timerText,"HOURS",string.Format("{0}",timeSpan.Hours),"MINUTES",string.Format("{0:D2}",timeSpan.Minutes));
		}
		else
		{
			timerText.enabled = false;

			ResetChallenges();
		}
	}

	/// <summary>
	/// Builds the list on first use and hides the completion, prize and chest views. It also clears
	/// the menu badge and records where Back should lead before redrawing the items.
	/// </summary>
	public void Show()
	{
        if (!inited)
        {
            Init();
        }

        if (Debug.isDebugBuild)
        {
            buttonDebug1.SetActive(true);
            buttonDebug2.SetActive(true);
        }
        else
        {
            buttonDebug1.SetActive(false);
            buttonDebug2.SetActive(false);
        }

        UIComplete.SetActive(false);

		UIPrize.SetActive(false);

		chestHolder.SetActive(false);

		GameState.Instance.challengesBadgeOn = false;

		if(GameState.previousGameState != gameState.Store && GameState.previousGameState != gameState.Vending)
		{
			previousGameState = GameState.previousGameState;
		}
			
		UpdateItemsInfo();
	}

	/// <summary>
	/// Only stores the id and requests ad 6. The replacement itself happens in
	/// SkipChallengeAdFinished.
	/// </summary>
	public void SkipChallenge(int _challengeId)
	{
		currentChallengeId = _challengeId;

		GameState.Instance.ShowAd(6);
	}

	/// <summary>
	/// Finds the stored challenge by id, asks ReplaceChallenge for a new one and copies its fields
	/// into the existing list entry. That entry is then marked as skipped and saved.
	/// </summary>
	public void SkipChallengeAdFinished()
	{
		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++)
		{
			if(currentChallengeId == GameState.Instance.data.activeChallenges[a].id)
			{
				Data.Challenge newData = GameState.Instance.data.ReplaceChallenge(GameState.Instance.data.activeChallenges[a]);

				// Skip event
				SkaterGoliath.Instance.SendDailyMissionSkip(
					GameState.Instance.data.activeChallenges[a].description, GameState.Instance.data.activeChallenges[a].targetValue, GameState.Instance.data.activeChallenges[a].ruleValue,
					newData.description, newData.targetValue, newData.ruleValue
				);

				// The fields are overwritten only after the skip event has already read the old
				// description, target and rule values.
				GameState.Instance.data.activeChallenges[a].id = newData.id;
				GameState.Instance.data.activeChallenges[a].title = newData.title;
				GameState.Instance.data.activeChallenges[a].description = newData.description;
				GameState.Instance.data.activeChallenges[a].isFloat = newData.isFloat;
				GameState.Instance.data.activeChallenges[a].isRuleFloat = newData.isRuleFloat;
				GameState.Instance.data.activeChallenges[a].currentValue = newData.currentValue;
				GameState.Instance.data.activeChallenges[a].targetValue = newData.targetValue;
				GameState.Instance.data.activeChallenges[a].ruleValue = newData.ruleValue;
				// Marking the entry as skipped makes UpdateItemsInfo hide the skip buttons on
				// every unfinished challenge, which limits the set to one skip.
				GameState.Instance.data.activeChallenges[a].skipped = true;

				GameState.Instance.SaveBase();

				UpdateItemsInfo();
			}
		}
	}

	/// <summary>
	/// Pays 50 coins only for a challenge that matches the id, is completed and has not yet been
	/// claimed. The flag is set first, and the return after the first match stops a second payout
	/// in the same call.
	/// </summary>
	public void ClaimChallenge(int _challengeId)
	{
		currentChallengeId = _challengeId;

		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++)
		{
			if(currentChallengeId == GameState.Instance.data.activeChallenges[a].id && GameState.Instance.data.activeChallenges[a].completed && GameState.Instance.data.activeChallenges[a].rewardClaimed == false)
			{
				GameState.Instance.data.activeChallenges[a].rewardClaimed = true;
				GameState.Instance.coinsCount += 50;
                SkaterGoliath.Instance.SendCurrencyFlow(1, 0, 50, "challenge_finished");
                GameState.Instance.SaveBase();
				GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

				GameState.SetLocalisedValue(completeInfoText,"VALUE",GameState.Instance.data.activeChallenges[a].title);

				UIComplete.GetComponent<UIDialogue>().Show();

				SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_prize, transform.position, 1f, 1f);

				UpdateItemsInfo();

				return;
			}
		}
	}

	/// <summary>
	/// Position a in activeChallenges is used to index challengeItems, so the list must not hold
	/// more entries than Init created items.
	/// </summary>
	public void UpdateItemsInfo()
	{
		if(challengeItems == null)
			return;

		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++)
		{
			Data.Challenge challengeData = GameState.Instance.data.activeChallenges[a];

			challengeItems[a].GetComponent<ChallengeItem>().challengeId = challengeData.id;
			challengeItems[a].GetComponent<ChallengeItem>().title.SetText(challengeData.title);
			challengeItems[a].GetComponent<ChallengeItem>().description.GetComponent<I2.Loc.Localize>().SetTerm(challengeData.description);

			GameState.SetLocalisedValue(challengeItems[a].GetComponent<ChallengeItem>().description,"VALUE",challengeData.isFloat ? challengeData.targetValue.ToString("F1") : challengeData.targetValue.ToString());
			GameState.SetLocalisedValue(challengeItems[a].GetComponent<ChallengeItem>().description,"VALUE2",challengeData.isRuleFloat ? challengeData.ruleValue.ToString("F1") : challengeData.ruleValue.ToString());
		}

		// Skip buttons are offered only while no active challenge has its skipped flag set.
		int skippedCount = 0;

		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++)
		{
			if(GameState.Instance.data.activeChallenges[a].skipped)
				skippedCount++;
		}

		int completeCount = 0;

		// Each item is matched to its data by challenge id rather than by position. This is why
		// the id is rewritten into each item above.
		for (int a = 0; a < challengeItems.Length; a++) 
		{
			for (int b = 0; b < GameState.Instance.data.activeChallenges.Count; b++)
			{
				if(challengeItems[a].GetComponent<ChallengeItem>().challengeId == GameState.Instance.data.activeChallenges[b].id)
				{
					if(GameState.Instance.data.activeChallenges[b].isFloat)
					{
						challengeItems[a].GetComponent<ChallengeItem>().progress.SetText(GameState.Instance.data.activeChallenges[b].currentValue.ToString("F1")+"/"+GameState.Instance.data.activeChallenges[b].targetValue.ToString("F1"));
					}
					else
					{
						challengeItems[a].GetComponent<ChallengeItem>().progress.SetText(GameState.Instance.data.activeChallenges[b].currentValue.ToString("F0")+"/"+GameState.Instance.data.activeChallenges[b].targetValue);
					}

					// An item has three states. Completed and claimed shows the completed icon.
					// Completed but unclaimed shows the claim button. Not yet completed shows the
					// progress text, plus the skip button if no skip has been used.
					if(GameState.Instance.data.activeChallenges[b].completed)
					{
						completeCount++;

						challengeItems[a].GetComponent<ChallengeItem>().progress.enabled = false;

						challengeItems[a].GetComponent<ChallengeItem>().rewardInfo.SetActive(true);

						challengeItems[a].GetComponent<ChallengeItem>().skipButton.SetActive(false);

						if(GameState.Instance.data.activeChallenges[b].rewardClaimed)
						{
							challengeItems[a].GetComponent<ChallengeItem>().rewardInfo.SetActive(false);
							challengeItems[a].GetComponent<ChallengeItem>().claimButton.SetActive(false);
							challengeItems[a].GetComponent<ChallengeItem>().completedIcon.SetActive(true);
						}
						else
						{
							challengeItems[a].GetComponent<ChallengeItem>().claimButton.SetActive(true);
							challengeItems[a].GetComponent<ChallengeItem>().completedIcon.SetActive(false);
						}
					}
					else
					{
						challengeItems[a].GetComponent<ChallengeItem>().progress.enabled = true;

						challengeItems[a].GetComponent<ChallengeItem>().rewardInfo.SetActive(true);

						challengeItems[a].GetComponent<ChallengeItem>().skipButton.SetActive(skippedCount <= 0);
						challengeItems[a].GetComponent<ChallengeItem>().claimButton.SetActive(false);
						challengeItems[a].GetComponent<ChallengeItem>().completedIcon.SetActive(false);
					}
				}
			}
		}

		// When every challenge is complete, the box button and chest appear until
		// challengesClaimed is set. After that, the done message is shown. For example, with 3
		// challenges and 2 complete, the prompt is shown with the chest visible but the box button
		// hidden.
		if(completeCount >= GameState.Instance.data.activeChallenges.Count)
		{
			if(GameState.Instance.challengesClaimed)
			{
				infoText.enabled = true;
				infoText.GetComponent<I2.Loc.Localize>().SetTerm("Daily challenges complete");
				buttonOpenBox.SetActive(false);
				chestHolder.SetActive(false);
			}
			else
			{
				infoText.enabled = false;
				buttonOpenBox.SetActive(true);
				chestHolder.SetActive(true);
			}
		}
		else
		{
			infoText.enabled = true;
			infoText.GetComponent<I2.Loc.Localize>().SetTerm("Complete all Challenges to claim your Special Prize");
			buttonOpenBox.SetActive(false);
			chestHolder.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the open animation and waits one second of unscaled time, so the wait still ends if
	/// the time scale is zero. It then marks the box as claimed and redraws the list, which hides
	/// the box button. Finally it shows the prize.
	/// </summary>
	IEnumerator OpenBoxCoroutine(prizeType _prizeType, string _prizeId, bool _isNew, bool _free, int _coinsValue)
	{
		anim.SetTrigger("open");

		float duration = 1;
		float startTime = Time.unscaledTime;
		while(Time.unscaledTime-startTime <= duration)
		{
			yield return null;
		}

		//show prize dialogue
		GameState.Instance.challengesClaimed = true;

		UpdateItemsInfo();

		UIPrize.GetComponent<UIChallengePrizeDialogue>().Show(_prizeType, _prizeId, _isNew, _free, _coinsValue);

		SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_prize, transform.position, 1f, 1f);

		yield return null;
	}

	/// <summary>
	/// The button is hidden at once, so the box cannot be opened again while the animation plays.
	/// Unlocks and duplicate counts are applied here, before the prize dialogue shows, and the
	/// dialogue's upgrade check relies on that.
	/// </summary>
	public void ButtonOpenBox()
	{
		buttonOpenBox.SetActive(false);

		//randomly pick something
		prizeType type = prizeType.Skateboard;
		string prizeId = null;
		bool isNew = false;
		int coinsValue = 0;

		// Event parameters
		string itemType = "";
		string itemId = "";
		int itemCount = 0;

		// Random.value falls between 0 and 1. The thresholds give about 20% coins, 20% character,
		// 20% one gem, 10% two gems, 20% standard board and 10% pro board.
		float random = UnityEngine.Random.value;

		if(random < 0.2f)
		{
            type = prizeType.Coins;

            prizeId = "coins";

            isNew = false;

            // The integer Range excludes its upper bound, so the coin amount is 25 to 75
            // inclusive.
            coinsValue = UnityEngine.Random.Range(25,76);

			// Event parameters
			itemType = "coin";
			itemId = "";
			itemCount = coinsValue;
		}
        else if (random < 0.4f)
        {
            type = prizeType.Character;

            prizeId = GameState.Instance.data.GetRandomUnlockedCharacter();

            Data.Character characterData = GameState.Instance.data.GetCharacter(prizeId);
            // An owned character counts as a duplicate and its counter goes up. Otherwise it is
            // unlocked and shown as new.
            if (characterData.unlocked)
            {
                characterData.duplicates++;

                isNew = false;
            }
            else
            {
                characterData.unlocked = true;
                
                isNew = true;
            }

			// Event parameters
			itemType = "character_upgrade";
			itemId = characterData.iap_id;
			itemCount = 1;
        }
        else if (random < 0.6f)
        {
            type = prizeType.Gems;

            prizeId = "gems";

            isNew = false;

            coinsValue = 1;

			// Event parameters
			itemType = "gem";
			itemId = "";
			itemCount = coinsValue;
        }
        else if (random < 0.7f)
        {
            type = prizeType.Gems;

            prizeId = "gems";

            isNew = false;

            coinsValue = 2;

			// Event parameters
			itemType = "gem";
			itemId = "";
			itemCount = coinsValue;
        }
        else if (random < 0.9f)
        {
            type = prizeType.Skateboard;

            prizeId = GameState.Instance.data.GetRandomBoard(Data.Board.Type.Standard);

            Data.Board boardData = GameState.Instance.data.GetBoard(prizeId);
            // The same owned-or-new rule as for characters, applied to a standard board.
            if (boardData.unlocked)
            {
                boardData.duplicates++;

                isNew = false;
            }
            else
            {
                boardData.unlocked = true;

                isNew = true;
            }

			// Event parameters
			itemType = "board";
			itemId = boardData.iap_id;
			itemCount = 1;

        }
        else
        {
			type = prizeType.Skateboard;

			prizeId = GameState.Instance.data.GetRandomBoard(Data.Board.Type.Pro);

			Data.Board boardData = GameState.Instance.data.GetBoard(prizeId);
			if(boardData.unlocked)
			{
				boardData.duplicates++;

				isNew = false;
			}
			else
			{
				boardData.unlocked = true;

				isNew = true;
			}

			// Event parameters
			itemType = "board";
			itemId = boardData.iap_id;
			itemCount = 1;
		}

		// The prize is never free here. The bonus-reward event that follows is sent right away,
		// before the one-second wait ends and the prize is shown.
		StartCoroutine(OpenBoxCoroutine(type, prizeId, isNew, false, coinsValue));

		//bonus finished event
		SkaterGoliath.Instance.SendDailyMissionBonusReward(itemType, itemId, itemCount);
	}

	public void ButtonHelpChallenges()
	{
		GameState.Instance.gameUI.ShowHelpChallengesDialogue();
	}

	public void ButtonBack()
	{
		GameState.Instance.gameUI.ChangeState(previousGameState);
	}

	/// <summary>
	/// Sets every active challenge's progress to its target, lets CheckChallenges evaluate them and
	/// then redraws the list.
	/// </summary>
	public void CompleteChallenges()
	{
		for (int a = 0; a < GameState.Instance.data.activeChallenges.Count; a++) 
		{
			GameState.Instance.data.activeChallenges[a].currentValue = GameState.Instance.data.activeChallenges[a].targetValue;
		}

		GameState.Instance.data.CheckChallenges();
		UpdateItemsInfo();
	}

	/// <summary>
	/// Asks for a new set of challenges and redraws. The challengeItems array is not rebuilt, so
	/// the number of items stays as Init created it.
	/// </summary>
	public void ResetChallenges()
	{
		GameState.Instance.data.GetNewChallenges();

		UpdateItemsInfo ();
	}
}
