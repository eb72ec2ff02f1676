/*
 * Presents a prize won from a spin. Show clears any earlier preview model, sets the buttons from
 * the remaining spin count, and builds a preview for the prize type: a 3D board or character
 * model, a frozen trick pose on the selected character, a location icon, or a coin amount that is
 * credited at once. It then fills the localized name and type text and decides whether a repeated
 * board or character offers an upgrade. Show stores the prize type, id, free flag and upgrade
 * target ids in fields that the button handlers read later, so each handler acts on the most
 * recent Show. Update pins the preview model in place every frame, and Close destroys the model
 * and saves game state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//-----------------------------------------------------------------------//

public class UIPrizeDialogue : MonoBehaviour
{
	public GameObject background;
	public GameObject dialogue;

	public TextMeshProUGUI prizeNameText;
	public TextMeshProUGUI prizeTypeText;
	public TextMeshProUGUI exraInfoText;
	
	/// <summary>
	/// Which buttons are visible is decided in Show from the spin count, the prize type, duplicates
	/// and tutorial progress.
	/// </summary>
	public GameObject buttonManage;
	public TextMeshProUGUI   buttonManageText;
	public GameObject buttonUpgradeNow;
	public GameObject buttonUpgradeNowFTUE;
	public GameObject buttonSpinAgain;
	public GameObject buttonOK;

	/// <summary>
	/// Parent of the preview model; Show and Close keep at most one child under it, and Update
	/// treats child 0 as that model.
	/// </summary>
	public GameObject modelHolder;
	public GameObject contentHolder;
	public Image contentImage;

	public TextMeshProUGUI coinsText;

	public TextMeshProUGUI syncInfoText;

	//---------------------------------------------//

	private Color bgcolor;
	private Vector3 scale;

	//---------------------------------------------//

	void Awake()
	{
		// Caches the starting background colour and dialogue scale so Show can restore them before
		// each ease-in, whatever the previous showing left behind.
		bgcolor = background.GetComponent<Image>().color;
		scale 	= dialogue.transform.localScale;
	}

	//---------------------------------------------//

	int boardId;
	int characterId;
	
	/// <summary>
	/// Set by Show; every button handler calls SetUpNotification when this is true.
	/// </summary>
	bool wasFree;

    /// <summary>
    /// Read by ButtonManage to decide what to select once the dialogue is dismissed.
    /// </summary>
    private prizeType currentPrizeType;
    private string currentPrizeId;

    public void Show(prizeType _prizeType, string _prizeId, bool _isNew, bool _free, int _coinsValue)
	{
		// DestroyImmediate removes the old model at once, so childCount drops before the new model
		// is parented here; a deferred Destroy would leave the old one as child 0 until the end of
		// the frame, and Update would keep pinning it.
		if (modelHolder.transform.childCount > 0 && 
		    modelHolder.transform.GetChild(0)!=null)
		{
			DestroyImmediate(modelHolder.transform.GetChild(0).gameObject);
		}

		// Default buttons: with no spins left only OK shows; otherwise spin again, manage and
		// upgrade show, and the duplicate checks below narrow them.
		buttonOK.SetActive(GameState.Instance.spinCount <= 0);
		buttonSpinAgain.SetActive(GameState.Instance.spinCount > 0);
		buttonManage.SetActive(GameState.Instance.spinCount > 0);
		buttonUpgradeNow.SetActive(GameState.Instance.spinCount > 0);
		buttonUpgradeNowFTUE.SetActive(false);
		
		syncInfoText.enabled = false;

        // Placeholders; the Coins branch leaves prizeName unchanged but hides the name text.
        string prizeName 	= "Name";
        string prizeTypeStr 	= "Type";
        wasFree = _free;
        currentPrizeType = _prizeType;
        currentPrizeId = _prizeId;

        gameObject.SetActive(true);

		// Every content element is hidden first; each branch then enables only what its prize type
		// needs.
		contentHolder.SetActive(false);
		contentImage.enabled = false;
		prizeNameText.enabled = true;
		coinsText.gameObject.SetActive(false);

		// A null id skips all content and the upgrade logic, and the buttons keep their spin-count
		// defaults.
		if (_prizeId == null)
		{
			prizeNameText.text = "";
			prizeTypeText.text = "ERROR! Prize id is NULL!";
		}
		else
		{
			if (_prizeType == prizeType.Skateboard)
			{
				Data.Board board = GameState.Instance.data.GetBoard(_prizeId);
				prizeName=board.name;

				prizeTypeStr="skateboard";

				contentHolder.SetActive(true);
				// Each branch places the content holder and sizes the model holder differently: a
				// board uses scale 480 with a tilted rotation, a character 200 and a trick 175.
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0.0f,70.0f,-200.0f);
				GameObject	model  = Instantiate(Resources.Load(GameState.prefabsPath+board.prefab_name), modelHolder.transform, false) as GameObject;
				
				model.SetActive(true);

				modelHolder.transform.localScale    = Vector3.one*480.0f;
				modelHolder.transform.rotation 		= Quaternion.Euler(-30.0f,-310.0f,90.0f);
				modelHolder.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

				// Moves the whole hierarchy, inactive children included, onto the UI layer; making
				// the rigidbodies kinematic keeps physics from moving the preview.
				foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer=LayerMask.NameToLayer("UI");					
				}

				foreach (Rigidbody r in model.GetComponentsInChildren<Rigidbody>())
				{
					r.isKinematic=true;
				}

				// The manage button reads USE NOW for boards, characters, tricks and locations,
				// and OK for coins.
				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");

			}
			else if (_prizeType == prizeType.Character)
			{
				Data.Character character = GameState.Instance.data.GetCharacter(_prizeId);
				prizeName=character.name;

				prizeTypeStr="character";

				contentHolder.SetActive(true);
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0.0f,-90.0f,-200.0f);

				GameObject	model 	= Instantiate(Resources.Load(GameState.prefabsPath+character.prefab_name), modelHolder.transform, false) as GameObject;
				model.SetActive(true);

				modelHolder.transform.localScale    = Vector3.one*200.0f;
				modelHolder.transform.rotation 		= Quaternion.Euler(0.0f,0.0f,0.0f);
				// Only x is replaced and y is kept; for example, a menuOffset of 25 gives x = 15.
				modelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(character.menuOffset-10.0f,modelHolder.GetComponent<RectTransform>().anchoredPosition.y);

				model.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);				
				// Hides the board attached to the character so that only the figure is shown.
				model.GetComponent<GameCharacter>().board.SetActive(false);

				Animator animator = model.transform.GetComponentInChildren<Animator>();
				// Uses the idle controller, with the character's own animation layer at full
				// weight.
				animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(GameState.animationControllerPath+"IdleAnimationController") as RuntimeAnimatorController;
				animator.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(character.id),1.0f);

				foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer=LayerMask.NameToLayer("UI");
					if (t.GetComponent<BoxCollider>())
					{
						// Colliders are removed and rigidbodies made kinematic so the preview
						// cannot collide or fall; the trick branch does the same.
						DestroyImmediate(t.GetComponent<BoxCollider>());
					}
					if (t.GetComponent<SphereCollider>())
					{
						DestroyImmediate(t.GetComponent<SphereCollider>());
					}
					if (t.GetComponent<CapsuleCollider>())
					{
						DestroyImmediate(t.GetComponent<CapsuleCollider>());
					}
				}

				foreach (Rigidbody r in model.GetComponentsInChildren<Rigidbody>())
				{
					r.isKinematic=true;
				}

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");
			}
			else if (_prizeType == prizeType.Trick)
			{
				Data.Trick trick = GameState.Instance.data.GetTrick(_prizeId);
				prizeName=trick.name;

				prizeTypeStr="trick";

				contentHolder.SetActive(true);
				contentHolder.GetComponent<RectTransform>().anchoredPosition3D=new Vector3(0.0f,0.0f,-200.0f);

				// A trick has no model of its own, so it is shown on the currently selected
				// character.
				Data.Character character = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);
				GameObject 	model 	= Instantiate(Resources.Load(GameState.prefabsPath+character.prefab_name), modelHolder.transform, false) as GameObject;
				model.SetActive(true);

				modelHolder.transform.localScale    = Vector3.one*175.0f;
				modelHolder.transform.rotation 		= Quaternion.Euler(5.0f,30.0f,5.0f);

				model.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);

				Animator animator = model.transform.GetComponentInChildren<Animator>();
				animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(GameState.animationControllerPath+"TricksAnimatorController") as RuntimeAnimatorController;
				animator.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).id),1.0f);
				// The trick float selects the pose in the trick controller, and speed 0 freezes
				// the animator there.
				animator.SetFloat("trick", trick.mecanim_id);
				animator.speed = 0.0f;

				// For trick id 10, the BlendTree state starts at 30 percent of its length and
				// Update(0) applies that pose right away, because the animator does not advance at
				// speed 0.
				if (trick.id==10)
				{
					animator.Play("BlendTree",-1,0.3f);
					animator.Update(0.0f);
				}

				foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer=LayerMask.NameToLayer("UI");
					if (t.GetComponent<BoxCollider>())
					{
						DestroyImmediate(t.GetComponent<BoxCollider>());
					}
					if (t.GetComponent<SphereCollider>())
					{
						DestroyImmediate(t.GetComponent<SphereCollider>());
					}
					if (t.GetComponent<CapsuleCollider>())
					{
						DestroyImmediate(t.GetComponent<CapsuleCollider>());
					}
				}

				foreach (Rigidbody r in model.GetComponentsInChildren<Rigidbody>())
				{
					r.isKinematic=true;
				}

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");
			}
			else if (_prizeType == prizeType.Location)
			{
				Data.Location location= GameState.Instance.data.GetLocation(_prizeId);
				prizeName=location.name;

				prizeTypeStr="location";

				contentImage.enabled = true;
				// The id is padded to two digits: id 3 loads Location_icon_03 and id 12 loads
				// Location_icon_12.
				contentImage.sprite = Resources.Load<Sprite>(GameState.locationIconsPath+"Location_icon_"+location.id.ToString("00"));

				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("USE NOW");
			}
			else if (_prizeType == prizeType.Coins)
			{
				// Coins are credited here, when the dialogue is shown, not when a button is
				// pressed; the currency display is refreshed to match and the flow is reported to
				// SkaterGoliath.
				GameState.Instance.coinsCount += _coinsValue;
				GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

				prizeNameText.enabled = false;
				coinsText.gameObject.SetActive(true);
				coinsText.text = _coinsValue.ToString();

				prizeTypeStr="coins";
				buttonManageText.GetComponent<I2.Loc.Localize>().SetTerm("OK");

				SkaterGoliath.Instance.SendCurrencyFlow(1, 0, _coinsValue, "vending_machine");
			}

			prizeNameText.text=prizeName;
			// The same term is set for every prize type; its VALUE parameter is then filled with
			// the translated type word, such as skateboard or coins.
			prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You have received new location");

			GameState.SetLocalisedValue(prizeTypeText,"VALUE",I2.Loc.LocalizationManager.GetTranslation(prizeTypeStr));

			// -1 means no upgrade target, and ButtonUpgradeNow ignores negative ids.
			boardId=-1;
			characterId=-1;
			if (GameState.Instance.spinCount>0)
			{
				// A repeated board with duplicates offers a free upgrade. Before the upgrade
				// tutorial is finished only the tutorial upgrade button remains; afterwards,
				// upgrade replaces manage and spin again stays.
				if (_prizeType==prizeType.Skateboard && !_isNew)
				{
					Data.Board board = GameState.Instance.data.GetBoard(_prizeId);
					boardId = board.id;

					if (board.duplicates>0)
					{
						prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You already have this skateboard so you unlocked FREE UPGRADE");
						exraInfoText.enabled=true;
						exraInfoText.GetComponent<I2.Loc.Localize>().SetTerm("Improve performance by upgrading your board");

						if (!GameState.Instance.upgradeTutorialComplete)
						{
							buttonUpgradeNowFTUE.SetActive(true);
							buttonManage.SetActive(false);
							buttonUpgradeNow.SetActive(false);
							buttonSpinAgain.SetActive(false);
						}
						else
						{
							buttonManage.SetActive(false);
							buttonUpgradeNow.SetActive(true);
						}
					}
					else
					{
						// A repeated board without duplicates falls back to the manage button.
						exraInfoText.enabled=false;

						buttonManage.SetActive(true);
						buttonUpgradeNow.SetActive(false);
					}
					
				}
				else if (_prizeType==prizeType.Character && !_isNew)
				{
					// Same rules as the board branch, applied to a repeated character.
					Data.Character character = GameState.Instance.data.GetCharacter(_prizeId);
					characterId = character.id;

					if (character.duplicates>0)
					{
						prizeTypeText.GetComponent<I2.Loc.Localize>().SetTerm("You already have this character so you unlocked FREE UPGRADE");
						exraInfoText.enabled=true;
						exraInfoText.GetComponent<I2.Loc.Localize>().SetTerm("Improve performance by upgrading your character");

						if (!GameState.Instance.upgradeTutorialComplete)
						{
							buttonUpgradeNowFTUE.SetActive(true);
							buttonManage.SetActive(false);
							buttonUpgradeNow.SetActive(false);
							buttonSpinAgain.SetActive(false);
						}
						else
						{
							buttonManage.SetActive(false);
							buttonUpgradeNow.SetActive(true);
						}
					}
					else
					{
						exraInfoText.enabled=false;

						buttonManage.SetActive(true);
						buttonUpgradeNow.SetActive(false);
					}
				}
				else
				{
					// New boards and characters, and every trick, location or coin prize, just
					// offer manage.
					exraInfoText.enabled=false;

					buttonManage.SetActive(true);
					buttonUpgradeNow.SetActive(false);
				}
			}
			else
			{
				// No spins left: only the OK button set at the top stays visible.
				exraInfoText.enabled=false;

				buttonManage.SetActive(false);
				buttonUpgradeNow.SetActive(false);
				buttonUpgradeNowFTUE.SetActive(false);
			}
		}

		// Restores the cached look, then hands the dialogue to GameState.EaseIn.
		background.GetComponent<Image>().color = bgcolor;
		dialogue.transform.localScale = scale;
		GameState.Instance.EaseIn(dialogue, 0.3f, 0.0f);
	}

	//---------------------------------------------//

	void Update()
	{
		if (modelHolder.transform.childCount > 0 && 
		    modelHolder.transform.GetChild(0)!=null)
		{
			// Resets the model to the holder's origin every frame, cancelling any movement from
			// its own components or animation, so the placement chosen in Show holds.
			modelHolder.transform.GetChild(0).gameObject.transform.localPosition = Vector3.zero;
		}
	}

	//---------------------------------------------//

	public void Close()
	{
		if (modelHolder.transform.childCount > 0 && 
		    modelHolder.transform.GetChild(0)!=null)
		{
			// Same immediate removal as in Show, so no preview outlives the dialogue.
			DestroyImmediate(modelHolder.transform.GetChild(0).gameObject);
		}

		gameObject.SetActive(false);

		// Saves after closing, which persists changes such as coins credited in Show.
		GameState.Instance.SaveBase();
	}

	//---------------------------------------------//

	public void ButtonOK()
	{
		if (wasFree)
		{
            GameState.Instance.SetUpNotification(0, 1440);
        }
	}

	//---------------------------------------------//

	public void ButtonUpgradeNow()
	{
		if (wasFree)
		{
            GameState.Instance.SetUpNotification(0, 1440);
        }

        // Opens the board or character screen on the item from the last Show; with both ids at -1
        // no state change happens.
        if (boardId>=0)
		{
			GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().ViewBoard(boardId);
			GameState.Instance.gameUI.ChangeState(gameState.Board);
		}
		else if (characterId>=0)
		{
			GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().ViewCharacter(characterId);
			GameState.Instance.gameUI.ChangeState(gameState.Character);
		}
	}

    //---------------------------------------------//

    public void ButtonSpinAgain()
	{
		if (wasFree)
		{
            GameState.Instance.SetUpNotification(0, 1440);
        }
    }

	//---------------------------------------------//

	public void ButtonManage()
	{
		if (wasFree)
		{
            GameState.Instance.SetUpNotification(0, 1440);
        }

        // Selects the prize from the last Show, resets the board and returns to the main menu. A
        // location also reloads the environment before the reset, a trick only changes state, and
        // coins do nothing here.
        if (currentPrizeType == prizeType.Character)
		{
            Data.Character character = GameState.Instance.data.GetCharacter(currentPrizeId);
            GameState.Instance.data.selectedCharacterId=character.id;
            GameState.Instance.board.Reset();
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			return;
		}
		else if (currentPrizeType == prizeType.Skateboard)
		{
            Data.Board board = GameState.Instance.data.GetBoard(currentPrizeId);
            GameState.Instance.data.selectedBoardId=board.id;
            GameState.Instance.board.Reset();
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			return;
		}
		else if (currentPrizeType == prizeType.Location)
		{
            Data.Location location= GameState.Instance.data.GetLocation(currentPrizeId);
            GameState.Instance.data.selectedLocationId=location.id;
            GameState.Instance.LoadEnvironment();
            GameState.Instance.board.Reset();
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			return;
		}
		else if (currentPrizeType == prizeType.Trick)
		{
			Data.Trick trick = GameState.Instance.data.GetTrick(currentPrizeId);
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			return;
		}
	}

	//---------------------------------------------//
}
