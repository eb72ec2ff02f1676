/*
 * Drives a horizontally scrolling board shop and the upgrade panel for whichever board sits at its
 * centre. Init builds one button per entry in GameState.Instance.data.boards, and offsetX, the
 * holder's x position, decides which button is centred. Update turns drags, flings and snapping
 * into offsetX changes and calls UpdateItems, which sets selectedItemIndex to the centred button
 * and scales and spins the models. Every other handler finds the board under selectedItemIndex
 * through that button's iap_id. StartUpgrade, FinishUpgrade and FinishUpgradeAdFinished change the
 * board's training state and save it, then redraw through UpdateBoardInfo and UpdateItemsInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;
using UnityEngine.EventSystems;

public class UIBoard : MonoBehaviour
{
    [Header("Height")]
    public Image heightUpgradeFill;
    public Image heightUpgradeSlot;
    public TextMeshProUGUI heightLevelText;
    public TextMeshProUGUI heightCostText;
    public TextMeshProUGUI heightTrainingText;
    public TextMeshProUGUI heightGemCostText;
    public GameObject buttonStartHeight;
    public GameObject buttonStartHeightFree;
    public GameObject buttonFinishHeightAd;
    public GameObject buttonFinishHeightGems;

    [Header("Acceleration")]
    public Image accelerationUpgradeFill;
    public Image accelerationUpgradeSlot;
    public TextMeshProUGUI accelerationLevelText;
    public TextMeshProUGUI accelerationCostText;
    public TextMeshProUGUI accelerationTrainingText;
    public TextMeshProUGUI accelerationGemCostText;
    public GameObject buttonStartAcceleration;
    public GameObject buttonStartAccelerationFree;
    public GameObject buttonFinishAccelerationAd;
    public GameObject buttonFinishAccelerationGems;

    [Header("Global Upgrade")]
    public TextMeshProUGUI upgradeText;
    public Image upgradeFill;
    public GameObject spinButton;
    public GameObject UpgradeReadyImage;

    GameObject[] shopItems;

    // shopping
    public Transform itemsSlotsHolder;
    /// <summary>
    /// Screen position of the pointer at the previous frame. It is moved forward every frame while
    /// dragging, so each frame adds only the movement since the last one.
    /// </summary>
    Vector2 dragStart;
    float lastDiff;
    bool dragging;
    /// <summary>
    /// Spacing between neighbouring buttons comes from buttonSize.x: button i sits at local x = i *
    /// 270.
    /// </summary>
    float selectedPosX;
    /// <summary>
    /// X position of itemsSlotsHolder. At 0 the first button is centred and at -(count - 1) * 270
    /// the last one is; the value is clamped to that range during drags and flings.
    /// </summary>
    float offsetX;
    /// <summary>
    /// Horizontal movement of the last drag frame, divided by GameState.screenScale. After release
    /// it decays and keeps moving offsetX as a fling.
    /// </summary>
    float velocity;
    Vector2 buttonSize = new Vector2(270, 250);
    /// <summary>
    /// Index into shopItems of the centred button. Init, ViewBoard and UpdateItems set it, and
    /// every handler that acts on "the selected board" reads it.
    /// </summary>
    int selectedItemIndex = -1;
    /// <summary>
    /// Centred index seen on the last UpdateItems pass. While it is -1, UpdateItems refreshes the
    /// texts but leaves the select, buy and vending buttons as Init set them.
    /// </summary>
    int previousItemIndex = -1;

    /// <summary>
    /// Target scales that UpdateItems eases buttons toward: the centred one grows to 1.1 and the
    /// rest shrink to 0.7.
    /// </summary>
    static float unselectedScale = 0.7f;
    static float selectedScale = 1.1f;

    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI spinText;
    public TextMeshProUGUI locationBoostText;

    public Button selectButton;
    public Button selectedButton;
    public GameObject buyButton;
    public TextMeshProUGUI priceText;

    public GameObject vendingButton;
    /// <summary>
    /// Screen that this shop returns to. OnEnable copies it from the screen the player came from,
    /// so leaving the shop skips the Character and Trick screens.
    /// </summary>
    public gameState previousGameState = gameState.MainMenu;
    public TextMeshProUGUI countText;
    /// <summary>
    /// Horizontal pixels the pointer has moved since the press began. A release after less than 10
    /// counts as a tap and selects the centred board.
    /// </summary>
    float dragAmount;
    /// <summary>
    /// Set by ViewBoard so that the next OnEnable keeps the board it centred and does not jump back
    /// to the equipped board. OnEnable clears it.
    /// </summary>
    bool keepSelectedBoard = false;
    /// <summary>
    /// Upgrade tutorial overlay. While it is active, Update ignores new drags, and StartUpgrade
    /// hides it again.
    /// </summary>
    public GameObject ftuePanel;

    public GameObject tapAnimation;

    void Awake ()
    {
        // Buttons are built in Awake, so they exist before the first OnEnable, which reads
        // shopItems[selectedItemIndex].
        Init();
	}

    public void Init()
    {
        // Builds one ShopButton per board, in the order of data.boards, so a button's index equals
        // its board's list index. It also sets the tick marks and the select, buy and vending
        // buttons for the equipped board, and moves the holder so that board is centred.
        int count = GameState.Instance.data.boards.Count;
        shopItems = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // The button is created at world x = i * 270 and then parented with worldPositionStays
            // false, so those values become its local position inside the holder.
            shopItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "BoardButton"), new Vector3(i * buttonSize.x, 0, 0), Quaternion.identity) as GameObject;
            shopItems[i].GetComponent<ShopButton>().iap_id = GameState.Instance.data.boards[i].iap_id;
            // Icons are loaded by list index padded to two digits: index 3 loads "Board_icon_03".
            shopItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.boardIconsPath + "Board_icon_" + i.ToString("00"));

            // Locked boards show neither tick. Unlocked boards show the filled tick if equipped,
            // otherwise the empty one, plus the upgrade badge when they have duplicates.
            if (GameState.Instance.data.boards[i].unlocked)
            {
                shopItems[i].GetComponent<ShopButton>().upgradeImage.SetActive(GameState.Instance.data.boards[i].duplicates > 0);
                if (GameState.Instance.data.boards[i].id == GameState.Instance.data.selectedBoardId)
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = GameState.Instance.data.boards[i].unlocked;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                }
                else
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = GameState.Instance.data.boards[i].unlocked;
                }
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
            }

            shopItems[i].SetActive(true);
            shopItems[i].transform.SetParent(itemsSlotsHolder, false);

            // A copy of the board's own prefab is placed under the button's model holder so it can
            // be displayed and spun inside the UI.
            GameObject o = Instantiate(Resources.Load(GameState.prefabsPath + GameState.Instance.data.boards[i].prefab_name), Vector3.zero, Quaternion.identity) as GameObject;
            o.SetActive(true);
            // The holder is scaled by 650 and the model is flipped 180 degrees about x.
            // UpdateItems later eases non-centred models back toward an x rotation of 0.
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.localScale = Vector3.one * 650;
            o.transform.SetParent(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform, false);
            o.transform.localPosition = Vector3.zero;
            shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.localEulerAngles = new Vector3(180f, 0f, 0f);
            // Every child, including inactive ones, is moved to the UI layer.
            foreach (Transform t in o.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = LayerMask.NameToLayer("UI");
            }
            // Rigidbodies are made kinematic so physics does not move the model out of its slot.
            foreach (Rigidbody rb in o.GetComponentsInChildren<Rigidbody>())
            {
                rb.isKinematic = true;
            }

            if (GameState.Instance.data.boards[i].id == GameState.Instance.data.selectedBoardId)
            {
                // Only the first board whose id matches selectedBoardId is used as the starting
                // index.
                if (selectedItemIndex < 0)
                {
                    selectedItemIndex = i;
                }

                // These button states apply only to the equipped board. A locked board gets a
                // price and buy button if it is one of the two iap ids listed here, and the
                // vending button otherwise. An unlocked one shows "selected".
                if (!GameState.Instance.data.boards[i].unlocked)
                {
                    selectButton.gameObject.SetActive(false);
                    selectedButton.gameObject.SetActive(false);
                    if (GameState.Instance.data.boards[i].iap_id.Equals("flipskater.iap.board26") || GameState.Instance.data.boards[i].iap_id.Equals("flipskater.iap.board29"))
                    {
                        priceText.text = GameState.Instance.data.boards[i].price;
                        buyButton.SetActive(true);
                        vendingButton.SetActive(false);
                    }
                    else
                    {
                        buyButton.SetActive(false);
                        vendingButton.SetActive(true);
                    }
                }
                else
                {
                    buyButton.SetActive(false);
                    selectButton.gameObject.SetActive(false);
                    selectedButton.gameObject.SetActive(true);
                    vendingButton.SetActive(false);
                }
            }
        }
        // Centres the equipped board. For example, with selectedItemIndex 4 the holder moves to x
        // = -1080.
        offsetX = -selectedItemIndex * buttonSize.x;
        itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
    }

    public void ViewBoard(int _boardId)
    {
        for (int i = 0; i < GameState.Instance.data.boards.Count; i++)
        {
            if (GameState.Instance.data.boards[i].id == _boardId)
            {
                selectedItemIndex = i;
                keepSelectedBoard = true;
                break;
            }
        }
        offsetX = -selectedItemIndex * buttonSize.x;
        itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
    }

    public void UpdateItemsInfo()
    {
        if (shopItems == null)
            return;

        for (int i = 0; i < shopItems.Length; i++)
        {
            string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
            // The board is fetched from the button's iap_id, so each button keeps matching its
            // board whatever the list order.
            Data.Board board = GameState.Instance.data.GetBoard(iap_id);

            if (board.unlocked)
            {
                // The upgrade badge needs an unlocked board with at least one duplicate and no
                // upgrade running.
                shopItems[i].GetComponent<ShopButton>().upgradeImage.SetActive(!board.trainingOn && board.duplicates > 0);
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(false);

                if (board.id == GameState.Instance.data.selectedBoardId)
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = board.unlocked;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                }
                else
                {
                    shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                    shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = board.unlocked;
                }
            }
            else
            {
                shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                shopItems[i].GetComponent<ShopButton>().upgradeImage.SetActive(false);
                // The rare badge appears only on locked boards with one of the two iap ids that
                // get the buy button.
                shopItems[i].GetComponent<ShopButton>().rareImage.SetActive(board.iap_id.Equals("flipskater.iap.board26") || board.iap_id.Equals("flipskater.iap.board29"));
            }
        }

        // Shows owned over total. For example, 30 boards with 12 locked gives "18/30".
        countText.text = (GameState.Instance.data.boards.Count - GameState.Instance.data.GetLockedBoardCount()) + "/" + GameState.Instance.data.boards.Count;
    }

	public void UpdateItems(bool _force)
    {
        if (shopItems == null)
            return;

        for (int i = 0; i < shopItems.Length; i++)
        {
            float scale = 1.0f;

            // Example: with offsetX = -540, button 2 gives |540 - 540| = 0 and counts as centred,
            // while button 3 gives 270 and does not.
            if (Mathf.Abs(i * buttonSize.x + offsetX) < buttonSize.x / 2f)
            {
                // The centred model turns about world x by 90 degrees per second at any frame
                // rate.
                shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.Rotate(Vector3.right, -Time.deltaTime * 60f * 1.5f, Space.World);
                selectedItemIndex = i;

                if (previousItemIndex != selectedItemIndex || _force)
                {

                    // This scale is overwritten below on the same pass, so only the second lerp is
                    // applied.
                    scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);
                    
                    string iap_id = shopItems[i].GetComponent<ShopButton>().iap_id;
                    Data.Board board = GameState.Instance.data.GetBoard(iap_id);
                    spinText.text = "Spin: <color=#FFCB00>" + board.GetSpinString();

                    // A null boost string hides the boost line entirely.
                    if(board.GetLocationBoostString() != null)
                    {
                        locationBoostText.enabled = true;
                        locationBoostText.text = "Stat Boost in: <color=#FFCB00>" + board.GetLocationBoostString();
                    }else{
                        locationBoostText.enabled = false;
                    }

                    UpdateBoardInfo();


                    // On the first centred pass after construction, previousItemIndex is still -1,
                    // so the action buttons set by Init are kept.
                    if (previousItemIndex >= 0)
                    {
                        // Locked boards show either buy, with its price, or vending, depending on
                        // the iap id. Unlocked boards show "selected" if equipped and "select"
                        // otherwise.
                        if (!board.unlocked)
                        {
                            selectButton.gameObject.SetActive(false);
                            selectedButton.gameObject.SetActive(false);
                            if (board.iap_id.Equals("flipskater.iap.board26") || board.iap_id.Equals("flipskater.iap.board29"))
                            {
                                priceText.text = board.price;
                                buyButton.SetActive(true);
                                vendingButton.SetActive(false);
                            }else{
                                buyButton.SetActive(false);
                                vendingButton.SetActive(true);
                            }
                        }
                        else
                        {
                            buyButton.SetActive(false);
                            if (board.id == GameState.Instance.data.selectedBoardId)
                            {
                                selectButton.gameObject.SetActive(false);
                                selectedButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                selectButton.gameObject.SetActive(true);
                                selectedButton.gameObject.SetActive(false);
                            }

                            vendingButton.SetActive(false);
                        }
                    }

                    // Recording the index stops the texts and buttons from being rebuilt every
                    // frame while the same board stays centred.
                    previousItemIndex = selectedItemIndex;
                }

                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);

                // The lerp factor of unscaledDeltaTime * 10 is about 0.17 at 60 fps, so the scale
                // settles within a few tenths of a second and keeps moving while Time.timeScale is
                // 0.
                scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, selectedScale, Time.unscaledDeltaTime * 10f);
            }
            else
            {

                itemsSlotsHolder.GetComponent<RectTransform>().localPosition = new Vector3(offsetX, itemsSlotsHolder.localPosition.y, itemsSlotsHolder.localPosition.z);
                scale = Mathf.Lerp(shopItems[i].GetComponent<RectTransform>().localScale.x, unselectedScale, Time.unscaledDeltaTime * 10f);

                // DeltaAngle gives the signed shortest angle back to 0. Rotating by 10 percent of
                // it each frame eases the model to rest; for example, 90 degrees off turns 9
                // degrees this frame.
                float rot = Mathf.DeltaAngle(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.localEulerAngles.x, 0f);
                if(Mathf.Abs(rot) > 0f)
                    shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0).transform.Rotate(Vector3.right, -rot * 0.1f, Space.World);
            }

            shopItems[i].GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
        }
    }

    void OnEnable()
    {
        GameState.Instance.data.LoadBoardsCloud();

        // When arriving from Character or Trick, that screen's own stored return target is
        // inherited. From any state not listed here, the previous value is kept.
        if (GameState.previousGameState == gameState.Character)
        {
            previousGameState = GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.Trick)
        {
            previousGameState = GameState.Instance.gameUI.UITrick.GetComponent<UITrick>().previousGameState;
        }
        else if (GameState.previousGameState == gameState.MainMenu || GameState.previousGameState == gameState.GameOver || GameState.previousGameState == gameState.Map)
        {
            previousGameState = GameState.previousGameState;
        }

        UpdateItemsInfo();
        // The forced pass redraws the texts and buttons for the board centred at the current
        // offsetX, before ViewBoard moves it.
        UpdateItems(true);
        UpdateBoardInfo();

        dragAmount = 0f;

        // Unless ViewBoard ran just before opening, the equipped board is centred.
        if(!keepSelectedBoard)
        {
            ViewBoard(GameState.Instance.data.selectedBoardId);
        }
        keepSelectedBoard = false;
        countText.text = (GameState.Instance.data.boards.Count  - GameState.Instance.data.GetLockedBoardCount()) + "/" + GameState.Instance.data.boards.Count;

        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);
        // The upgrade tutorial appears only when the centred board can start a free upgrade from a
        // duplicate, on a skill below 10. The currency bar and deck are hidden until StartUpgrade
        // consumes that duplicate.
        if (!GameState.Instance.upgradeTutorialComplete && board.unlocked && board.duplicates > 0 && !board.trainingOn && (board.height < 10 || board.acceleration < 10))
        {
            // The tutorial hides the currency bar and the deck. StartUpgrade shows them again when
            // the duplicate is spent while the panel is open.
            GameState.Instance.gameUI.UICurrency.SetActive(false);
            GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Hide();
            ftuePanel.SetActive(true);
            tapAnimation.SetActive(true);
        }
        else
        {
            ftuePanel.SetActive(false);
            tapAnimation.SetActive(false);
        }
    }

    public void ButtonSelect(bool _playButtonSfx)
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;

        if (GameState.Instance.data.GetBoard(iap_id).unlocked)
        {
            selectButton.gameObject.SetActive(false);
            selectedButton.gameObject.SetActive(true);

            if (GameState.Instance.data.selectedBoardId != GameState.Instance.data.GetBoard(iap_id).id)
            {
                if (_playButtonSfx)
                    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, transform.position, pitchVariance.Mild, 1f);
                GameState.Instance.data.selectedBoardId = GameState.Instance.data.GetBoard(iap_id).id;
                // The in-game board is reset after the id changes.
                GameState.Instance.board.Reset();
                // Every button's tick is redrawn so that exactly the newly equipped button shows
                // the filled tick.
                for (int i = 0; i < shopItems.Length; i++)
                {
                    Data.Board board = GameState.Instance.data.GetBoard(shopItems[i].GetComponent<ShopButton>().iap_id);
                    if (board.unlocked)
                    {
                        if (board.id == GameState.Instance.data.selectedBoardId)
                        {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = board.unlocked;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                        }
                        else
                        {
                            shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                            shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = board.unlocked;
                        }
                    }
                    else
                    {
                        shopItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = false;
                        shopItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = false;
                    }
                }
            }
        }
    }

    void Update ()
    {
        // On Android, the back key always goes to the main menu, whatever previousGameState holds.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
            }
        }

        if (Input.GetMouseButtonDown (0))
        {
            dragStart = Input.mousePosition;
            // Drags start only in the band from 40 to 95 percent of screen height, and not while
            // the not-enough-coins dialogue or the tutorial panel is open.
            float mouseHeight = dragStart.y / Screen.height;
            if (mouseHeight > 0.4f && mouseHeight < 0.95f &&
                !GameState.Instance.gameUI.UINotEnoughCoins.activeSelf &&
                !ftuePanel.activeSelf)
            {
                dragging = true;
                // Pressing during a fling keeps the distance already built up, so that release is
                // not counted as a tap on the board.
                if (Math.Abs(velocity) < 1)
                {
                    dragAmount = 0f;
                }
            }
        }

        if (Input.GetMouseButtonUp (0))
        {
            float mouseHeight = dragStart.y / Screen.height;
            // A release counts as a tap when the press began in the drag band and moved less than
            // 10 pixels in total.
            if (dragging && mouseHeight > 0.4f && mouseHeight < 0.95f &&
                dragAmount < 10f)
            {
                ButtonSelect(true);
            }

            dragging = false;
            UpdateItems(false);
        }

        if (Input.GetMouseButton (0))
        {
            if (dragging)
            {
                Vector2 mousePos = Input.mousePosition;
                dragAmount += Mathf.Abs((dragStart - mousePos).x);
                // Moving the pointer left by d pixels moves the holder left by d / screenScale,
                // bringing later boards toward the centre.
                offsetX -= (dragStart - mousePos).x / GameState.screenScale;

                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0f);

                velocity = (dragStart - mousePos).x / GameState.screenScale;
                dragStart = mousePos;
            }

            UpdateItems(false);
        }
        else
        {
            // Coasting: velocity shrinks by 20 percent per frame and drops to 0 below 3. For
            // example, 20 becomes 16, 12.8, 10.24 and so on until it stops. Reaching either end of
            // the list also stops it.
            if (Math.Abs(velocity) > 0.01f)
            {
                velocity *= 0.8f;

                if (Mathf.Abs(velocity) < 3)
                {
                    velocity = 0;
                    dragAmount = 0f;
                }

                offsetX -= velocity;
                if (offsetX < -(shopItems.Length - 1) * buttonSize.x || offsetX > 0f)
                {
                    velocity = 0f;
                    dragAmount = 0f;
                }

                offsetX = Mathf.Clamp(offsetX, -(shopItems.Length - 1) * buttonSize.x, 0f);
            }
            else
            {
                dragAmount = 0f;
                // Once coasting ends, the holder eases toward an exact slot. The factor is 0.1 at
                // 60 fps and scales with frame time, so snapping speed is the same at any frame
                // rate.
                offsetX = Mathf.Lerp(offsetX, -selectedItemIndex * buttonSize.x, 0.1f * Time.unscaledDeltaTime * 60f);
            }

            UpdateItems(false);
        }

        UpdateBoardInfo();
    }

    public void UpdateBoardInfo()
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);
        itemNameText.text = board.name;
        // Levels run from 0 to 10. Height 4 gives a fill of 0.4 and moves the slot marker to x =
        // 172.
        heightUpgradeFill.fillAmount = (float)board.height / 10f;
        accelerationUpgradeFill.fillAmount = (float)board.acceleration / 10f;
        heightUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43 * board.height, 0);
        accelerationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43 * board.acceleration, 0);

        if (board.trainingOn)
        {
            buttonStartHeight.SetActive(false);
            buttonStartHeightFree.SetActive(false);
            buttonStartAcceleration.SetActive(false);
            buttonStartAccelerationFree.SetActive(false);

            // Once trainingTime has passed, this branch changes nothing further, so the widgets
            // keep what they last showed.
            TimeSpan remaining = board.trainingTime - DateTime.UtcNow;
            if (remaining.TotalSeconds > 0)
            {
                // Skip cost is based on the level being trained from, because the level rises only
                // when training finishes.
                int cost = GetSkipCost(board.trainedSkill == 0 ? board.height : board.acceleration);

                if (board.trainedSkill == 0)
                {
                    heightTrainingText.enabled = true;

                    // Under an hour, a minutes-and-seconds term is used. Otherwise hours are
                    // added. Example: 1h 5m 7s gives HOURS "1", MINUTES "05", SECONDS "07".
                    if (remaining.TotalHours < 1)
                    {
                        heightTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Upgrading 31m 56s");
                        GameState.SetLocalisedValue(heightTrainingText,
                            "MINUTES", string.Format("{0}", remaining.Minutes),
                            "SECONDS", string.Format("{0:D2}", remaining.Seconds));
                    }
                    else
                    {
                        heightTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Upgrading 18h 31m 56s");
                        GameState.SetLocalisedValue(heightTrainingText,
                            "HOURS", string.Format("{0}", remaining.Hours),
                            "MINUTES", string.Format("{0:D2}", remaining.Minutes),
                            "SECONDS", string.Format("{0:D2}", remaining.Seconds));
                    }

                    heightUpgradeSlot.enabled = true;
                    // Cost 0, at level 0, shows no finish button. Costs 1 and 2 offer an ad, and 3
                    // or more offer gems at that price.
                    if (cost > 0)
                    {
                        if (cost < 3)
                        {
                            buttonFinishHeightAd.SetActive(true);
                            buttonFinishHeightGems.SetActive(false);
                        }
                        else
                        {
                            buttonFinishHeightGems.SetActive(true);
                            buttonFinishHeightAd.SetActive(false);
                            heightGemCostText.text = cost.ToString();
                        }
                    }
                    else
                    {
                        buttonFinishHeightAd.SetActive(false);
                        buttonFinishHeightGems.SetActive(false);
                    }

                    // Finish controls for the other skill are hidden, because only one skill
                    // trains at a time.
                    buttonFinishAccelerationAd.SetActive(false);
                    buttonFinishAccelerationGems.SetActive(false);
                    accelerationUpgradeSlot.enabled = false;
                    accelerationTrainingText.enabled = false;
                }
                else
                {
                    accelerationTrainingText.enabled = true;
                    if (remaining.TotalHours < 1)
                    {
                        accelerationTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Upgrading 31m 56s");
                        GameState.SetLocalisedValue(accelerationTrainingText,
                            "MINUTES", string.Format("{0}", remaining.Minutes),
                            "SECONDS", string.Format("{0:D2}", remaining.Seconds));
                    }
                    else
                    {
                        accelerationTrainingText.GetComponent<I2.Loc.Localize>().SetTerm("Upgrading 18h 31m 56s");
                        GameState.SetLocalisedValue(accelerationTrainingText,
                            "HOURS", string.Format("{0}", remaining.Hours),
                            "MINUTES", string.Format("{0:D2}", remaining.Minutes),
                            "SECONDS", string.Format("{0:D2}", remaining.Seconds));
                    }
                    accelerationUpgradeSlot.enabled = true;
                    if (cost > 0)
                    {
                        if (cost < 3)
                        {
                            buttonFinishAccelerationAd.SetActive(true);
                            buttonFinishAccelerationGems.SetActive(false);
                        }
                        else
                        {
                            buttonFinishAccelerationGems.SetActive(true);
                            buttonFinishAccelerationAd.SetActive(false);
                            accelerationGemCostText.text = cost.ToString();
                        }
                    }
                    else
                    {
                        buttonFinishAccelerationAd.SetActive(false);
                        buttonFinishAccelerationGems.SetActive(false);
                    }

                    buttonFinishHeightAd.SetActive(false);
                    buttonFinishHeightGems.SetActive(false);
                    heightUpgradeSlot.enabled = false;
                    heightTrainingText.enabled = false;
                }
                
                return;
            }
        }
        else
        {
            heightTrainingText.enabled = false;
            accelerationTrainingText.enabled = false;

            buttonFinishHeightAd.SetActive(false);
            buttonFinishHeightGems.SetActive(false);
            buttonFinishAccelerationAd.SetActive(false);
            buttonFinishAccelerationGems.SetActive(false);
            // Start buttons appear only for unlocked boards below level 10. Exactly one of paid or
            // free shows, depending on whether a duplicate is held.
            if (board.height < 10 && board.unlocked)
            {
                heightUpgradeSlot.enabled = true;
                heightCostText.text = GameState.Instance.data.GetBoardUpgradeCost(board.height).ToString();
                buttonStartHeight.SetActive(board.duplicates <= 0);
                buttonStartHeightFree.SetActive(board.duplicates > 0);
            }
            else
            {
                heightUpgradeSlot.enabled = false;
                buttonStartHeight.SetActive(false);
                buttonStartHeightFree.SetActive(false);
            }


            if (board.acceleration < 10 && board.unlocked)
            {
                accelerationUpgradeSlot.enabled = true;
                accelerationCostText.text = GameState.Instance.data.GetBoardUpgradeCost(board.acceleration).ToString();
                buttonStartAcceleration.SetActive(board.duplicates <= 0);
                buttonStartAccelerationFree.SetActive(board.duplicates > 0);
            }
            else
            {
                accelerationUpgradeSlot.enabled = false;
                buttonStartAcceleration.SetActive(false);
                buttonStartAccelerationFree.SetActive(false);
            }
        }
    }

    public void StartUpgrade(int _type)
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);

        // Cost depends on the current level of the chosen skill. The level must be 0 to 9, because
        // GetUpgradeCooldown indexes a ten-entry table with it.
        int cost = GameState.Instance.data.GetBoardUpgradeCost(_type == 0 ? board.height : board.acceleration);

        if (board.duplicates > 0 || cost <= (int)GameState.Instance.coinsCount)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_start, transform.position, pitchVariance.Mild, 1f);

            SpinSelectedBoard();

            if (board.duplicates > 0)
            {
                board.duplicates -= 1;

                // Spending a duplicate marks the upgrade tutorial as complete.
                GameState.Instance.upgradeTutorialComplete = true;

                if (ftuePanel.activeSelf)
                {
                    GameState.Instance.gameUI.UICurrency.SetActive(true);
                    GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Show();
                    ftuePanel.SetActive(false);
                    tapAnimation.SetActive(false);
                }
            }
            else
            {
                if (cost <= (int)GameState.Instance.coinsCount)
                {
                    GameState.Instance.coinsCount -= cost;
                    SkaterGoliath.Instance.SendCurrencyFlow(0, 0, cost, "upgrade_board");
                }
            }

            // The reported item name joins the iap id, the skill and its current level.
            string itemName = board.iap_id + "_upgrading_";
            itemName += _type == 0 ? "height" : "acceleration";
            itemName += "_" + (_type == 0 ? board.height : board.acceleration);

            SkaterGoliath.Instance.SendVirtualCurrencyPurchase(0, cost, itemName, "upgrading");

            board.trainingOn = true;
            board.trainedSkill = _type;

            int duration = GetUpgradeCooldown(_type == 0 ? board.height : board.acceleration);

            // Example: height 3 gives a cooldown of 1800 seconds, so training ends 30 minutes from
            // now in UTC.
            board.trainingTime = DateTime.UtcNow.AddSeconds(duration);

            GameState.Instance.SaveBase();

            GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

            UpdateBoardInfo();
            UpdateItemsInfo();
        }
        else
        {
            GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
        }
    }

    public void FinishUpgrade()
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);

        if (board.trainingOn)
        {
            int cost = GetSkipCost(board.trainedSkill == 0 ? board.height : board.acceleration);
            if (cost > 0)
            {
                if (cost < 3)
                {
                    GameState.Instance.ShowAd(5);
                }
                else
                {
                    if ((int)GameState.Instance.goldCount >= cost)
                    {
                        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild, 1f);
                        GameState.Instance.FinishUpgradeAnnouncer();

                        SpinSelectedBoard();

                        GameState.Instance.goldCount -= cost;

                        string itemName = board.iap_id + "_upgrading_";
                        itemName += board.trainedSkill == 0 ? "height" : "acceleration";
                        itemName += "_" + (board.trainedSkill == 0 ? board.height : board.acceleration);

                        SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, cost, itemName, "upgrading");

                        SkaterGoliath.Instance.SendCurrencyFlow(0, 1, cost, "upgrade_board");

                        string upgradeName = "";

                        if (board.trainedSkill == 0)
                        {
                            board.height += 1;
                            upgradeName = "height complete";

                            // The reported upgrade cost is for the level just left: height now 5
                            // reports GetBoardUpgradeCost(4).
                            SkaterGoliath.Instance.SendUpgrade("board", board.iap_id, "height", board.height, GameState.Instance.data.GetBoardUpgradeCost(board.height - 1), true, "gems", cost, board.duplicates);
                        }
                        else
                        {
                            board.acceleration += 1;
                            upgradeName = "acceeleration complete";

                            SkaterGoliath.Instance.SendUpgrade("board", board.iap_id, "acceleration", board.acceleration, GameState.Instance.data.GetBoardUpgradeCost(board.acceleration - 1), true, "gems", cost, board.duplicates);
                        }

                        board.upgrades += 1;
                        // Clearing trainingOn before saving returns the panel to its start-button
                        // state, and badges can appear again.
                        board.trainingOn = false;
                        GameState.Instance.SaveBase();
                        GameState.Instance.CheckAchievements();

                        UpdateBoardInfo();
                        UpdateItemsInfo();
                        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
                        GameState.Instance.gameUI.ShowTrainingFinishedNotification(upgradeName, board.name.ToUpper());
                    }
                    else
                    {
                        GameState.Instance.gameUI.ShowNotEnoughGemsDialogue();
                    }
                }
            }
        }
    }

    public void FinishUpgradeAdFinished()
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);

        if (board.trainingOn)
        {
            SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_upgrade_complete, transform.position, pitchVariance.Mild, 1f);
            GameState.Instance.FinishUpgradeAnnouncer();

            SpinSelectedBoard();

            string upgradeName = "";

            if (board.trainedSkill == 0)
            {
                board.height += 1;
                upgradeName = "height complete";

                SkaterGoliath.Instance.SendUpgrade("board", board.iap_id, "height", board.height, GameState.Instance.data.GetBoardUpgradeCost(board.height - 1), true, "ads", 1, board.duplicates);
            }
            else
            {
                board.acceleration += 1;
                upgradeName = "acceeleration complete";

                SkaterGoliath.Instance.SendUpgrade("board", board.iap_id, "acceleration", board.acceleration, GameState.Instance.data.GetBoardUpgradeCost(board.acceleration - 1), true, "ads", 1, board.duplicates);
            }

            board.upgrades += 1;
            board.trainingOn = false;
            GameState.Instance.SaveBase();
            GameState.Instance.CheckAchievements();

            UpdateBoardInfo();
            UpdateItemsInfo();
            GameState.Instance.gameUI.ShowTrainingFinishedNotification(upgradeName, board.name.ToUpper());
        }
    }

    int GetUpgradeCooldown(int _level)
    {
        int[] costs = { 20, 120, 300, 1800, 3600, 7200, 14400, 28800, 43200, 86400 };
        return costs[_level];
    }

    int GetSkipCost(int _level)
    {
        int[] costs = { 0, 1, 1, 3, 4, 4, 5, 5, 6, 6 };
        return costs[_level];
    }

    public void SpinSelectedBoard()
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);
        SpinBoard(board.iap_id);
    }

    IEnumerator SpinCoroutine(Transform _board)
    {
        float spinDuration = 1.5f;
        float startTime = Time.unscaledTime;
        float spinSpeed = 0f;
        while (Time.unscaledTime - startTime < spinDuration)
        {
            spinSpeed = 1f - Mathf.Lerp(0, 1, (Time.unscaledTime - startTime) / spinDuration);
            spinSpeed = spinSpeed * spinSpeed * 30f;
            _board.Rotate(Vector3.right, -Time.deltaTime * 60f * spinSpeed, Space.World);
            yield return null;
        }
        yield return null;
    }

    public void SpinBoard(string _iap_id)
    {
        for (int i = 0; i < shopItems.Length; i++)
        {
            if (shopItems[i].GetComponent<ShopButton>().iap_id.Equals(_iap_id))
            {
                shopItems[i].GetComponent<ShopButton>().particles.Play();
                StartCoroutine(SpinCoroutine(shopItems[i].GetComponent<ShopButton>().itemModelHolder.transform.GetChild(0)));
                break;
            }
        }
    }

    public void ButtonBuy()
    {
        string iap_id = shopItems[selectedItemIndex].GetComponent<ShopButton>().iap_id;
        Data.Board board = GameState.Instance.data.GetBoard(iap_id);
        GameState.Instance.PurchaseItem(board.iap_id);
    }
}
