/*
 * Keeps the game's saved progress and settings in PlayerPrefs and drives the app's lifetime around
 * them. Awake fills the fields from PlayerPrefs, builds and loads the catalogue, spawns the
 * selected location and applies quality and ad consent. Start opens the main menu and gives
 * billing the list of product ids. Update counts down the performance boost, ends finished
 * trainings, renews due challenges and fades the music. Pausing and quitting save everything
 * through SaveBase, the same call most rewards and purchases make after changing counts. Times are
 * stored as UTC tick strings, and ramp coins come from a pool of pickups that only grows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using Mc.Ads;
using SA.Android.App;
using SA.Android.GMS.Common;
using SA.Android.GMS.Games;
using SA.Android.Vending.Billing;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game's root object: the saved progress and settings, the catalogue (data), the loaded location,
/// music, coins on the ramp, ads, purchases and the designer's tuning values. It wakes before every
/// other script, so Instance and data are there for their Awake.
/// </summary>
[DefaultExecutionOrder(-100)]
public class GameState : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the GameState that woke; nothing in this class clears it when the object is
    /// destroyed.
    /// </summary>
    public static GameState Instance { get; private set; }

    /// <summary>
    /// Written only by ChangeGameState in this class; the Piñata check there reads the old value
    /// before it is replaced.
    /// </summary>
    public static gameState currentGameState = gameState.None;
    public static gameState previousGameState = gameState.None;

    // Resources folders.
    public static readonly string prefabsPath = "Prefabs/";
    public static readonly string boardIconsPath = "Sprites/Boards/";
    public static readonly string trickIconsPath = "Sprites/Tricks/";
    public static readonly string locationIconsPath = "Sprites/Locations/";
    public static readonly string animationControllerPath = "Animations/";
    /// <summary>
    /// LoadEnvironment joins this with the selected location's prefab_name to form the Resources
    /// path it loads.
    /// </summary>
    static readonly string locationsPath = "Locations/";

    /// <summary>Screen pixels per canvas unit.</summary>
    public static float screenScale = 1f;

    /// <summary>
    /// Created and loaded in Awake, after LoadBase; SaveBase ends with data.Save, so any SaveBase
    /// call needs this set.
    /// </summary>
    public Data data;
    public GameUI gameUI;
    public Board board;
    public UIGame uiGame;
    public MainCamera mainCamera;
    public GameObject environment;
    public TextMeshProUGUI libraDebugText;
    /// <summary>
    /// Awake replaces whatever the inspector held with a new placement and preloads it.
    /// </summary>
    public InterstitialPlacement interstitialsPlacement;

    // Progress and currencies (saved).
    public int coinsCount;
    /// <summary>
    /// The gem packs in Grant add to this count.
    /// </summary>
    public int goldCount;
    public int gamesPlayed;
    public bool tutorialComplete;
    public bool trickTutorialComplete;
    public bool trickCombineTutorialComplete;
    public bool vendingTutorialComplete;
    public bool upgradeTutorialComplete;
    public int tutorialTries;
    /// <summary>
    /// Defaults to the launch moment when never saved; leaving the Piñata screen sets it four hours
    /// ahead.
    /// </summary>
    public DateTime pinataTime;
    public int pinataCount;
    /// <summary>
    /// Defaults to DateTime.MinValue when never saved; reminder kind 0 fires at this time when
    /// given 0 minutes.
    /// </summary>
    public DateTime freeSpinTime;
    /// <summary>
    /// Index into GetSpinCost's price table, held at its last entry once it passes the end.
    /// </summary>
    public int spinCount;
    public int prizesWonCount;
    /// <summary>
    /// The three digits 1, 2 and 3 in drawn order, read as one number such as 312; 0 means no order
    /// has been drawn yet.
    /// </summary>
    public int prizesOrder;
    public int repeatableCounter;
    /// <summary>
    /// When the next challenge set is due; Awake and Update renew once it has passed and at least 4
    /// games have been played.
    /// </summary>
    public DateTime challengesTime;
    public bool challengesBadgeOn;
    public bool challengesClaimed;
    public bool challengesWillArriveShown;
    /// <summary>
    /// Seconds left of the boost; saved as an end time, so it keeps running while the app is
    /// closed.
    /// </summary>
    public float performanceBoostTimer;
    public int noHighscoreGameplayRuns;
    public int iapsCount;
    public int gamesSinceLastInterstitital;

    // Runtime only.
    public bool baseLoaded;
    public bool pickedUpPinata;
    /// <summary>
    /// Not saved, so each launch starts from MinValue.
    /// </summary>
    public DateTime lastInterstitialTime = DateTime.MinValue;
    public int localPlayerRank;
    /// <summary>
    /// Becomes true only once the store's answer contains the pack product.
    /// </summary>
    public bool packInitialised;
    public bool ratingShown;
    public bool sharingShown;

    // Settings, identity and prompts (saved).
    public bool soundOn = true;
    public bool musicOn = true;
    public bool highDetail = true;
    public bool saveMeOn = true;
    public bool leftHanded;
    public bool syncProgress;
    public bool rimLightOn = true;
    public bool tricksOn = true;
    /// <summary>
    /// -1 means never set; only the value 1 counts as consent for the ad service and the Piñata
    /// video.
    /// </summary>
    public int userConsent = -1;
    public string userCountry = "";
    public string iCloudToken;
    /// <summary>
    /// Made once as a 32-digit hex GUID when none is stored; it is kept only from the next SaveBase
    /// on.
    /// </summary>
    public string userId;
    /// <summary>
    /// Null when the key was never stored; SaveBase writes these two only when they are not null.
    /// </summary>
    public string playerTrial;
    public string playerGroup;
    public bool packEnabled;
    public bool packPurchased;
    public DateTime packTime;
    public bool rated;
    public bool shared;
    public DateTime ratingDate;
    public int ratingDismissedCount;
    public DateTime sharingDate;
    public int sharingDismissedCount;

    // Coins paid by the coins video.
    public int currentAdValue = 50;

    // Gameplay tuning.
    public float gameSpeed = 1f;
    public float boardSpeedMin = 5f;
    public float boardSpeedInitial = 6f;
    public int zMechanics = 4;
    public bool slowmotionOn = true;
    public bool landingAnimationOn = true;
    public bool keepSpeed = true;
    public bool wobbleOn = true;
    public bool ignoreFingerOnLanding;
    public bool defaultTrickOverride;
    public float initialInertiaSpeed = 1f;
    public float initialInertiaDuration = 0.3f;
    public float maxBoardRotationSpeed = 1f;
    public float boardRotationSpeed = 0.5f;
    public float boardRotationGrowth = 0.25f;
    public float trickRotationSpeedChange = 0.5f;
    public float inertiaLerpSpeed = 0.1f;
    public float lowLandingAngleThreshold = 35f;
    public float highLandingAngleThreshold = 25f;
    public float speedUpPercentage = 70f;
    public float speedDownPercentage = 40f;
    public float maxEdgeTrickDistance = 1.5f;
    public float trickPercentageDifference = 0.1f;
    public float inertiaSpeedPercentage;
    public float lowInertiaHeight = 0.5f;
    public float lowInertiaSpeed = 0.5f;
    public float highInertiaSpeed = 1.5f;
    public float inertiaSpeedChange = 0.5f;
    public float inertiaDuration = 0.5f;
    public float maxInertiaDuration = 1.5f;
    public int cameraMode = 5;
    public float cameraFov = 60f;
    public float cameraOffset = 2f;
    public float cameraZoom;
    // The rider's 3D colliders are on the "Player" layer.
    public LayerMask playerMask = 1 << 8;

    /// <summary>
    /// Seconds (ten minutes), counted down on unscaled time.
    /// </summary>
    const float performanceBoostDuration = 600f;
    const float pinataCooldownHours = 4f;
    /// <summary>
    /// Days a dismissed rating or sharing prompt is pushed back.
    /// </summary>
    const float promptDelayDays = 3f;
    /// <summary>
    /// Volume units per second, so a full fade between 0 and 1 takes one second.
    /// </summary>
    const float musicFadeSpeed = 1f;
    const string iapPrefix = "flipskater.iap.";
    /// <summary>
    /// The pack's id is the prefix plus "pack01"; Start asks the store for it and Grant matches it.
    /// </summary>
    const string packId = iapPrefix + "pack01";

    /// <summary>
    /// The AudioSource on this object; Awake makes it loop and starts it silent.
    /// </summary>
    AudioSource music;
    /// <summary>
    /// The level FadeInMusic aims for; musicTarget is the level Update is moving toward right now.
    /// </summary>
    float musicVolume = 1f;
    float musicTarget;
    /// <summary>
    /// Pool of ramp coins; entries are hidden and reused, never removed.
    /// </summary>
    readonly List<GameObject> pickups = new List<GameObject>();

    void Awake()
    {
        Instance = this;
        // The scale stays 1 when the canvas is missing or reports a zero factor.
        Canvas canvas = gameUI.GetComponent<Canvas>();
        if (canvas != null && canvas.scaleFactor > 0f)
            screenScale = canvas.scaleFactor;
        music = GetComponent<AudioSource>();
        music.loop = true;
        // Starting at zero lets the first FadeInMusic fade up rather than jump.
        music.volume = 0f;

        // LoadBase has to come first: the challenge check just below reads gamesPlayed and
        // challengesTime from it.
        LoadBase();
        data = new Data();
        data.LoadData();
        if (gamesPlayed >= 4 && challengesTime <= DateTime.UtcNow)
            data.GetNewChallenges();

        // Runs after data is loaded because it reads the selected location from it.
        LoadEnvironment();
        interstitialsPlacement = new InterstitialPlacement();
        interstitialsPlacement.Preload();

        QualitySettings.shadows = highDetail ? ShadowQuality.All : ShadowQuality.Disable;
        // A limit of 1 drops the top mip level, so low detail shows textures at half resolution.
        QualitySettings.masterTextureLimit = highDetail ? 0 : 1;
        Configurator.SetUserConsentGDPR(userConsent == 1);
        baseLoaded = true;
    }

    /// <summary>
    /// Runs after every Awake, so data and the UI are ready when the menu opens.
    /// </summary>
    void Start()
    {
        gameUI.UILoadingScreen.SetActive(false);
        gameUI.ChangeState(gameState.MainMenu);
        SkaterGoliath.Instance.StartSession();

        // The store's prices, once billing answers.
        List<string> ids = new List<string> { packId };
        foreach (Data.Character c in data.characters) ids.Add(c.iap_id);
        foreach (Data.Board b in data.boards) ids.Add(b.iap_id);
        foreach (Data.Location l in data.locations) ids.Add(l.iap_id);
        // Adds coins01 to coins04 and gems01 to gems04, the same ids Grant turns into currency.
        for (int i = 1; i <= 4; i++)
        {
            ids.Add(iapPrefix + "coins0" + i);
            ids.Add(iapPrefix + "gems0" + i);
        }
        // The callback fills localised prices and tells whether the store knows the pack.
        AN_Billing.Connect(ids.ToArray(), products =>
        {
            data.InitLocalisedPrices(products);
            packInitialised = products.Exists(p => p.ProductId == packId);
        });
    }

    void Update()
    {
        if (performanceBoostTimer > 0f)
        {
            // Unscaled time keeps the countdown going while ShowAd holds timeScale at 0.
            performanceBoostTimer -= Time.unscaledDeltaTime;
            if (performanceBoostTimer <= 0f)
            {
                // Clamped so the finished notice shows only once.
                performanceBoostTimer = 0f;
                gameUI.ShowPerformanceBoostFinishedNotification();
                gameUI.UIGameOver.GetComponent<UIGameOver>().Refresh();
            }
        }

        FinishTrainings();

        // While the challenges screen is open, its own Update renews the set and its items.
        if (gamesPlayed >= 4 && challengesTime <= DateTime.UtcNow && !gameUI.UIChallenges.activeSelf)
            data.GetNewChallenges();

        // Moves at most musicFadeSpeed per second toward the target; from 0 to 1 that takes one
        // second.
        music.volume = Mathf.MoveTowards(music.volume, musicTarget, musicFadeSpeed * Time.unscaledDeltaTime);
    }

    void OnApplicationPause(bool paused)
    {
        // Saving on pause means progress survives if the system ends the app while it is in the
        // background.
        if (paused)
        {
            SaveBase();
            SkaterGoliath.Instance.StopSession();
        }
        else
            SkaterGoliath.Instance.StartSession();
    }

    /// <summary>
    /// Saves once more and ends the session on quit.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveBase();
        SkaterGoliath.Instance.StopSession();
    }

    /// <summary>
    /// Trainings and upgrades whose timer has run out end here, wherever the player is.
    /// </summary>
    void FinishTrainings()
    {
        foreach (Data.Character c in data.characters)
        {
            // Skips items not in training and those whose end time has not come yet.
            if (!c.trainingOn || c.trainingTime > DateTime.UtcNow)
                continue;
            // trainedSkill 0 raises technique; any other value raises coincentration.
            if (c.trainedSkill == 0)
                c.technique += 1;
            else
                c.coincentration += 1;
            c.upgrades += 1;
            c.trainingOn = false;
            // Saves after each item that finishes, so one pass may save several times.
            SaveBase();
            gameUI.ShowTrainingFinishedNotification(c.trainedSkill == 0 ? "style complete" : "earnings complete", c.name.ToUpper());
            // Refreshes the character screen only when it is open; otherwise it shows the new
            // values on its next update.
            if (gameUI.UICharacter.activeSelf)
            {
                gameUI.UICharacter.GetComponent<UICharacter>().UpdateCharacterInfo();
                gameUI.UICharacter.GetComponent<UICharacter>().UpdateItemsInfo();
            }
        }
        foreach (Data.Board b in data.boards)
        {
            if (!b.trainingOn || b.trainingTime > DateTime.UtcNow)
                continue;
            // Same rule for boards: trainedSkill 0 raises height, any other value raises
            // acceleration.
            if (b.trainedSkill == 0)
                b.height += 1;
            else
                b.acceleration += 1;
            b.upgrades += 1;
            b.trainingOn = false;
            SaveBase();
            gameUI.ShowTrainingFinishedNotification(b.trainedSkill == 0 ? "height complete" : "acceeleration complete", b.name.ToUpper());
            if (gameUI.UIBoard.activeSelf)
            {
                gameUI.UIBoard.GetComponent<UIBoard>().UpdateBoardInfo();
                gameUI.UIBoard.GetComponent<UIBoard>().UpdateItemsInfo();
            }
        }
    }

    // ---------------------------------------------------------------- saved state

    void LoadBase()
    {
        // Each key falls back to its default when missing, so a first launch starts from zeros and
        // the field defaults.
        gamesPlayed = PlayerPrefs.GetInt("gamesPlayed", 0);
        coinsCount = PlayerPrefs.GetInt("coinsCount", 0);
        goldCount = PlayerPrefs.GetInt("goldCount", 0);
        tutorialComplete = ReadBool("tutorialComplete", false);
        trickTutorialComplete = ReadBool("trickTutorialComplete", false);
        trickCombineTutorialComplete = ReadBool("trickCombineTutorialComplete", false);
        vendingTutorialComplete = ReadBool("vendingTutorialComplete", false);
        upgradeTutorialComplete = ReadBool("upgradeTutorialComplete", false);
        tutorialTries = PlayerPrefs.GetInt("tutorialTries", 0);
        pinataTime = ReadTimestamp("pinataTime", DateTime.UtcNow);
        pinataCount = PlayerPrefs.GetInt("pinataCount", 0);
        freeSpinTime = ReadTimestamp("freeSpin", DateTime.MinValue);
        spinCount = PlayerPrefs.GetInt("spinCount", 0);
        prizesWonCount = PlayerPrefs.GetInt("prizesWonCount", 0);
        prizesOrder = PlayerPrefs.GetInt("prizesOrder", 0);
        // Zero means no order was ever saved.
        if (prizesOrder == 0)
        {
            // The scripted first prizes (1 trick, 2 character, 3 location) come in an order drawn once.
            prizesOrder = int.Parse(new string(Randomize("123".ToCharArray())));
        }
        repeatableCounter = PlayerPrefs.GetInt("repeatableCounter", 0);
        challengesTime = ReadTimestamp("challengesTime", DateTime.UtcNow);
        challengesBadgeOn = ReadBool("challengesBadgeOn", false);
        challengesClaimed = ReadBool("challengesClaimed", false);
        challengesWillArriveShown = ReadBool("challengesWillArriveShown", false);
        // A saved end 120 seconds ahead gives 120; an end in the past or never saved (MinValue)
        // gives a negative span, clamped to 0.
        performanceBoostTimer = Mathf.Max(0f, (float)(ReadTimestamp("performanceBoostEnd", DateTime.MinValue) - DateTime.UtcNow).TotalSeconds);
        noHighscoreGameplayRuns = PlayerPrefs.GetInt("noHighscoreGameplayRuns", 0);
        iapsCount = PlayerPrefs.GetInt("iapsCount", 0);
        gamesSinceLastInterstitital = PlayerPrefs.GetInt("gamesSinceLastInterstitital", 0);

        soundOn = ReadBool("soundOn", true);
        musicOn = ReadBool("musicOn", true);
        highDetail = ReadBool("highDetail", true);
        saveMeOn = ReadBool("saveMeOn", true);
        leftHanded = ReadBool("leftHanded", false);
        syncProgress = ReadBool("syncProgress", false);
        userConsent = PlayerPrefs.GetInt("userConsent", -1);
        userCountry = PlayerPrefs.GetString("userCountry", "");
        userId = PlayerPrefs.GetString("userId", "");
        // An empty or missing id gets a new GUID.
        if (userId == "")
            userId = Guid.NewGuid().ToString("N");
        // HasKey keeps null apart from a stored empty string.
        playerTrial = PlayerPrefs.HasKey("playerTrial") ? PlayerPrefs.GetString("playerTrial") : null;
        playerGroup = PlayerPrefs.HasKey("playerGroup") ? PlayerPrefs.GetString("playerGroup") : null;
        packEnabled = ReadBool("packEnabled", false);
        packPurchased = ReadBool("packPurchased", false);
        packTime = ReadTimestamp("packTime", DateTime.MinValue);
        rated = ReadBool("rated", false);
        shared = ReadBool("shared", false);
        ratingDate = ReadTimestamp("ratingDate", DateTime.MinValue);
        ratingDismissedCount = PlayerPrefs.GetInt("ratingDismissedCount", 0);
        sharingDate = ReadTimestamp("sharingDate", DateTime.MinValue);
        sharingDismissedCount = PlayerPrefs.GetInt("sharingDismissedCount", 0);
    }

    /// <summary>
    /// Writes every saved value and the item catalogue, then flushes the prefs.
    /// </summary>
    public void SaveBase()
    {
        PlayerPrefs.SetInt("gamesPlayed", gamesPlayed);
        PlayerPrefs.SetInt("coinsCount", coinsCount);
        PlayerPrefs.SetInt("goldCount", goldCount);
        WriteBool("tutorialComplete", tutorialComplete);
        WriteBool("trickTutorialComplete", trickTutorialComplete);
        WriteBool("trickCombineTutorialComplete", trickCombineTutorialComplete);
        WriteBool("vendingTutorialComplete", vendingTutorialComplete);
        WriteBool("upgradeTutorialComplete", upgradeTutorialComplete);
        PlayerPrefs.SetInt("tutorialTries", tutorialTries);
        WriteTimestamp("pinataTime", pinataTime);
        PlayerPrefs.SetInt("pinataCount", pinataCount);
        WriteTimestamp("freeSpin", freeSpinTime);
        PlayerPrefs.SetInt("spinCount", spinCount);
        PlayerPrefs.SetInt("prizesWonCount", prizesWonCount);
        PlayerPrefs.SetInt("prizesOrder", prizesOrder);
        PlayerPrefs.SetInt("repeatableCounter", repeatableCounter);
        WriteTimestamp("challengesTime", challengesTime);
        WriteBool("challengesBadgeOn", challengesBadgeOn);
        WriteBool("challengesClaimed", challengesClaimed);
        WriteBool("challengesWillArriveShown", challengesWillArriveShown);
        // Stores the end time, now plus the seconds left, which LoadBase turns back into seconds.
        WriteTimestamp("performanceBoostEnd", DateTime.UtcNow.AddSeconds(performanceBoostTimer));
        PlayerPrefs.SetInt("noHighscoreGameplayRuns", noHighscoreGameplayRuns);
        PlayerPrefs.SetInt("iapsCount", iapsCount);
        PlayerPrefs.SetInt("gamesSinceLastInterstitital", gamesSinceLastInterstitital);

        WriteBool("soundOn", soundOn);
        WriteBool("musicOn", musicOn);
        WriteBool("highDetail", highDetail);
        WriteBool("saveMeOn", saveMeOn);
        WriteBool("leftHanded", leftHanded);
        WriteBool("syncProgress", syncProgress);
        PlayerPrefs.SetInt("userConsent", userConsent);
        PlayerPrefs.SetString("userCountry", userCountry);
        PlayerPrefs.SetString("userId", userId);
        // Skipping null leaves any earlier stored value in place.
        if (playerTrial != null) PlayerPrefs.SetString("playerTrial", playerTrial);
        if (playerGroup != null) PlayerPrefs.SetString("playerGroup", playerGroup);
        WriteBool("packEnabled", packEnabled);
        WriteBool("packPurchased", packPurchased);
        WriteTimestamp("packTime", packTime);
        WriteBool("rated", rated);
        WriteBool("shared", shared);
        WriteTimestamp("ratingDate", ratingDate);
        PlayerPrefs.SetInt("ratingDismissedCount", ratingDismissedCount);
        WriteTimestamp("sharingDate", sharingDate);
        PlayerPrefs.SetInt("sharingDismissedCount", sharingDismissedCount);

        data.Save();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The code keeps no progress in a cloud, so there is nothing to restore.
    /// </summary>
    public void LoadBaseCloud()
    {
    }

    /// <summary>
    /// Bools are stored as the ints 1 and 0; any stored int other than 1 reads as false.
    /// </summary>
    static bool ReadBool(string key, bool def)
    {
        return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
    }

    static void WriteBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Stores UTC ticks as invariant digits; a time of Unspecified kind is treated as local by
    /// ToUniversalTime.
    /// </summary>
    public void WriteTimestamp(string key, DateTime t)
    {
        PlayerPrefs.SetString(key, t.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// A missing key or text that is not an integer gives def; a read value comes back with Utc
    /// kind.
    /// </summary>
    public DateTime ReadTimestamp(string key, DateTime def)
    {
        long ticks;
        if (!long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
            return def;
        return new DateTime(ticks, DateTimeKind.Utc);
    }

    // ---------------------------------------------------------------- screens and moves

    public void ChangeGameState(gameState _state)
    {
        // Leaving the Piñata screen ends its reward: the next one may come after the cooldown.
        if (currentGameState == gameState.Pinata && _state != gameState.Pinata)
        {
            // Clears the pickup flag and starts the four-hour cooldown from the moment the screen
            // is left.
            pickedUpPinata = false;
            pinataTime = DateTime.UtcNow.AddHours(pinataCooldownHours);
        }
        currentGameState = _state;
    }

    /// <summary>
    /// A new run: the Play buttons move the UI to the game here.
    /// </summary>
    public void StartRunAnnouncer()
    {
        // Does nothing when the game state is already Game.
        if (currentGameState != gameState.Game)
            gameUI.ChangeState(gameState.Game);
    }

    public void FinishUpgradeAnnouncer()
    {
    }

    /// <summary>
    /// Replaces the location object by the selected location's, and gives the board its ramp.
    /// </summary>
    public void LoadEnvironment()
    {
        // Destroy takes effect at the end of the frame, so old and new locations both exist until
        // then.
        if (environment != null)
            Destroy(environment);
        GameObject prefab = Resources.Load(locationsPath + data.GetLocation(data.selectedLocationId).prefab_name) as GameObject;
        environment = Instantiate(prefab);
        // Null when the prefab has no Ramp among its children.
        board.ramp = environment.GetComponentInChildren<Ramp>();
    }

    /// <summary>
    /// Shows a dialog growing from nothing to its own scale, on unscaled time.
    /// </summary>
    public void EaseIn(GameObject go, float duration, float delay = 0f)
    {
        go.SetActive(true);
        // Reads the scale before zeroing it, so the tween returns the dialog to its set size.
        Vector3 scale = go.transform.localScale;
        go.transform.localScale = Vector3.zero;
        // SetUpdate(true) makes the tween run while timeScale is 0, as it is during a video.
        go.transform.DOScale(scale, duration).SetEase(Ease.OutBack).SetDelay(delay).SetUpdate(true);
    }

    /// <summary>
    /// Casts at the mouse position through every raycaster; any hit counts, and no EventSystem
    /// gives false.
    /// </summary>
    public bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
            return false;
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    public bool isGroup(string g)
    {
        // False for every g while no group is stored.
        return playerGroup != null && playerGroup == g;
    }

    public static bool IsWhatsAppInstalled
    {
        get { return PluginUtils.IsAppInstalled("com.whatsapp"); }
    }

    /// <summary>
    /// Lowercase two-letter codes; IsEUCountry lowers its input before looking here.
    /// </summary>
    static readonly string[] euCountries = {
        "at", "be", "bg", "hr", "cy", "cz", "dk", "ee", "fi", "fr", "de", "gr", "hu", "ie", "it", "lv", "lt", "lu",
        "mt", "nl", "pl", "pt", "ro", "sk", "si", "es", "se", "is", "li", "no", "gb"
    };

    /// <summary>
    /// The country the analytics found. Outside the EU no consent is asked, so it is given; inside it
    /// the Settings switch and the consent dialog decide. The ad service is told.
    /// </summary>
    public void SetUserCountry(string countryCode)
    {
        // A null code is kept as "".
        userCountry = countryCode ?? "";
        // An empty code is not in the list either, so it also sets consent to 1.
        if (!IsEUCountry(userCountry))
            userConsent = 1;
        SaveBase();
        Configurator.SetUserConsentGDPR(userConsent == 1);
    }

    public bool IsEUCountry(string countryCode)
    {
        // For example "DE" becomes "de", which is in the list, so the result is true.
        return !string.IsNullOrEmpty(countryCode) && Array.IndexOf(euCountries, countryCode.ToLowerInvariant()) != -1;
    }

    // ---------------------------------------------------------------- music

    public void SetMusicVolume(float v)
    {
        // musicTarget is left alone, so the new level is used at the next FadeInMusic.
        musicVolume = v;
    }

    public void FadeInMusic()
    {
        // Starts playback if it stopped; the volume then rises in Update.
        if (!music.isPlaying)
            music.Play();
        musicTarget = musicVolume;
    }

    public void FadeOutMusic()
    {
        // The source keeps playing at volume 0; it is not stopped.
        musicTarget = 0f;
    }

    // ---------------------------------------------------------------- coins on the ramp

    public void AddPickup(Vector3 pos, int lane)
    {
        // Reuses the first hidden coin and creates one only when all are in use.
        GameObject pickup = pickups.Find(p => !p.activeSelf);
        if (pickup == null)
        {
            pickup = Instantiate(Resources.Load(prefabsPath + "Pickup") as GameObject);
            pickups.Add(pickup);
        }
        pickup.transform.position = pos;
        // Init runs before SetActive, so the coin is set up before its own scripts wake up again.
        pickup.GetComponent<Pickup>().Init(lane, true);
        pickup.SetActive(true);
    }

    public void ClearPickups()
    {
        // Coins are hidden for reuse rather than destroyed.
        foreach (GameObject pickup in pickups)
            pickup.SetActive(false);
    }

    public int GetActivePickupCount()
    {
        return pickups.FindAll(p => p.activeSelf).Count;
    }

    // ---------------------------------------------------------------- ads, purchases, services

    /// <summary>
    /// Rewarded video; the reward of its type (adType) is given only after a full view. The game
    /// stands still while the video plays.
    /// </summary>
    public void ShowAd(int type)
    {
        // The Piñata's video waits for ad consent: the consent dialog's Agree plays it.
        if (type == (int)adType.DoubleUp && userConsent != 1)
        {
            // Returns without playing; no time is frozen and nothing is given here.
            gameUI.ShowGDPRDialogue("pinata_popup");
            return;
        }
        // Keeps the current scale so the callback restores it instead of forcing 1.
        float timeScale = Time.timeScale;
        Time.timeScale = 0f;
        RewardedVideo.Show(finished =>
        {
            // Restored before the check, so a skipped or failed video also unfreezes the game.
            Time.timeScale = timeScale;
            if (finished)
                GiveAdReward((adType)type);
        });
    }

    /// <summary>
    /// With currentAdValue 50, Coins adds 50 and DoubleUp adds 100.
    /// </summary>
    void GiveAdReward(adType type)
    {
        switch (type)
        {
            case adType.Coins:
                coinsCount += currentAdValue;
                gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
                SaveBase();
                break;
            case adType.BoostPerformance:
                // The boost is set to the full 600 seconds, not added to what is left.
                performanceBoostTimer = performanceBoostDuration;
                gameUI.ShowPerformanceBoostNotification();
                gameUI.UIGameOver.GetComponent<UIGameOver>().Refresh();
                SaveBase();
                break;
            case adType.SaveMe:
                // Saves the run and returns the UI to the game.
                board.SaveMe();
                gameUI.ChangeState(gameState.Game);
                break;
            case adType.DoubleUp:
                // The Piñata reward, doubled by the video.
                board.gDoubledUp = true;
                coinsCount += currentAdValue * 2;
                gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
                SaveBase();
                gameUI.ChangeState(gameState.GameOver);
                SkaterGoliath.Instance.SendMatch();
                break;
            case adType.FinishTraining:
                gameUI.UICharacter.GetComponent<UICharacter>().FinishTrainingAdFinished();
                break;
            case adType.FinishUpgrade:
                gameUI.UIBoard.GetComponent<UIBoard>().FinishUpgradeAdFinished();
                break;
            case adType.SkipChallenge:
                gameUI.UIChallenges.GetComponent<UIChallenges>().SkipChallengeAdFinished();
                break;
        }
    }

    /// <summary>
    /// Buys a store item with real money; what it holds is granted once billing confirms.
    /// </summary>
    public void PurchaseItem(string iapId)
    {
        AN_Billing.Purchase(iapId, result =>
        {
            // On failure only the dialog shows; nothing is granted or counted.
            if (!result.IsSucceeded)
            {
                gameUI.ShowPurchaseDialogue("Purchase failed", "The purchase could not be completed", true);
                return;
            }
            // Grant runs before iapsCount grows and before the save, so both end up in the same
            // SaveBase.
            Grant(iapId);
            iapsCount++;
            SaveBase();
            gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
            UIBoard uiBoard = gameUI.UIBoard.GetComponent<UIBoard>();
            UICharacter uiCharacter = gameUI.UICharacter.GetComponent<UICharacter>();
            // Each item screen is refreshed and spun only when it is open; the map is always
            // refreshed.
            if (gameUI.UIBoard.activeSelf)
            {
                uiBoard.UpdateItemsInfo();
                uiBoard.UpdateItems(true);
                uiBoard.SpinBoard(iapId);
            }
            if (gameUI.UICharacter.activeSelf)
            {
                uiCharacter.UpdateItemsInfo();
                uiCharacter.UpdateItems(true);
                uiCharacter.SpinCharacter(iapId);
            }
            gameUI.UIMap.GetComponent<UIMap>().UpdateItemsInfo();
            gameUI.ShowPurchaseDialogue("Purchase successful", "Thank you for your purchase", true);
        });
    }

    static readonly int[] coinPacks = { 1000, 3000, 7500, 20000 };
    static readonly int[] gemPacks = { 10, 30, 75, 200 };

    /// <summary>
    /// For example "flipskater.iap.coins03" matches i = 2 and adds 7500 coins; the pack adds 3000
    /// coins and 30 gems.
    /// </summary>
    void Grant(string iapId)
    {
        for (int i = 0; i < 4; i++)
        {
            if (iapId == iapPrefix + "coins0" + (i + 1)) coinsCount += coinPacks[i];
            if (iapId == iapPrefix + "gems0" + (i + 1)) goldCount += gemPacks[i];
        }
        if (iapId == packId)
        {
            packPurchased = true;
            coinsCount += coinPacks[1];
            goldCount += gemPacks[1];
        }
        // The same id is then looked up as a board, a character and a location, and each match is
        // unlocked.
        if (data.GetBoard(iapId) != null) data.GetBoard(iapId).unlocked = true;
        if (data.GetCharacter(iapId) != null) data.GetCharacter(iapId).unlocked = true;
        if (data.GetLocation(iapId) != null) data.GetLocation(iapId).unlocked = true;
    }

    /// <summary>
    /// Coin price of a paid spin; it grows with the spins bought.
    /// </summary>
    public int GetSpinCost()
    {
        // spinCount 0 costs 100, 3 costs 500, and 5 or more costs 1000.
        int[] costs = { 100, 200, 300, 500, 750, 1000 };
        return costs[Mathf.Min(spinCount, costs.Length - 1)];
    }

    /// <summary>
    /// Phone reminders: 0 the free prize (in minutes, or at freeSpinTime for 0), 3 the end of the
    /// starter pack offer, 4 new daily challenges.
    /// </summary>
    public void SetUpNotification(int kind, int minutes)
    {
        // Kinds other than 0, 3 and 4 schedule nothing.
        if (kind == 0)
            AN_LocalNotifications.Schedule(0, "Free prize", "Your free prize is ready!", minutes > 0 ? DateTime.UtcNow.AddMinutes(minutes) : freeSpinTime);
        else if (kind == 3)
            AN_LocalNotifications.Schedule(3, "Starter pack", "The starter pack offer ends soon!", packTime);
        else if (kind == 4)
            AN_LocalNotifications.Schedule(4, "Daily challenges", "New daily challenges are here!", challengesTime);
    }

    public void GoogleSignIn()
    {
        // Returns quietly when Google Play services are not available on the device.
        if (AN_GoogleApiAvailability.IsGooglePlayServicesAvailable() != AN_ConnectionResult.SUCCESS)
            return;
        SA.Android.GMS.Auth.AN_GoogleSignIn.SignIn(signedIn =>
        {
            if (signedIn)
                AN_Games.GetLeaderboardsClient().LoadPlayerRank(leaderboardId, rank => localPlayerRank = rank);
        });
    }

    const string leaderboardId = "YOUR_LEADERBOARD_ID";

    public void SubmitLeaderboardScore()
    {
        // Submits only for a signed-in account, sending the selected location's highscore.
        if (SA.Android.GMS.Auth.AN_GoogleSignIn.GetLastSignedInAccount() != null)
            AN_Games.GetLeaderboardsClient().SubmitScore(leaderboardId, data.GetLocation(data.selectedLocationId).highscore);
    }

    /// <summary>
    /// Unlocks the Play Games achievements that the progress has earned.
    /// </summary>
    public void CheckAchievements()
    {
        // Unlocks are asked for again on every call while the conditions hold.
        if (SA.Android.GMS.Auth.AN_GoogleSignIn.GetLastSignedInAccount() == null)
            return;
        if (tutorialComplete) AN_Games.GetAchievementsClient().Unlock("achievement_tutorial");
        if (gamesPlayed >= 100) AN_Games.GetAchievementsClient().Unlock("achievement_100_games");
    }

    public void RatingDismissed()
    {
        // Each dismissal raises the count and pushes the next prompt three days past now.
        ratingDismissedCount++;
        ratingDate = DateTime.UtcNow.AddDays(promptDelayDays);
        SaveBase();
    }

    public void SharingDismissed()
    {
        // The sharing prompt works the same way as the rating prompt.
        sharingDismissedCount++;
        sharingDate = DateTime.UtcNow.AddDays(promptDelayDays);
        SaveBase();
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// Fills the {[NAME]} parameters of a localised text (pairs of name and value) and localises it
    /// at once; parameters not named keep their values.
    /// </summary>
    public static void SetLocalisedValue(TextMeshProUGUI text, params string[] nameValuePairs)
    {
        // Adds the parameters component when the text has none.
        I2.Loc.LocalizationParamsManager parameters = text.GetComponent<I2.Loc.LocalizationParamsManager>();
        if (parameters == null)
            parameters = text.gameObject.AddComponent<I2.Loc.LocalizationParamsManager>();
        // Reads two entries per step; an odd last name with no value is ignored, so 3 entries set
        // one parameter.
        for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            parameters.SetParameterValue(nameValuePairs[i], nameValuePairs[i + 1], false);
        I2.Loc.Localize localize = text.GetComponent<I2.Loc.Localize>();
        if (localize != null)
            localize.OnLocalize(true);
    }

    /// <summary>
    /// Shuffles the array in place (Fisher-Yates) and returns it.
    /// </summary>
    public static T[] Randomize<T>(T[] a)
    {
        // Walks from the end; integer Range excludes its maximum, so j is drawn from 0 to i
        // inclusive.
        for (int i = a.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = a[i];
            a[i] = a[j];
            a[j] = t;
        }
        return a;
    }

    /// <summary>
    /// Angle from a to b in degrees, counter-clockwise positive.
    /// </summary>
    public static float SignedAngleBetween(Vector2 a, Vector2 b)
    {
        // Atan2 of cross and dot products; a = (1,0), b = (0,1) gives 90, and the reverse order
        // gives -90.
        return Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Puts go back at its parent's origin and turns it by the whole angle about the axis through
    /// the world point.
    /// </summary>
    public static void rotateGameObjectAroundPointTo(GameObject go, Vector3 point, Vector3 axis, float angle)
    {
        // Resetting the local pose first makes the angle absolute instead of adding to the last
        // turn.
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.RotateAround(point, axis, angle);
    }

    /// <summary>
    /// Back ease-out: t time, b start, c change, d duration, s overshoot.
    /// </summary>
    public static float BackEaseOut(float t, float b, float c, float d, float s)
    {
        // Maps t to the range -1..0; t = 0 gives b, and t = d gives b + c after overshooting by an
        // amount set by s.
        t = t / d - 1;
        return c * (t * t * ((s + 1) * t + s) + 1) + b;
    }
}
