/*
 * Shows the tricks as a horizontal row of buttons, each holding a frozen, posed copy of the
 * selected character on the selected board, with a detail panel for the centred button. OnEnable
 * reloads the trick data, chooses the state to return to and rebuilds the row through Init. Each
 * frame, Update turns a drag, the inertia after release, or a snap toward the nearest button into
 * offsetX. UpdateItems then lays the buttons out from that offset and refreshes the panel when a
 * different button becomes centred. ActivateTrickToggle flips the centred trick, found through
 * selectedTrickId, and UpdateTrickInfos redraws the check marks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using I2.Loc;
using System;

public class UITrick : MonoBehaviour {

    /// <summary>
    /// These are the scale targets the buttons ease toward: unselectedScale for off-centre buttons
    /// and selectedScale for the centred one.
    /// </summary>
    private static float unselectedScale = 0.75f;
    private static float selectedScale = 1.2f;

    /// <summary>
    /// Holds one button per entry of data.tricks, in the same order. Button i is drawn at x = i *
    /// buttonSize.x + offsetX.
    /// </summary>
    private GameObject[] shopItems;
    public Transform itemsSlotsHolder;

    /// <summary>
    /// Holds the pointer position from the previous frame. It is moved forward on every dragged
    /// frame, so each offset change is a one-frame delta.
    /// </summary>
    private Vector2 dragStart;
    private float lastDiff;
    /// <summary>
    /// Set only when the press begins between 30% and 80% of the screen height.
    /// </summary>
    private bool dragging = false;
    /// <summary>
    /// Index of the button within half a button width of the centre. It is also the target of the
    /// snap in Update.
    /// </summary>
    public int selectedItemIndex = 0;
    private float selectedPosX;
    /// <summary>
    /// Scroll offset of the row, clamped to -(n-1) * 300 .. 0. For example, 5 tricks give -1200 ..
    /// 0, and -600 centres button 2.
    /// </summary>
    private float offsetX = 0;
    /// <summary>
    /// Holds the last one-frame drag delta. After release, Update keeps applying it with decay to
    /// give inertia.
    /// </summary>
    private float velocity;
    private float currAngle;
    /// <summary>
    /// Only x is used here, as the spacing between buttons: 300.
    /// </summary>
    private Vector2 buttonSize = new Vector2(300,250);
    /// <summary>
    /// -1 until the first centred button is processed. It is not reset by Init, so re-enabling on
    /// the same index does not refresh the panel from UpdateItems; the selectedTrickId pass in Init
    /// covers that case.
    /// </summary>
    private int previousItemIndex = -1;
    
    public GameObject vendingButton;
    public GameObject toggleButton;
    /// <summary>
    /// The state this screen returns to. OnEnable copies it from the Character or Board screen when
    /// the player came through one of them.
    /// </summary>
    public gameState previousGameState;
    /// <summary>
    /// Holds the id of the centred trick, not its index. Init uses it to fill the panel, and
    /// ActivateTrickToggle uses it to look the trick up.
    /// </summary>
    private int selectedTrickId;

    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI itemInfoText;
    public TextMeshProUGUI difficultyText;
    public TextMeshProUGUI pointsText;

    public UIToggle activateTrickToggle;


    private Quaternion rbRotation = Quaternion.identity;

    public int tricksCharacterId;
    /// <summary>
    /// Horizontal position of the model for each button index. It needs at least as many entries as
    /// there are tricks, or Init indexes past its end.
    /// </summary>
    public float[] trickOffsets;

    /// <summary>
    /// Shows unlocked/total, computed as tricks minus locked tricks over tricks.
    /// </summary>
    public TextMeshProUGUI countText;

    private void Awake() {
    }

    private void OnEnable() {
        // pull updated list of tricks from cloud
        GameState.Instance.data.LoadTricksCloud();

        // Coming from the Character or Board screen, this takes that screen's own return target,
        // so the target points past those screens. For MainMenu, GameOver or Map, the state is
        // used directly. Any other state leaves the last stored value.
        if (GameState.previousGameState == gameState.Character) {
            previousGameState = GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState;
        }else if(GameState.previousGameState == gameState.Board) {
            previousGameState = GameState.Instance.gameUI.UIBoard.GetComponent<UIBoard>().previousGameState;
        }else if(GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver || GameState.previousGameState == gameState.Map) {
            previousGameState = GameState.previousGameState;
        }

        // Rebuilds the row from whatever data.tricks holds at this point.
        Init();

        // For example, 12 tricks with 4 locked show "8/12".
        countText.text = (GameState.Instance.data.tricks.Count - GameState.Instance.data.GetLockedTrickCount()) + "/" + GameState.Instance.data.tricks.Count;
    }

    /// <summary>
    /// Builds the buttons and, for the button whose trick id equals selectedTrickId, sets the
    /// vending/toggle buttons and the detail texts. Buttons left from an earlier call are destroyed
    /// first.
    /// </summary>
    public void Init() {
        int tricksCount = GameState.Instance.data.tricks.Count;
        if (shopItems != null) {
            for (int i = 0; i < shopItems.Length; i++) {
                if (shopItems[i] != null) {
                    // DestroyImmediate removes the old buttons at once, so they do not share the
                    // holder with the new ones for the rest of the frame.
                    DestroyImmediate(shopItems[i]);
                }
            }
        }
        shopItems = new GameObject[tricksCount];

        // create btns
        for (int i = 0; i < tricksCount; i++) {
            // The starting x is i * 300; UpdateItems then overwrites it with the offset applied.
            shopItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "TrickButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
            // The iap_id on the button is the only link back to its trick. UpdateItems and
            // UpdateTrickInfos look the trick up through it.
            shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.tricks[i].iap_id;

            // setting icon images
            string spriteName = "FPS-Ttricks_" + GameState.Instance.data.tricks[i].icon_name + "_Unselected";
            // The sprite path is built from the trick's icon_name, so a missing asset leaves the
            // image without a sprite.
            shopItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.trickIconsPath + spriteName);

            shopItems[i].GetComponent<ShopButton>().itemImage.SetNativeSize();

            shopItems[i].SetActive(true);

            // Passing false keeps the button's local position, rotation and scale as values
            // relative to the holder.
            shopItems[i].transform.SetParent(itemsSlotsHolder, false);

            // set custom items
            if (GameState.Instance.data.tricks[i].unlocked) {
                if (GameState.Instance.data.tricks[i].activated) {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                } else {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
                }
            } else {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
            }

            // update character slots
            shopItems[i].SetActive(true);
            // Every button shows the same character, the currently selected one.
            Data.Character character = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);

            // update character
            GameObject cloneChar = Instantiate(Resources.Load(GameState.prefabsPath + character.prefab_name), Vector3.zero, Quaternion.identity) as GameObject;
            cloneChar.SetActive(true);

            // The model holder is scaled by 220 so the character is large enough next to the
            // UI-sized button.
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.localScale = Vector3.one * 220;

            // custom rotations
            float customRotZ = 5f;
            if (GameState.Instance.data.tricks[i].id == 3) {
                customRotZ = -5f;
            }
            if (GameState.Instance.data.tricks[i].id == 11) {
                customRotZ = 30;
            }
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.localRotation = Quaternion.Euler(5, -150, customRotZ);


            // Only trick id 1 combined with character iap "flipskater.iap.character02" is moved
            // 100 further left than trickOffsets[i]. The y of the anchored position is kept in
            // both branches.
            if (GameState.Instance.data.tricks[i].id == 1 && character.iap_id.Equals("flipskater.iap.character02"))
            {
                shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(trickOffsets[i] - 100, shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition.y);
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(trickOffsets[i], shopItems[i].GetComponent<ShopButton>().itemModelHolder.GetComponent<RectTransform>().anchoredPosition.y);
            }

            // Parenting with false puts the character at the holder's origin, so it takes on the
            // holder's 220 scale, rotation and offset.
            cloneChar.transform.SetParent(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform, false);

            cloneChar.GetComponent<GameCharacter>().SetRimLight( GameState.Instance.rimLightOn );

            // update model board
            string boardPath = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).prefab_name;
            GameObject mechBoardClone = Instantiate(Resources.Load(GameState.prefabsPath + boardPath), Vector3.zero, Quaternion.identity) as GameObject;

            cloneChar.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = mechBoardClone.GetComponent<MeshFilter>().mesh;
            cloneChar.GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = mechBoardClone.GetComponent<MeshRenderer>().material;
            DestroyImmediate(mechBoardClone);

            // play trick
            Animator ani = cloneChar.transform.GetComponentInChildren<Animator>();
            // The trick float selects the trick's entry in the controller. Weight 1 enables the
            // layer that belongs to this character. Speed 0 freezes the model in a pose instead of
            // playing the animation.
            ani.runtimeAnimatorController = Resources.Load(GameState.animationControllerPath + "TricksAnimatorController") as RuntimeAnimatorController;
            ani.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(character.id), 1);
            ani.SetFloat("trick", GameState.Instance.data.tricks[i].mecanim_id);
            ani.speed = 0;

            // For trick id 10, the pose is jumped to 30% of BlendTree. Update(0) evaluates it
            // immediately, because with speed 0 the animator would otherwise stay at the start of
            // the clip.
            if(GameState.Instance.data.tricks[i].id == 10) {
                ani.Play("BlendTree", -1, 0.3f);
                ani.Update(0);
            }

            // The true argument includes inactive children, so every part moves to the UI layer
            // and loses its box, sphere and capsule colliders.
            foreach (Transform child in cloneChar.GetComponentsInChildren<Transform>(true)) {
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
            // Marking rigidbodies kinematic keeps physics from moving the display model. This
            // call, unlike the one above, skips inactive children.
            foreach (Rigidbody child in cloneChar.GetComponentsInChildren<Rigidbody>()) {
                child.isKinematic = true;
            }

            // reset button selection
            if (GameState.Instance.data.tricks[i].id == selectedTrickId) {
                // disable vending machine
                if (GameState.Instance.data.tricks[i].id > 0) {
                    // Trick ids above 0 show the vending button while locked and the activate
                    // toggle once unlocked. Id 0 or below shows neither.
                    if (!GameState.Instance.data.tricks[i].unlocked) {
                        vendingButton.SetActive(true);
                        toggleButton.SetActive(false);
                    } else {
                        vendingButton.SetActive(false);
                        toggleButton.SetActive(true);
                    }
                } else {
                    vendingButton.SetActive(false);
                    toggleButton.SetActive(false);
                }

                activateTrickToggle.SetOn(GameState.Instance.data.tricks[i].activated);

                // set button name
                itemInfoText.GetComponent<Localize>().SetTerm(GameState.Instance.data.tricks[i].GetTypeString() + " Trick");

                // difficulty & points
                GameState.SetLocalisedValue(difficultyText, "VALUE", LocalizationManager.GetTranslation(GameState.Instance.data.tricks[i].GetDifficultyString()));
                // Points are inserted into the localized template as a plain string.
                GameState.SetLocalisedValue(pointsText, "VALUE", GameState.Instance.data.tricks[i].points+"");
            }
        }
    }

    private void Update() {
        // The Android back key closes the help dialogue if it is open; otherwise it goes to the
        // main menu.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
             // if help screen open, close it
            if(GameState.Instance.gameUI.UIHelpPoints.activeSelf){
                GameState.Instance.gameUI.UIHelpPoints.GetComponent<UIDialogue>().Close();
            }else{
                GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
            }
        }

        // A press counts as a drag only inside the vertical band. For example, on a
        // 1920-pixel-high screen, a press at y 1000 gives 0.52 and starts a drag, while one at y
        // 300 gives 0.16 and does not.
        if (Input.GetMouseButtonDown(0)) {
            dragStart = Input.mousePosition;

            float relativeY = dragStart.y / Screen.height ;
            if(relativeY > 0.3f && relativeY < 0.8f) {
                dragging = true;
            }
        }
        // On release, UpdateItems runs once before the inertia or snap branches take over on later
        // frames.
        if (Input.GetMouseButtonUp(0)) {
            dragging = false;
            UpdateItems();
        }

        // While the button is held outside the band, none of the branches below runs, so the row
        // stays still.
        if (Input.GetMouseButton(0)) {
            if (dragging) {
                Vector2 dragEnd = Input.mousePosition;

                // Dividing by screenScale turns screen pixels into row units. Dragging left makes
                // (dragStart - dragEnd).x positive, which lowers offsetX and brings later buttons
                // toward the centre.
                offsetX -= (dragStart - dragEnd).x / GameState.screenScale;
                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);

                velocity = (dragStart - dragEnd).x / GameState.screenScale;
                dragStart = dragEnd;

                UpdateItems();
            }
        } else if (System.Math.Abs(velocity)  > 0.01f) {
            velocity *= 0.8f;
            if (Mathf.Abs(velocity) < 3) {
                velocity = 0;
            }
            offsetX -= velocity;
            offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0);
            UpdateItems();
        } else {
            // Snaps toward the centred button by 10% of the gap per frame at 60 fps, scaled by the
            // real frame time. For example, offset -350 with index 1 centred aims at -300 and
            // moves to -345.
            offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60);
            UpdateItems();
        }
    }

    /// <summary>
    /// Positions and scales each button from offsetX and picks the centred one. The detail panel,
    /// the vending/toggle buttons and the check marks are refreshed only when that index changes.
    /// </summary>
    public void UpdateItems(bool _instant = false) {
        if (shopItems == null) {
            return;
        }
        for (int i = 0; i < shopItems.Length; i++) {

            float newScale = 1;

            // A button counts as centred when it lies within 150 of x 0. For example, offsetX -420
            // gives |300 - 420| = 120 for i = 1. Exactly at 150 no button matches, and
            // selectedItemIndex keeps its last value.
            if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x / 2) {
                selectedItemIndex = i;

                if(previousItemIndex != selectedItemIndex) {
                    newScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);

                    string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
                    Data.Trick trick = GameState.Instance.data.GetTrick(iap_id);
                    itemNameText.text = trick.name;
                    selectedTrickId = trick.id;

                    // set available item countdown
                    if(previousItemIndex >= 0) {
                        if (trick.id > 0) {
                            if (!trick.unlocked) {
                                vendingButton.SetActive(true);
                                toggleButton.SetActive(false);
                            } else {
                                vendingButton.SetActive(false);
                                toggleButton.SetActive(true);
                            }
                        } else {
                            vendingButton.SetActive(false);
                            toggleButton.SetActive(false);
                        }
                    }
                    previousItemIndex = selectedItemIndex;

                    // set custom items
                    if (trick.unlocked) {
                        if (trick.activated) {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                        } else {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
                        }
                    } else {
                        shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                        shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                    }

                    activateTrickToggle.SetOn(trick.activated);

                    // set button name
                    itemInfoText.GetComponent<Localize>().SetTerm(trick.GetTypeString() + " Trick");

                    // difficulty & points
                    GameState.SetLocalisedValue(difficultyText, "VALUE", LocalizationManager.GetTranslation(trick.GetDifficultyString()));
                    GameState.SetLocalisedValue(pointsText, "VALUE", trick.points + "");
                }

                shopItems[i].GetComponent<RectTransform>().localPosition = new Vector3((i * buttonSize.x) + offsetX, 0, 0);
                // Eases toward 1.2 at rate 10 * dt. At 60 fps that is about a sixth of the gap
                // each frame, for example 0.75 to 0.825.
                newScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);

            } else {
                shopItems[i].GetComponent<RectTransform>().localPosition = new Vector3((i * buttonSize.x) + offsetX, 0, 0);
                newScale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10f);
            }

            // Only X and Y are scaled; Z stays at 1.
            shopItems[i].GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, 1);
        }

        // The count is rewritten on every call, so unlocks made while the screen is open show up
        // here.
        countText.text = (GameState.Instance.data.tricks.Count - GameState.Instance.data.GetLockedTrickCount()) + "/" + GameState.Instance.data.tricks.Count;

    }

    public void ButtonHelpPoints() {
        GameState.Instance.gameUI.ShowHelpPointsDialogue();
    }
    /// <summary>
    /// The trick is found by selectedTrickId, so the change applies to the centred button. Toggle
    /// state, sound and check marks all follow the new value.
    /// </summary>
    public void ActivateTrickToggle() {
        Data.Trick trick = GameState.Instance.data.GetTrick(selectedTrickId);
        trick.activated = !trick.activated;
        activateTrickToggle.SetOn(trick.activated);

        if (trick.activated) {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_on, transform.position, pitchVariance.None, 1);
        } else {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_settingsSwitch_off, transform.position, pitchVariance.None, 1);
        }

        UpdateTrickInfos();
    }
    public void UpdateTrickInfos() {
        if (shopItems == null) {
            return;
        }

        string boardPath = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).prefab_name;
        GameObject mechBoardClone = Instantiate(Resources.Load(GameState.prefabsPath + boardPath), Vector3.zero, Quaternion.identity) as GameObject;
        DestroyImmediate(mechBoardClone);

        // update trick slots
        for (int i = 0; i < shopItems.Length; i++) {

            string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
            Data.Trick trick = GameState.Instance.data.GetTrick(iap_id);

            // set custom items
            if (trick.unlocked) {
                if (trick.activated) {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = true;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                } else {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = true;
                }
            }
        }
    }
}
