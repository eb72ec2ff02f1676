using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Map screen: one LocationButton per entry in data.locations. Tapping a button shows that
/// location in the info panel, where an unlocked one can be chosen to ride in and a locked one
/// bought.
/// </summary>
public class UIMap : MonoBehaviour
{
    public Transform itemsHolder;

    public TextMeshProUGUI itemNameText;
    public TextMeshProUGUI highscoreText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI countText;

    public GameObject selectButton;
    public GameObject selectedButton;
    public GameObject buyButton;

    GameObject[] mapItems;

    /// <summary>
    /// Index into mapItems of the location shown in the info panel.
    /// </summary>
    int viewedItemIndex = 0;

    void Awake ()
    {
        Init();
    }

    /// <summary>
    /// Builds the buttons once, in list order. Icons are loaded by location id, e.g. id 7 loads
    /// "Location_icon_07", as the prize dialogue does.
    /// </summary>
    public void Init ()
    {
        int count = GameState.Instance.data.locations.Count;
        mapItems = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            Data.Location location = GameState.Instance.data.locations[i];

            mapItems[i] = Instantiate(Resources.Load(GameState.prefabsPath + "LocationButton"), Vector3.zero, Quaternion.identity) as GameObject;
            mapItems[i].GetComponent<ShopButton>().iap_id = location.iap_id;
            mapItems[i].GetComponent<ShopButton>().itemImage.sprite = Resources.Load<Sprite>(GameState.locationIconsPath + "Location_icon_" + location.id.ToString("00"));

            int index = i;
            mapItems[i].GetComponent<Button>().onClick.AddListener(delegate
            {
                ViewLocation(index);
            });

            mapItems[i].SetActive(true);
            mapItems[i].transform.SetParent(itemsHolder, false);
        }
    }

    void OnEnable ()
    {
        GameState.Instance.data.LoadLocationsCloud();

        // The screen opens on the location the player rides in.
        for (int i = 0; i < mapItems.Length; i++)
        {
            if (GameState.Instance.data.GetLocation(mapItems[i].GetComponent<ShopButton>().iap_id).id == GameState.Instance.data.selectedLocationId)
            {
                viewedItemIndex = i;
                break;
            }
        }

        UpdateItemsInfo();
    }

    void Update ()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
        }
    }

    /// <summary>
    /// Refreshes the lock and selection marks, the counter and the info panel. Data calls it when
    /// store prices arrive, which can be before this screen ever woke; it does nothing until Init
    /// has built the buttons.
    /// </summary>
    public void UpdateItemsInfo ()
    {
        if (mapItems == null)
            return;

        // Same marks as the board and character shops: the enabled check on the location in use,
        // the disabled check on the other unlocked ones, none on locked ones.
        for (int i = 0; i < mapItems.Length; i++)
        {
            Data.Location location = GameState.Instance.data.GetLocation(mapItems[i].GetComponent<ShopButton>().iap_id);
            bool selected = location.id == GameState.Instance.data.selectedLocationId;

            mapItems[i].GetComponent<ShopButton>().checkEnabledImage.enabled = location.unlocked && selected;
            mapItems[i].GetComponent<ShopButton>().checkDisabledImage.enabled = location.unlocked && !selected;
        }

        countText.text = (GameState.Instance.data.locations.Count - GameState.Instance.data.GetLockedLocationCount()) + "/" + GameState.Instance.data.locations.Count;

        UpdateLocationInfo();
    }

    public void ViewLocation (int _index)
    {
        viewedItemIndex = _index;
        UpdateLocationInfo();
    }

    /// <summary>
    /// Name and best score always; then Select / Selected for an unlocked location, or the store
    /// price and Buy for a locked one.
    /// </summary>
    void UpdateLocationInfo ()
    {
        Data.Location location = GameState.Instance.data.GetLocation(mapItems[viewedItemIndex].GetComponent<ShopButton>().iap_id);

        itemNameText.text = location.name;
        highscoreText.text = location.highscore.ToString();

        if (location.unlocked)
        {
            bool selected = location.id == GameState.Instance.data.selectedLocationId;
            selectButton.SetActive(!selected);
            selectedButton.SetActive(selected);
            buyButton.SetActive(false);
        }
        else
        {
            selectButton.SetActive(false);
            selectedButton.SetActive(false);
            priceText.text = location.price;
            buyButton.SetActive(true);
        }
    }

    /// <summary>
    /// Rides in the viewed location from now on: the new environment is loaded before the board
    /// is reset, as after winning a location.
    /// </summary>
    public void ButtonSelect ()
    {
        Data.Location location = GameState.Instance.data.GetLocation(mapItems[viewedItemIndex].GetComponent<ShopButton>().iap_id);

        if (location.unlocked && location.id != GameState.Instance.data.selectedLocationId)
        {
            GameState.Instance.data.selectedLocationId = location.id;
            GameState.Instance.LoadEnvironment();
            GameState.Instance.board.Reset();
            GameState.Instance.SaveBase();
            UpdateItemsInfo();
        }
    }

    /// <summary>
    /// Hands the viewed location to the purchase flow, which unlocks it and refreshes this screen.
    /// </summary>
    public void ButtonBuy ()
    {
        Data.Location location = GameState.Instance.data.GetLocation(mapItems[viewedItemIndex].GetComponent<ShopButton>().iap_id);

        if (!location.unlocked)
        {
            GameState.Instance.PurchaseItem(location.iap_id);
        }
    }
}
