/*
 * Shows the reward that comes out of a challenge box. A won board or character gets a 3D preview
 * built inside the UI, while coins or gems are credited at once. The code then chooses whether to
 * offer a use button or a free-upgrade button. Show records the prize type, the prize id and the
 * board or character id, and the button handlers read these later, so Show must run before them.
 * Update holds the preview model at the holder origin. Close destroys the preview model and saves
 * the game state.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
public class UIChallengePrizeDialogue : MonoBehaviour 
{
	public GameObject background;
	public GameObject dialogue;

	public TextMeshProUGUI prizeNameText;
	public TextMeshProUGUI prizeTypeText;

    public GameObject buttonManage;
    public TextMeshProUGUI buttonManageText;
	public GameObject buttonUpgradeNow;

	public GameObject modelHolder;
	public GameObject contentHolder;
	public Image contentImage;
	public TextMeshProUGUI coinsText;
	public TextMeshProUGUI gemsText;

	/// <summary>
	/// Captured once in Awake so that Show can restore the background colour to its starting value
	/// before every ease-in.
	/// </summary>
	private Color bgcolor;

	/// <summary>
	/// Starting scale of the dialogue, read in Awake and reapplied by each Show before EaseIn runs.
	/// </summary>
	private Vector3 scale;

	/// <summary>
	/// A value of -1 means no upgrade target. Show sets it to the board's id only when a board
	/// prize was already owned, and ButtonUpgradeNow checks for a non-negative value.
	/// </summary>
	private int boardId;
	/// <summary>
	/// Same rule as boardId, but for a character prize that was already owned.
	/// </summary>
	private int characterId;

	private bool wasFree;

	private prizeType currentPrizeType;
	private string currentPrizeId;

	void Awake () 
	{
		bgcolor = background.GetComponent<Image>().color;

		scale = dialogue.transform.localScale;
	}

	/// <summary>
	/// The _coinsValue argument is the amount for both the Coins and Gems prize types. The box
	/// opener passes 25–75 for coins and 1 or 2 for gems.
	/// </summary>
	public void Show(prizeType _prizeType, string _prizeId, bool _isNew, bool _free, int _coinsValue)
	{
		// Removes the preview left by the previous Show. DestroyImmediate is used so the child is
		// gone before a new model is parented under the holder, and only the first child is
		// removed.
		if(modelHolder.transform.childCount > 0)
		{
			if(modelHolder.transform.GetChild(0) != null)
			{
				DestroyImmediate(modelHolder.transform.GetChild(0).gameObject);
			}
		}

		string prizeName = "Name";
		string prizeTypeName = "Type";

		wasFree = _free;

		currentPrizeType = _prizeType;
		currentPrizeId = _prizeId;

		gameObject.SetActive(true);

		contentHolder.SetActive(false);
		contentImage.enabled = false;

		prizeNameText.enabled = true;
		coinsText.gameObject.SetActive(false);
		gemsText.gameObject.SetActive(false);

		// With a null id, only the error text is set. The button visibility and the id fields keep
		// whatever state an earlier Show left them in.
		if(_prizeId == null)
		{
			prizeNameText.SetText("");
			prizeTypeText.SetText("ERROR! Prize id is NULL!");
		}
		else
		{
			// Skateboard
			if(_prizeType == prizeType.Skateboard)
			{
				Data.Board boardData = GameState.Instance.data.GetBoard(_prizeId);

				prizeName = boardData.name;
				prizeTypeName = "skateboard";

				contentHolder.SetActive(true);

				// Board and character previews use different y offsets (70 and -90) at the same
				// depth of -200.
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0,70,-200);

				GameObject model = Instantiate(Resources.Load(GameState.prefabsPath+boardData.prefab_name),modelHolder.transform,false) as GameObject;
				model.SetActive(true);

				// Fixed pose for board previews: the holder is scaled up 480 times and tilted so
				// the board faces the camera. It is centred on the holder.
				modelHolder.transform.localScale = Vector3.one*480;
				modelHolder.transform.rotation = Quaternion.Euler(-30,-310,90);
				modelHolder.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

				// Passing true also reaches inactive children, so every part of the model is on
				// the UI layer.
				foreach (Transform trans in model.GetComponentsInChildren<Transform>(true))
				{
					trans.gameObject.layer = LayerMask.NameToLayer("UI");
				}

				// Made kinematic so the physics engine does not move or drop the preview model.
				foreach (Rigidbody rb in model.GetComponentsInChildren<Rigidbody>())
				{
					rb.isKinematic = true;
				}

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");
			}
			// Character
			else if(_prizeType == prizeType.Character)
			{
				Data.Character characterData = GameState.Instance.data.GetCharacter(_prizeId);

				prizeName = characterData.name;
				prizeTypeName = "character";

				contentHolder.SetActive(true);

				contentHolder.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0,-90,-200);

				GameObject model = Instantiate(Resources.Load(GameState.prefabsPath+characterData.prefab_name),modelHolder.transform,false) as GameObject;
				model.SetActive(true);

				modelHolder.transform.localScale = Vector3.one*200;
				modelHolder.transform.rotation = Quaternion.Euler(0,0,0);
				// The x position is the character's menuOffset minus 10, so an offset of 40 puts
				// the holder at 30. The y position is left as it was.
				modelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(characterData.menuOffset-10,modelHolder.GetComponent<RectTransform>().anchoredPosition.y);

	            model.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);
	            // Hides the board that belongs to the character prefab, so only the figure is
	            // shown.
	            model.GetComponent<GameCharacter>().board.SetActive(false);

				Animator anim = model.transform.GetComponentInChildren<Animator>();

				// Swaps in the idle controller and sets this character's own animation layer to
				// full weight, so the preview plays an idle pose.
				anim.runtimeAnimatorController = Resources.Load(GameState.animationControllerPath+"IdleAnimationController") as RuntimeAnimatorController;

	            anim.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(characterData.id),1);

	            // Box, sphere and capsule colliders are removed from every part of the character
	            // preview, including inactive ones.
	            foreach (Transform trans in model.GetComponentsInChildren<Transform>(true))
				{
					trans.gameObject.layer = LayerMask.NameToLayer("UI");

					if(trans.GetComponent<BoxCollider>())
						DestroyImmediate(trans.GetComponent<BoxCollider>());

					if(trans.GetComponent<SphereCollider>())
						DestroyImmediate(trans.GetComponent<SphereCollider>());

					if(trans.GetComponent<CapsuleCollider>())
						DestroyImmediate(trans.GetComponent<CapsuleCollider>());
				}

				foreach (Rigidbody rb in model.GetComponentsInChildren<Rigidbody>())
				{
					rb.isKinematic = true;
				}

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");
			}
			else if(_prizeType == prizeType.Coins)
			{
				// Showing the dialogue is what grants the coins. The refresh updates the on-screen
				// currency counter straight away.
				GameState.Instance.coinsCount += _coinsValue;
				GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

				prizeNameText.enabled = false;
				coinsText.gameObject.SetActive(true);
				coinsText.SetText(_coinsValue.ToString());
				prizeTypeName = "coins";

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("OK");

				// Currency flow
				SkaterGoliath.Instance.SendCurrencyFlow(1, 0, _coinsValue, "challenge_box");
			}
			else if(_prizeType == prizeType.Gems)
			{
				// Gems are added to goldCount using the same _coinsValue parameter that coins use.
				GameState.Instance.goldCount += _coinsValue;
				GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

				prizeNameText.enabled = false;
				gemsText.gameObject.SetActive(true);
				gemsText.SetText(_coinsValue.ToString());
				prizeTypeName = "gem(s)";

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("OK");

				// Currency flow
				SkaterGoliath.Instance.SendCurrencyFlow(1, 1, _coinsValue, "challenge_box");
			}

			// For coins and gems, prizeName stays "Name", but that label was disabled above. The
			// translated type word is put into the VALUE slot of the received-prize term.
			prizeNameText.SetText(prizeName);
			prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You have received new location");
			GameState.SetLocalisedValue(prizeTypeText,"VALUE",I2.Loc.LocalizationManager.GetTranslation(prizeTypeName));


			// Both ids are reset on every Show, so an upgrade target from an earlier prize cannot
			// carry over.
			boardId = -1;
			characterId = -1;

			// ButtonOpenBox increments duplicates before calling Show for an owned board. A repeat
			// board from the box therefore reaches the upgrade branch.
			if(_prizeType == prizeType.Skateboard && !_isNew)
			{
				Data.Board boardData = GameState.Instance.data.GetBoard(_prizeId);
				boardId = boardData.id;

				if(boardData.duplicates > 0)
				{
					// This replaces the received-prize term set above, so the upgrade message is
					// shown instead of that one.
					prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You already have this skateboard so you unlocked FREE UPGRADE");


					buttonManage.SetActive(false);
					buttonUpgradeNow.SetActive(true);
				}
				else
				{
					buttonManage.SetActive(true);
					buttonUpgradeNow.SetActive(false);
				}
			}
			else if(_prizeType == prizeType.Character && !_isNew)
			{
				Data.Character characterData = GameState.Instance.data.GetCharacter(_prizeId);
				characterId = characterData.id; 

				if(characterData.duplicates > 0)
				{
					prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You already have this character so you unlocked FREE UPGRADE");


					buttonManage.SetActive(false);
					buttonUpgradeNow.SetActive(true);
				}
				else
				{
					buttonManage.SetActive(true);
					buttonUpgradeNow.SetActive(false);
				}
			}
			else
			{
				// New boards and characters, as well as coins and gems, always get the manage
				// button and never the upgrade button.
				buttonManage.SetActive(true);
				buttonUpgradeNow.SetActive(false);
			}
		}


		background.GetComponent<Image>().color = bgcolor;

		dialogue.transform.localScale = scale;

		// The dialogue eases in from the colour and scale that were just restored.
		GameState.Instance.EaseIn(dialogue,0.3f,0);
	}
	/// <summary>
	/// Every frame, snaps the preview model back to the holder's local origin.
	/// </summary>
	void Update()
	{
		if(modelHolder.transform.childCount > 0)
		{
			if(modelHolder.transform.GetChild(0) != null)
			{
				modelHolder.transform.GetChild(0).gameObject.transform.localPosition = Vector3.zero;
			}
		}
	}
	/// <summary>
	/// Saving here stores the currency, unlock and duplicate changes made while opening the box and
	/// showing this dialogue.
	/// </summary>
	public void Close()
	{
		if(modelHolder.transform.childCount > 0)
		{
			if(modelHolder.transform.GetChild(0) != null)
			{
				DestroyImmediate(modelHolder.transform.GetChild(0).gameObject);
			}
		}

		gameObject.SetActive(false);

		GameState.Instance.SaveBase();
	}
	public void ButtonOK()
	{
	}
	/// <summary>
	/// Show sets at most one of the two ids, so only one branch can run. When both are -1, nothing
	/// happens.
	/// </summary>
	public void ButtonUpgradeNow()
	{
		if(boardId >= 0)
		{
			GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().ViewBoard(boardId);
			GameState.Instance.gameUI.ChangeState(gameState.Board);
		}
		else if(characterId >= 0)
		{
			GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().ViewCharacter(characterId);
			GameState.Instance.gameUI.ChangeState(gameState.Character);
		}
	}
	/// <summary>
	/// Makes the prize the selected board, character or location, then returns to the main menu. A
	/// location prize also reloads the environment before the board is reset. A trick prize only
	/// returns to the menu. Coins and gems match no branch and do nothing.
	/// </summary>
	public void ButtonManage()
	{
		if(currentPrizeType == prizeType.Character)
		{
			Data.Character characterData = GameState.Instance.data.GetCharacter(currentPrizeId);
			GameState.Instance.data.selectedCharacterId = characterData.id;
			GameState.Instance.board.Reset();
			GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
		}
		else if(currentPrizeType == prizeType.Skateboard)
		{
			Data.Board boardData = GameState.Instance.data.GetBoard(currentPrizeId);
			GameState.Instance.data.selectedBoardId = boardData.id;
			GameState.Instance.board.Reset();
			GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
		}
		else if(currentPrizeType == prizeType.Location)
		{
			Data.Location locationData = GameState.Instance.data.GetLocation(currentPrizeId);
			GameState.Instance.data.selectedLocationId = locationData.id;
			GameState.Instance.LoadEnvironment();
			GameState.Instance.board.Reset();
			GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
		}
		else if(currentPrizeType == prizeType.Trick)
		{
			Data.Trick trickData = GameState.Instance.data.GetTrick(currentPrizeId);

			GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
		}
	}
}
