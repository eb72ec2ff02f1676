/*
 * Runs a horizontally scrolling character picker with training controls. Init builds one button
 * per character in the data list, each holding a static 3D model, laid out buttonSize.x apart
 * under itemsSlotsHolder. Update turns pointer drags into a shared offsetX with inertia and
 * snapping, and UpdateItems turns offsetX into selectedItemIndex, the centred item that the
 * select, buy, training and naming actions all act on. UpdateCharacterInfo runs every frame to
 * redraw the skill bars, the countdowns and the start or finish buttons. StartTraining,
 * FinishTraining and FinishTrainingAdFinished change that character's data, save it and redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class UICharacter : MonoBehaviour {
	
	/// <summary>
	/// The x value is the slot spacing. An offsetX of -k * 300 centres item k, so item 2 sits at
	/// offsetX -600.
	/// </summary>
	private Vector2 buttonSize = new Vector2(300, 250);
	/// <summary>
	/// Stays -1 until Init finds the selected character or UpdateItems finds a centred item. Many
	/// methods index shopItems with it directly.
	/// </summary>
	private int selectedItemIndex = -1;
	/// <summary>
	/// Lets UpdateItems notice when the centred item changes. While it is -1, which is the first
	/// change after Init, UpdateItems leaves the action buttons as Init set them.
	/// </summary>
	private int previousItemIndex = -1;
	
	/// <summary>
	/// Target scales that UpdateItems eases the off-centre and centred buttons toward.
	/// </summary>
	private static float unselectedScale = 0.75f;
	private static float selectedScale = 1.1f;

	public GameObject UISetName;
	public Image techniqueTrainFill;
	public Image techniqueUpgradeSlot;
	public TextMeshProUGUI techniqueCostText;
	public GameObject buttonStartTechnique;
	public GameObject buttonStartTechniqueFree;
	public GameObject buttonFinishTechniqueAd;
	public GameObject buttonFinishTechniqueGems;
	public TextMeshProUGUI techniqueTrainingText;
	public TextMeshProUGUI techniqueGemCostText;
	public Image coincentrationTrainFill;
	public Image coincentrationUpgradeSlot;
	public TextMeshProUGUI coincentrationCostText;
	public GameObject buttonStartCoincentration;
	public GameObject buttonStartCoincentrationFree;
	public GameObject buttonFinishCoincentrationAd;
	public GameObject buttonFinishCoincentrationGems;
	public TextMeshProUGUI coincentrationTrainingText;
	public TextMeshProUGUI coincentrationGemCostText;
	public TMP_InputField nameInputField;

	/// <summary>
	/// Holds one button per character, in the same order as data.characters. Button i sits at local
	/// x = i * buttonSize.x.
	/// </summary>
	private GameObject[] shopItems;
	public Transform itemsSlotsHolder;
	
	/// <summary>
	/// Holds the pointer position from the last frame, not from the press, so each frame's
	/// difference is only that frame's movement.
	/// </summary>
	private Vector2 dragStart;
	private float lastDiff;
	private bool dragging = false;
	/// <summary>
	/// offsetX is the holder's x position. Drag, inertia and snapping keep it within [-(count - 1)
	/// * buttonSize.x, 0].
	/// </summary>
	private float selectedPosX = 0;
	private float offsetX = 0f;
	/// <summary>
	/// Holds the last frame's drag delta in holder units. Once the pointer is released, Update
	/// applies it and decays it to make the fling.
	/// </summary>
	private float velocity = 0;
	
	public TextMeshProUGUI itemNameText;
	public Button selectButton;
	public Button selectedButton;
    public GameObject buyButton;
    public TextMeshProUGUI priceText;
    public GameObject vendingButton;

	public gameState previousGameState;

	/// <summary>
	/// Sums the absolute horizontal pointer travel. A release with less than 10 units of travel
	/// counts as a tap on the centred character.
	/// </summary>
	private float dragAmount;
	
	/// <summary>
	/// Awake runs before OnEnable, so shopItems already exists when OnEnable indexes it.
	/// </summary>
	void Awake () {
		Init();
	}
	
	public void Init ()
	{
		UISetName.SetActive(false);
        techniqueTrainingText.enabled = false;
		coincentrationTrainingText.enabled = false;

		int len = GameState.Instance.data.characters.Count;
		shopItems = new GameObject[len];
		for (int i = 0; i < len; i++) {
			// Each button is placed at i * buttonSize.x. SetParent with worldPositionStays false
			// later keeps that value as its local position inside the holder.
			shopItems [i] = Instantiate (Resources.Load(GameState.prefabsPath + "CharacterButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
			shopItems [i].GetComponent<ShopButton> ().iap_id = GameState.Instance.data.characters [i].iap_id;
			shopItems[i].GetComponent<ShopButton>().itemImage.enabled = false;

			// On unlocked characters, the upgrade badge shows spare duplicates, and the two check
			// images mark the selected character apart from the other owned ones.
			if (GameState.Instance.data.characters [i].unlocked) {
				shopItems [i].GetComponent<ShopButton> ().upgradeImage.SetActive (GameState.Instance.data.characters [i].duplicates > 0);
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(false);
				if (GameState.Instance.data.characters [i].id == GameState.Instance.data.selectedCharacterId) {
					shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = GameState.Instance.data.characters [i].unlocked;
					shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
				} else {
					shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
					shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = GameState.Instance.data.characters [i].unlocked;
				}
			} else {
				shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
				shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                // On locked characters, the rare marker is shown only for the one iap_id named
                // here.
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(GameState.Instance.data.characters[i].iap_id.Equals("flipskater.iap.character06"));
			}

			shopItems [i].SetActive (true);
			shopItems [i].transform.SetParent (itemsSlotsHolder, false);
			
			// Every button gets its own model instance, parented under an itemModelHolder scaled
			// by 280.
			GameObject obj = Instantiate (Resources.Load (GameState.prefabsPath + GameState.Instance.data.characters [i].prefab_name),  Vector3.zero, Quaternion.identity) as GameObject;
			obj.SetActive (true);
			shopItems [i].GetComponent<ShopButton> ().itemModelHolder.transform.localScale = Vector3.one * 280;
			// menuOffset shifts each model sideways by a per-character amount and keeps the
			// holder's y.
			shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(GameState.Instance.data.characters[i].menuOffset,shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition.y);
			obj.transform.SetParent (shopItems [i].GetComponent<ShopButton>().itemModelHolder.transform, false);
			obj.GetComponent<GameCharacter> ().SetRimLight (GameState.Instance.rimLightOn);
            obj.GetComponent<GameCharacter>().board.SetActive(false);
			Animator anim = obj.transform.GetComponentInChildren<Animator> ();
			anim.runtimeAnimatorController = Resources.Load (GameState.animationControllerPath + "IdleAnimationController") as RuntimeAnimatorController;
			anim.SetLayerWeight (GameState.Instance.data.GetCharacterAnimLayer (GameState.Instance.data.characters [i].id), 1);

			// The true argument also reaches inactive children, so every part of the model goes on
			// the UI layer and loses its box, sphere and capsule colliders. The Rigidbody search
			// below skips inactive objects.
			Transform[] TTs = obj.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in TTs) 
			{
				child.gameObject.layer = LayerMask.NameToLayer("UI");
				if (child.GetComponent<BoxCollider>()) {
					DestroyImmediate(child.GetComponent<BoxCollider>());
				}
				if (child.GetComponent<SphereCollider>()) {
					DestroyImmediate(child.GetComponent<SphereCollider>());
				}
				if (child.GetComponent<CapsuleCollider>()) {
					DestroyImmediate(child.GetComponent<CapsuleCollider>());
				}
			}
			Rigidbody[] RBs = obj.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody child in RBs) 
			{
				// Kinematic bodies are not moved by physics, so the display models hold their
				// pose.
				child.isKinematic = true;
			}

			// The < 0 guard keeps only the first match. The action buttons are set here for that
			// character: buy and vending if it is locked, selected if it is owned.
			if(GameState.Instance.data.characters [i].id == GameState.Instance.data.selectedCharacterId)
			{
				if(selectedItemIndex < 0)
				{	
					selectedItemIndex = i;
				}
				
               	if (!GameState.Instance.data.characters[i].unlocked) {
					buyButton.SetActive(true);
                    priceText.text = GameState.Instance.data.characters[i].price;
					selectButton.gameObject.SetActive (false);
					selectedButton.gameObject.SetActive (false);
                    vendingButton.SetActive(true);
				} else {
					buyButton.SetActive(false);
					selectButton.gameObject.SetActive (false);
					selectedButton.gameObject.SetActive (true);
                    vendingButton.SetActive(false);
				}
				
			}
		}
		
		// Centres the selected slot at once. For index 3 the holder moves to -900.
		offsetX = -selectedItemIndex * buttonSize.x;

		itemsSlotsHolder.GetComponent<RectTransform> ().localPosition = new Vector3 (offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);

	}
	
	void Update () {
		// On Android, the back key returns to the main menu.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
			}
		}
		
		if (Input.GetMouseButtonDown (0)) {
	
			dragStart = Input.mousePosition;
			// A press starts a drag only in the band from 40% to 95% of screen height, and only
			// while neither dialog nor the tutorial panel is open. On a 1920-pixel-high screen, y
			// = 1000 gives 0.52 and drags, while y = 500 gives 0.26 and does not.
			float thisValue = dragStart.y / Screen.height;
            
			if (thisValue > 0.4f && thisValue < 0.95f && !GameState.Instance.gameUI.UINotEnoughCoins.activeSelf && !ftuePanel.activeSelf)
            {
				dragging = true;

				// If the carousel is still flinging, the earlier travel is kept. A press that
				// catches the fling then needs that travel to be under 10 to count as a tap.
				if (Math.Abs(velocity) < 1f) {
					dragAmount = 0;
				}
            }
        }
		if (Input.GetMouseButtonUp (0)) {
			
			// dragStart was moved along during the drag, so this checks where the pointer last
			// was, not where it was first pressed.
			float thisValue = dragStart.y / Screen.height;

			if(dragging && thisValue > 0.4f && thisValue < 0.95f && dragAmount < 10f)
			{
				ButtonSelect(true);
			}
			
			dragging = false;
            
            // After the release, the inertia branch below takes over from the next frame.
            UpdateItems (false);
        }
		if (Input.GetMouseButton (0)) {
            if (dragging) { 
				Vector2 dragEnd = Input.mousePosition;

				dragAmount += Mathf.Abs((dragStart - dragEnd).x);

				// Dividing by screenScale turns screen pixels into holder units. Moving the
				// pointer right makes the difference negative, so offsetX rises and the row moves
				// right. With 5 characters the clamp range is [-1200, 0].
				offsetX -= (dragStart - dragEnd).x / GameState.screenScale;
				offsetX = Mathf.Clamp (offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);

				velocity = (dragStart - dragEnd).x / GameState.screenScale;

				dragStart = dragEnd;
				
				UpdateItems (false);
			}
        }
		 else {
			// Inertia decays by 0.8 per frame and snaps to zero below 3. From 20 it runs 16, 12.8,
			// 10.24, 8.19, 6.55, 5.24, 4.19, 3.36, then 2.68, which is zeroed, so offsetX does not
			// move on that frame.
			if(Math.Abs(velocity) > 0.01f)
			{
				velocity = velocity * 0.8f;

				if(Mathf.Abs(velocity) < 3f)
				{
					velocity = 0;
					dragAmount = 0;
				}

				offsetX -= velocity;

				// Reaching either end stops the fling instead of letting it press against the
				// clamp.
				if(offsetX < -(shopItems.Length - 1) * buttonSize.x || offsetX > 0)
				{
					velocity = 0;
					dragAmount = 0;
				}

				offsetX = Mathf.Clamp (offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
			}else{
				dragAmount = 0;
				// At rest, the row eases toward the centred slot. The factor .1 *
				// unscaledDeltaTime * 60 is about 0.1 per frame at 60 fps, and it ignores
				// Time.timeScale.
				offsetX = Mathf.Lerp (offsetX, -selectedItemIndex * buttonSize.x, .1f * Time.unscaledDeltaTime * 60.0f);
			}
			
			UpdateItems(false);
		}

		// This runs every frame so that the training countdown stays current.
		UpdateCharacterInfo ();

	}

	/// <summary>
	/// If no character has this id, selectedItemIndex is left unchanged. Setting
	/// keepSelectedCharacter stops the next OnEnable from jumping back to the selected character.
	/// </summary>
	public void ViewCharacter(int _characterId)
	{
		Debug.Log ("ViewCharacter:" + _characterId);

		for (int i = 0; i < GameState.Instance.data.characters.Count; i++) 
		{
			if(GameState.Instance.data.characters[i].id == _characterId)
			{
				selectedItemIndex = i;
				keepSelectedCharacter = true;
				break;
			}
		}
		
		offsetX = -selectedItemIndex * buttonSize.x;
		
		itemsSlotsHolder.GetComponent<RectTransform> ().localPosition = new Vector3 (offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
	}

	/// <summary>
	/// Redraws each button's badges and check marks, and gives every model the mesh and material of
	/// the currently selected board. The board prefab is instantiated only so its shared mesh and
	/// material can be read, and it is destroyed at the end.
	/// </summary>
	public void UpdateItemsInfo()
	{
		if (shopItems == null) {
			return;
		}

		string prefabName = GameState.Instance.data.GetBoard (GameState.Instance.data.selectedBoardId).prefab_name;
		GameObject obj = Instantiate (Resources.Load (GameState.prefabsPath + prefabName),  Vector3.zero, Quaternion.identity) as GameObject;
		for (int i = 0; i < shopItems.Length; i++) {
			string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
			Data.Character character = GameState.Instance.data.GetCharacter(iap_id);

			if (character.unlocked) {
				// The upgrade badge is hidden while a training is running, even when duplicates
				// exist.
				shopItems [i].GetComponent<ShopButton> ().upgradeImage.SetActive (!character.trainingOn && character.duplicates > 0);
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(false);
				if (character.id == GameState.Instance.data.selectedCharacterId) {
					shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = character.unlocked;
					shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
				} else {
					shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
					shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = character.unlocked;
				}
			} else {
				shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
				shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
				shopItems [i].GetComponent<ShopButton> ().upgradeImage.SetActive (false);
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(character.iap_id.Equals("flipskater.iap.character06"));
			}

			shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = obj.GetComponent<MeshFilter>().sharedMesh;
			shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = obj.GetComponent<MeshRenderer>().sharedMaterial;
			// Reapplies the per-character animation layer weight on the model's Animator.
			shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.GetComponentInChildren<Animator> ().SetLayerWeight (GameState.Instance.data.GetCharacterAnimLayer (GameState.Instance.data.GetCharacter (shopItems [i].GetComponent<ShopButton> ().iap_id).id), 1);
		}
		// Shows owned out of total. With 12 characters and 4 locked, the text reads "8/12".
		countText.text = (GameState.Instance.data.characters.Count - GameState.Instance.data.GetLockedCharacterCount()) + "/" + GameState.Instance.data.characters.Count;
		DestroyImmediate (obj);

	}

	/// <summary>
	/// The centred item is the one whose slot lies within half a slot of the holder. With offsetX
	/// -620, item 2 gives |600 - 620| = 20 &lt; 150. At exactly -150, neither neighbour passes the
	/// strict test, so selectedItemIndex keeps its old value. Pass _force as true to redraw the
	/// buttons even when the centred item has not changed.
	/// </summary>
	public void UpdateItems (bool _force) {

		if (shopItems == null) {
			return;
		}
		
		for (int i = 0; i < shopItems.Length; i++) {
			float localScale = 1f;
			if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x/2) {
				selectedItemIndex = i;
				if(previousItemIndex != selectedItemIndex || _force)
				{
					// This value is overwritten below before it is used. Only the later lerp
					// toward selectedScale takes effect.
					localScale = Mathf.Lerp (shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);
					string iap_id = shopItems [i].GetComponent<ShopButton> ().iap_id;
					Data.Character character = GameState.Instance.data.GetCharacter (iap_id);

					UpdateCharacterInfo();

                    // On an unlocked character, the select button appears unless that character is
                    // already the selected one, in which case the selected button shows instead.
                    if (previousItemIndex >= 0)
                    {
                        if (!character.unlocked)
                        {
                            buyButton.SetActive(true);
                            priceText.text = character.price;
                            selectButton.gameObject.SetActive(false);
                            selectedButton.gameObject.SetActive(false);
                            vendingButton.SetActive(true);
                        }
                        else
                        {
                            buyButton.SetActive(false);
                            if (character.id == GameState.Instance.data.selectedCharacterId)
                            {
                                selectButton.gameObject.SetActive(false);
                                selectedButton.gameObject.SetActive(true);
                            }
                            else {
                                selectButton.gameObject.SetActive(true);
                                selectedButton.gameObject.SetActive(false);
                            }

                            vendingButton.SetActive(false);
                        }
                    }
                    previousItemIndex = selectedItemIndex;
				}

				// The holder position is written on every pass of the loop, with the same value
				// each time.
				itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3 (offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
				localScale = Mathf.Lerp (shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10);
			} else {
				itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3 (offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
				// Each frame, the scales move toward their target by unscaledDeltaTime * 10, about
				// a sixth of the gap at 60 fps.
				localScale = Mathf.Lerp (shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10);
			}
			shopItems[i].GetComponent<RectTransform>().localScale = new Vector3 (localScale, localScale, 1f);
		}
	}

	void OnEnable()
	{		
		// Loads character data before anything reads it. The redraws below all use that data.
		GameState.Instance.data.LoadCharactersCloud();

		// Coming from the Trick or Board screen, the screen before those is carried over. Coming
		// from the menu, the map or the game over screen, that state is used directly. For any
		// other state, the field keeps its old value.
		if (GameState.previousGameState == gameState.Trick) {
			previousGameState = GameState.Instance.gameUI.UITrick.GetComponent<UITrick> ().previousGameState;
		} else if (GameState.previousGameState == gameState.Board) {
			previousGameState = GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard> ().previousGameState;
		} else if (GameState.previousGameState == gameState.MainMenu
					|| GameState.previousGameState == gameState.Map
					|| GameState.previousGameState == gameState.GameOver)
		{
			previousGameState = GameState.previousGameState;
		}

		UpdateItemsInfo ();
		// Forcing the redraw sets the action buttons for whichever item is centred, even when it
		// has not changed since the screen was last shown.
		UpdateItems (true);
		UpdateCharacterInfo ();
		
		dragAmount = 0;

		Debug.Log ("OnEnable keepSelectedCharacter:" + keepSelectedCharacter);

		// The flag from ViewCharacter works for one enable only and is cleared straight after.
		if(!keepSelectedCharacter)
		{
			ViewCharacter(GameState.Instance.data.selectedCharacterId);
		}
		keepSelectedCharacter = false;

		countText.text = (GameState.Instance.data.characters.Count - GameState.Instance.data.GetLockedCharacterCount()) + "/" + GameState.Instance.data.characters.Count;

		// This reads the item centred after any ViewCharacter jump above.
		string iap_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (iap_id);

		// The upgrade tutorial shows while it is not yet complete and the centred character is
		// owned, has a duplicate and is not training. It hides the currency bar and the deck while
		// shown.
		if (!GameState.Instance.upgradeTutorialComplete && character.unlocked && character.duplicates > 0 && !character.trainingOn) 
		{
			GameState.Instance.gameUI.UICurrency.SetActive(false);
			GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck> ().Hide ();
			ftuePanel.SetActive (true);
			tapAnimation.SetActive (true);
		} else 
		{
			ftuePanel.SetActive (false);
			tapAnimation.SetActive (false);
		}

	}

	void OnDisable()
	{
	}
	
	/// <summary>
	/// Does nothing for locked characters. Picking the already-selected character only switches the
	/// buttons. A new choice stores the id, resets the board and moves the check marks, and the
	/// newly chosen model plays its Selected trigger.
	/// </summary>
	public void ButtonSelect(bool _playButtonSfx)
	{
		string iap_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		if (GameState.Instance.data.GetCharacter (iap_id).unlocked) 
		{
			selectButton.gameObject.SetActive (false);
			selectedButton.gameObject.SetActive (true);
			if (GameState.Instance.data.selectedCharacterId != GameState.Instance.data.GetCharacter (iap_id).id) {
				if(_playButtonSfx) { SoundManager.Instance.PlayClipAtPoint (SoundManager.Instance.sfx_tapButton, transform.position, pitchVariance.Mild, 1f); }
				GameState.Instance.data.selectedCharacterId = GameState.Instance.data.GetCharacter (iap_id).id;
				GameState.Instance.board.Reset();
				for (int i = 0; i < shopItems.Length; i++) {
					Data.Character character = GameState.Instance.data.GetCharacter (shopItems [i].GetComponent<ShopButton> ().iap_id);
					if (character.unlocked) {
						if (character.id == GameState.Instance.data.selectedCharacterId) {
							shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = character.unlocked;
							shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                            shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponentInChildren<Animator>().SetInteger("Random", 0);
                            shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponentInChildren<Animator>().SetTrigger("Selected");
                        } else {
							shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
							shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = character.unlocked;
						}
					} else {
						shopItems [i].GetComponent<ShopButton> ().checkEnabledImage.enabled = false;
						shopItems [i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
					}
				}

			}

		} 
	}

	public void UpdateCharacterInfo () {
		string string_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (string_id);
		
		itemNameText.text = character.name;
		// Skill levels run from 0 to 10. Level 4 fills a bar to 0.4 and places the upgrade slot at
		// x = 43 * 4 = 172.
		techniqueTrainFill.fillAmount = (float)character.technique / 10f;
		coincentrationTrainFill.fillAmount = (float)character.coincentration / 10f;
		techniqueUpgradeSlot.GetComponent<RectTransform> ().anchoredPosition = new Vector2(43 * (float)character.technique, 0);
		coincentrationUpgradeSlot.GetComponent<RectTransform> ().anchoredPosition = new Vector2(43 * (float)character.coincentration, 0);

		//Training
		if (character.trainingOn) {
			buttonStartTechnique.SetActive(false);
			buttonStartTechniqueFree.SetActive(false);
			buttonStartCoincentration.SetActive(false);
			buttonStartCoincentrationFree.SetActive(false);
			// The time is measured in UTC against the end time that StartTraining stored. When it
			// has run out while trainingOn is still set, this method changes no widgets.
			TimeSpan ts = character.trainingTime - DateTime.UtcNow;
			if(ts.TotalSeconds > 0)
			{
				// The cost is looked up by the level being trained, which is the level before the
				// increment. At technique 3 the cost is 3, so the gem button shows "3". A cost of
				// 0 hides both finish buttons, 1 or 2 offers an ad, and 3 or more asks for gems.
				int gemCost = GetSkipCost(character.trainedSkill == 0 ? character.technique : character.coincentration);
				if(character.trainedSkill == 0)
				{
					techniqueTrainingText.enabled = true;
					// Under an hour, the short term fills only minutes and seconds. Otherwise the
					// hours are added too. At 1h 5m 7s left, the values are "1", "05" and "07".
					if(ts.TotalHours < 1) {
						techniqueTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Training 31m 56s");
						GameState.SetLocalisedValue(techniqueTrainingText, "MINUTES", string.Format("{0}", ts.Minutes), "SECONDS", string.Format("{0:D2}", ts.Seconds));
					}else{
						techniqueTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Training 18h 31m 56s");
						GameState.SetLocalisedValue(techniqueTrainingText, "HOURS", string.Format("{0}", ts.Hours), "MINUTES", string.Format("{0:D2}", ts.Minutes), "SECONDS", string.Format("{0:D2}", ts.Seconds));
					}
					
					techniqueUpgradeSlot.enabled = true;

					if(gemCost > 0)
					{
						if(gemCost < 3)
						{
							buttonFinishTechniqueAd.SetActive(true);
							buttonFinishTechniqueGems.SetActive(false);
						}else
						{
							buttonFinishTechniqueAd.SetActive(false);
							buttonFinishTechniqueGems.SetActive(true);
							
							techniqueGemCostText.text = gemCost.ToString();
						}
					}else{
						buttonFinishTechniqueAd.SetActive(false);
						buttonFinishTechniqueGems.SetActive(false);
					}
					
					// Only the skill in training shows its finish controls. The other skill's
					// controls are hidden.
					buttonFinishCoincentrationAd.SetActive(false);
					buttonFinishCoincentrationGems.SetActive(false);
					coincentrationUpgradeSlot.enabled = false;
					coincentrationTrainingText.enabled = false;

				}else
				{
					coincentrationTrainingText.enabled = true;
					if(ts.TotalHours < 1) {
						coincentrationTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Training 31m 56s");
						GameState.SetLocalisedValue(coincentrationTrainingText, "MINUTES", string.Format("{0}", ts.Minutes), "SECONDS", string.Format("{0:D2}", ts.Seconds));
					}else{
						coincentrationTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Training 18h 31m 56s");
						GameState.SetLocalisedValue(coincentrationTrainingText, "HOURS", string.Format("{0}", ts.Hours), "MINUTES", string.Format("{0:D2}", ts.Minutes), "SECONDS", string.Format("{0:D2}", ts.Seconds));
					}
					
					coincentrationUpgradeSlot.enabled = true;
					
					if(gemCost > 0)
					{
						if(gemCost < 3)
						{
							buttonFinishCoincentrationAd.SetActive(true);
							buttonFinishCoincentrationGems.SetActive(false);
						}else
						{
							buttonFinishCoincentrationAd.SetActive(false);
							buttonFinishCoincentrationGems.SetActive(true);
							
							coincentrationGemCostText.text = gemCost.ToString();
						}
					}else{
						buttonFinishCoincentrationAd.SetActive(false);
						buttonFinishCoincentrationGems.SetActive(false);
					}
					
					buttonFinishTechniqueAd.SetActive(false);
					buttonFinishTechniqueGems.SetActive(false);
					techniqueUpgradeSlot.enabled = false;
					techniqueTrainingText.enabled = false;

				}
				return;
			}
		} else {
			techniqueTrainingText.enabled = false;
			coincentrationTrainingText.enabled = false;
			buttonFinishCoincentrationAd.SetActive(false);
			buttonFinishCoincentrationGems.SetActive(false);
			buttonFinishTechniqueAd.SetActive(false);
			buttonFinishTechniqueGems.SetActive(false);

			// Nothing is training here. Each owned skill below 10 shows its upgrade cost and a
			// start button: the free one when duplicates exist, the paid one when they do not.
			if(character.technique < 10 && character.unlocked)
			{
				techniqueUpgradeSlot.enabled = true;
				techniqueCostText.text = GameState.Instance.data.GetCharacterUpgradeCost(character.technique).ToString();
				buttonStartTechnique.SetActive (character.duplicates <= 0);
				buttonStartTechniqueFree.SetActive (character.duplicates > 0);
			}else{
				techniqueUpgradeSlot.enabled = false;
				buttonStartTechnique.SetActive (false);
				buttonStartTechniqueFree.SetActive (false);
			}

			if(character.coincentration < 10 && character.unlocked)
			{
				coincentrationUpgradeSlot.enabled = true;
				coincentrationCostText.text = GameState.Instance.data.GetCharacterUpgradeCost(character.coincentration).ToString();
				buttonStartCoincentration.SetActive (character.duplicates <= 0);
				buttonStartCoincentrationFree.SetActive (character.duplicates > 0);
			}else{
				coincentrationUpgradeSlot.enabled = false;
				buttonStartCoincentration.SetActive (false);
				buttonStartCoincentrationFree.SetActive (false);
			}
		}
	}

	/// <summary>
	/// _type 0 trains technique, and any other value trains coincentration. Coins are checked only
	/// when no duplicate is available, and a spare duplicate is spent in place of coins. The end
	/// time is now plus the cooldown for the current level, so technique 3 ends in 1800 s. The
	/// change is saved before the screen is redrawn.
	/// </summary>
	public void StartTraining (int _type) {
		string string_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (string_id);
		int upgradeCost = GameState.Instance.data.GetCharacterUpgradeCost(_type == 0 ? character.technique : character.coincentration);
		if (character.duplicates <= 0 && upgradeCost > GameState.Instance.coinsCount) {
			GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
			return;
		}
		SoundManager.Instance.PlayClipAtPoint (SoundManager.Instance.sfx_upgrade_start, transform.position, pitchVariance.Mild, 1f);
		SpinSelectedCharacter ();

		if (character.duplicates > 0) {
			character.duplicates = character.duplicates - 1;
			// Spending a duplicate counts as finishing the upgrade tutorial, so its panel closes
			// and the currency bar and deck come back.
			GameState.Instance.upgradeTutorialComplete = true;

			if (ftuePanel.activeSelf) 
			{
				GameState.Instance.gameUI.UICurrency.SetActive(true);
				GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck> ().Show ();
				ftuePanel.SetActive (false);
				tapAnimation.SetActive (false);
			}

		} else {
			GameState.Instance.coinsCount -= (int)upgradeCost;
			SkaterGoliath.Instance.SendCurrencyFlow(0,0,upgradeCost,"upgrade_skater");
		}

		string iapBodyID = character.iap_id + "_training_";
		iapBodyID += (_type == 0 ? "technique" : "coincentration");
		iapBodyID += "_" + (_type == 0 ? character.technique : character.coincentration);
		// The reported id looks like "<iap_id>_training_technique_3". upgradeCost is sent even
		// when a duplicate paid for the training.
		SkaterGoliath.Instance.SendVirtualCurrencyPurchase(0,upgradeCost,iapBodyID,"training");

		character.trainingOn = true;
		character.trainedSkill = _type;
		int time = GetUpgradeCooldown (_type == 0 ? character.technique : character.coincentration);
		character.trainingTime = DateTime.UtcNow.AddSeconds (time);

		GameState.Instance.SaveBase ();

		GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency> ().Refresh ();

		UpdateCharacterInfo ();
		UpdateItemsInfo ();
	}

	/// <summary>
	/// Costs of 1 or 2 only call ShowAd(4), and this method changes no data for them. Costs of 3 or
	/// more spend gems, counted in goldCount, and complete the training on the spot. A cost of 0
	/// does nothing.
	/// </summary>
	public void FinishTraining()
	{
		string string_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (string_id);

		if (character.trainingOn) {
			int gemCost = GetSkipCost(character.trainedSkill == 0 ? character.technique : character.coincentration);
			if(gemCost > 0)
			{
				if(gemCost < 3)	{
					GameState.Instance.ShowAd(4);
				}else
				{
					if (GameState.Instance.goldCount >= gemCost) {
						SoundManager.Instance.PlayClipAtPoint (SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild, 1f);
                        GameState.Instance.FinishUpgradeAnnouncer();
						SpinSelectedCharacter ();

						GameState.Instance.goldCount -= gemCost;

						string iapBodyID = character.iap_id + "_training_";
						iapBodyID += (character.trainedSkill == 0 ? "technique" : "coincentration");
						iapBodyID += "_" + (character.trainedSkill == 0 ? character.technique : character.coincentration);
						SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, gemCost, iapBodyID, "training");
						SkaterGoliath.Instance.SendCurrencyFlow(0,1,gemCost,"upgrade_skater");

						string finishText = "";
						if (character.trainedSkill == 0) {
							character.technique += 1;
							finishText = "style complete";
							// The skill was just incremented, so level - 1 looks up the cost of
							// the level that was trained.
							SkaterGoliath.Instance.SendUpgrade("skater", character.iap_id, "technique", character.technique, GameState.Instance.data.GetCharacterUpgradeCost(character.technique - 1), true, "gems", gemCost, character.duplicates);
						} else {
							character.coincentration += 1;
							finishText = "earnings complete";
							SkaterGoliath.Instance.SendUpgrade("skater", character.iap_id, "coincentration", character.coincentration, GameState.Instance.data.GetCharacterUpgradeCost(character.coincentration - 1), true, "gems", gemCost, character.duplicates);
						}

						character.upgrades += 1;
						character.trainingOn = false;
						GameState.Instance.SaveBase ();
						GameState.Instance.CheckAchievements();
						UpdateCharacterInfo ();
						UpdateItemsInfo ();
						GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency> ().Refresh ();
						GameState.Instance.gameUI.ShowTrainingFinishedNotification(finishText, character.name.ToUpper());
					}else{
						GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
					}
				}
			}
		}
	}

	/// <summary>
	/// Completes the running training without payment. The trainingOn check means a repeat call
	/// does not add a second level.
	/// </summary>
	public void FinishTrainingAdFinished()
	{
		string string_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (string_id);
		
		if (character.trainingOn) {

			SoundManager.Instance.PlayClipAtPoint (SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild, 1f);
            GameState.Instance.FinishUpgradeAnnouncer();
			SpinSelectedCharacter ();

			string finishText = "";
			if (character.trainedSkill == 0) {
				character.technique += 1;
				finishText = "style complete";
				SkaterGoliath.Instance.SendUpgrade("skater", character.iap_id, "technique", character.technique, GameState.Instance.data.GetCharacterUpgradeCost(character.technique - 1), true, "ads", 1, character.duplicates);
			} else {
				character.coincentration += 1;
				finishText = "earnings complete";
				SkaterGoliath.Instance.SendUpgrade("skater", character.iap_id, "coincentration", character.coincentration, GameState.Instance.data.GetCharacterUpgradeCost(character.coincentration - 1), true, "ads", 1, character.duplicates);
			}

			character.upgrades += 1;
			character.trainingOn = false;
			GameState.Instance.SaveBase ();
			GameState.Instance.CheckAchievements();
			UpdateCharacterInfo ();
			UpdateItemsInfo ();
			GameState.Instance.gameUI.ShowTrainingFinishedNotification(finishText, character.name.ToUpper());
		}
		
	}
	
	/// <summary>
	/// Gives the cooldown in seconds by current level: 20 s at level 0 and 86400 s at level 9. A
	/// level outside 0 to 9 throws IndexOutOfRangeException, and UpdateCharacterInfo hides the
	/// start buttons at level 10.
	/// </summary>
	private int GetUpgradeCooldown(int _level)
	{
		int[] cooldownTimes = new int[]{ 20, 120, 300, 1800, 3600, 7200, 14400, 28800, 43200, 86400 };
		return cooldownTimes [_level];
	}
	
	/// <summary>
	/// Gives the skip cost by level: 0 means no finish control, 1 and 2 mean an ad, and 3 or more
	/// means that many gems.
	/// </summary>
	private int GetSkipCost(int _level)
	{
		int[] costs = new int[]{ 0, 1, 1, 3, 4, 4, 5, 5, 6, 6 };
		return costs [_level];
	}

	public void ButtonSetName()
	{
		// Clears the field so the dialog opens empty.
		nameInputField.text = "";
		UISetName.GetComponent<UIDialogue> ().Show ();
	}

	public void ButtonSaveName()
	{
		// Renames the centred character, empty text included. This method itself makes no save
		// call.
		string name = nameInputField.text;
		string string_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		if (GameState.Instance.data.GetCharacter (string_id) != null) {
			GameState.Instance.data.GetCharacter (string_id).name = name;
			itemNameText.text = name;
		}
	}
	
	public void ButtonBuy(){
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Character character = GameState.Instance.data.GetCharacter(iap_id);

		// Hands the centred character's iap_id to the purchase flow. Afterwards, OnEnable and
		// UpdateItemsInfo show the unlock state.
		GameState.Instance.PurchaseItem(character.iap_id);
	}

	//ANIMATIONS

	public void SpinSelectedCharacter ()
	{
		string iap_id = shopItems [selectedItemIndex].GetComponent<ShopButton> ().iap_id;
		Data.Character character = GameState.Instance.data.GetCharacter (iap_id);
		SpinCharacter(character.iap_id);
	}

	/// <summary>
	/// Plays the particles and the Selected animation on the first button whose iap_id matches. An
	/// unknown id does nothing.
	/// </summary>
	public void SpinCharacter(string _iap_id)
	{
		for (int i = 0; i < shopItems.Length; i++) {
			
			if (shopItems [i].GetComponent<ShopButton>().iap_id.Equals (_iap_id)) {
				shopItems [i].GetComponent<ShopButton>().particles.Play ();
				shopItems [i].GetComponent<ShopButton>().itemModelHolder.GetComponentInChildren<Animator>().SetInteger("Random", 0);
				shopItems [i].GetComponent<ShopButton>().itemModelHolder.GetComponentInChildren<Animator>().SetTrigger("Selected");
				return;
			}
		}		
	}

	/// <summary>
	/// Set by ViewCharacter, then read and cleared by OnEnable.
	/// </summary>
	private bool keepSelectedCharacter = false;

	public TextMeshProUGUI countText;

	/// <summary>
	/// While this panel is active, Update starts no drag.
	/// </summary>
	public GameObject ftuePanel;
	public GameObject tapAnimation;
}
