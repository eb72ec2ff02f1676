/*
 * Runs the vending-machine prize screen: it shows the spin price and the free-spin countdown,
 * charges coins or gold for a spin, picks a prize, animates it and reports the result to
 * analytics. Show and Refresh set up the screen, and Update keeps the free-spin timer current
 * every frame. ButtonSpin decides whether a spin can start, and Spin hides navigation and starts
 * SpinCoroutine. That coroutine charges the player, picks the prize, scrolls the prize texture,
 * opens the prize dialogue and restores the UI. The private spinning flag is shared by the
 * coroutine, the timer and the Android back-key handling, so none of them fight over the buttons
 * mid-spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIVending : MonoBehaviour
{
    public GameObject buttonDebug;

    // Components

    // The dialogue box to spend gold instead of coins if needed
    public GameObject UISpinWithCash;

    public GameObject UIPrize;

    public GameObject buttonSpin;

    public GameObject buttonFreeSpin;

    public TextMeshProUGUI freeSpinInfoText;

    public GameObject spinningText;

    public TextMeshProUGUI spinPriceText;

    public TextMeshProUGUI adValueText;

    public GameObject vendingMachine;

    public Animator anim;

    public Material prizeSpinMaterial;

    /// <summary>
    /// Screen to return to on Back. Show leaves it unchanged when arriving from Store or Vending,
    /// so a trip to the store keeps the earlier target.
    /// </summary>
    public gameState previousGameState;

    public GameObject buttonBack;

    public GameObject buttonAd;

    /// <summary>
    /// True for the whole SpinCoroutine until the UI is restored, and false otherwise.
    /// </summary>
    private bool spinning;

    public AudioSource vendingSfxLoop;

    /// <summary>
    /// Adds the event to the first clip whose name contains EnterScene, then stops, so only that
    /// one clip gets it.
    /// </summary>
    private void Start()
    {
        // Schedule an animation event to fire at 1 sec into the animation, to play the looping sound 
        AnimationEvent animEvent = new AnimationEvent();
        // Unity calls the method of this name when playback reaches the event time.
        animEvent.functionName = "EnterSceneFinished";
        animEvent.objectReferenceParameter = vendingMachine.gameObject;
        animEvent.time = 1f;

        anim = vendingMachine.transform.GetComponentInChildren<Animator>();

        foreach (var animClip in anim.runtimeAnimatorController.animationClips)
        {
            if (animClip.name.Contains("EnterScene"))
            {
                animClip.AddEvent(animEvent);
                break;
            }
        }

        // The debug button is visible only in development builds.
        buttonDebug.SetActive(Debug.isDebugBuild);
    }

    /// <summary>
    /// Animation event target: it starts the machine's ambient loop, unless the player has sound
    /// turned off.
    /// </summary>
    public void EnterSceneFinished()
    {
        if (GameState.Instance.soundOn)
        {
            vendingSfxLoop.Play();
        }
    }

    /// <summary>
    /// Resets the scroll so the prize barrel starts from zero the next time the screen opens.
    /// </summary>
    private void OnDisable()
    {
        prizeSpinMaterial.mainTextureOffset = Vector2.zero;
    }

    /// <summary>
    /// The ambient loop is stopped here and restarted later by EnterSceneFinished, one second into
    /// the enter animation.
    /// </summary>
    public void Show()
    {
        GameState.Instance.LoadBaseCloud();

        buttonDebug.SetActive(Debug.isDebugBuild);

        // Reads the static GameState.previousGameState and copies it into this instance's field,
        // which ButtonBack and the analytics level_name use.
        if (GameState.previousGameState != gameState.Store &&
            GameState.previousGameState != gameState.Vending)
        {
            previousGameState = GameState.previousGameState;
        }

        Refresh();

        vendingSfxLoop.Stop();

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_fall,
            transform.position,
            pitchVariance.Mild,
            1f);
    }

    /// <summary>
    /// Returns the screen to its idle layout: both dialogues are closed, Back and Ad are shown, and
    /// the price and ad reward text are reloaded.
    /// </summary>
    public void Refresh()
    {
        UISpinWithCash.SetActive(false);
        UIPrize.SetActive(false);
        buttonBack.SetActive(true);
        buttonAd.SetActive(true);

        spinPriceText.text = GameState.Instance.GetSpinCost().ToString();
        GameState.SetLocalisedValue(adValueText, "VALUE", GameState.Instance.currentAdValue.ToString());

        UpdateFreeSpinTimer();
    }

    /// <summary>
    /// Called every frame from Update, so it must stay cheap. It does nothing during a spin, so it
    /// never re-shows spin buttons that the coroutine has hidden.
    /// </summary>
    public void UpdateFreeSpinTimer()
    {
        if (spinning)
            return;

        // freeSpinTime is the UTC moment the next free spin unlocks, and a zero or negative span
        // means one is available. For example, 3h 5m 10s remaining is shown as "3", "05", "10",
        // because only minutes and seconds are padded to two digits.
        TimeSpan tSpan = GameState.Instance.freeSpinTime - DateTime.UtcNow;
        spinningText.SetActive(false);
        freeSpinInfoText.enabled = true;
        if (tSpan.TotalSeconds > 0)
        {
            buttonSpin.SetActive(true);
            // The English sentence is the localisation term key; its HOURS, MINUTES and SECONDS
            // placeholders are then filled by SetLocalisedValue.
            freeSpinInfoText.GetComponent<I2.Loc.Localize>().SetTerm("Next free daily prize in 22h 12m 34s");
            GameState.SetLocalisedValue(freeSpinInfoText,
                    "HOURS", string.Format("{0}", tSpan.Hours),
                    "MINUTES", string.Format("{0:D2}", tSpan.Minutes),
                    "SECONDS", string.Format("{0:D2}", tSpan.Seconds));
            buttonFreeSpin.SetActive(false);
        }
        else
        {
            buttonSpin.SetActive(false);
            freeSpinInfoText.GetComponent<I2.Loc.Localize>().SetTerm("Claim your free daily prize");
            buttonFreeSpin.SetActive(true);
        }
    }

    void Update()
    {
        // Android back key closes the topmost dialogue first and leaves the screen only when none
        // is open and no spin runs, as Back is hidden during a spin.
        if (Application.platform == RuntimePlatform.Android
        && Input.GetKeyDown(KeyCode.Escape))
        {
            if (UIPrize.activeSelf)
            {
                UIPrize.GetComponent<UIPrizeDialogue>().Close();
            }
            else
            if (UISpinWithCash.activeSelf)
            {
                UISpinWithCash.GetComponent<UIDialogue>().Close();
            }
            else if (!spinning)
            {
                GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
            }
        }

        // Runs every frame so the countdown ticks and the free-spin button appears as soon as the
        // timer expires.
        UpdateFreeSpinTimer();
    }

    /// <summary>
    /// Free spins skip the cost check. A paid spin without enough coins offers the gold dialogue
    /// when the player has at least one gold, and the not-enough-coins dialogue otherwise.
    /// </summary>
    public void ButtonSpin(bool _free)
    {
        if (_free || (GameState.Instance.coinsCount >= GameState.Instance.GetSpinCost()))
        {
            Spin(_free, false);
        }
        else
        {
            //Goto gold spin
            if (GameState.Instance.goldCount >= 1)
            {
                UISpinWithCash.GetComponent<UIDialogue>().Show();
            }
            else
            {
                GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
            }
        }
    }

    /// <summary>
    /// Gold spins always cost exactly one gold and skip the coin check.
    /// </summary>
    public void SpinGold()
    {
        Spin(false, true);
    }

    /// <summary>
    /// Back, Ad and the currency bar are hidden here and only shown again near the end of
    /// SpinCoroutine.
    /// </summary>
    public void Spin(bool _free, bool _gold)
    {
        buttonBack.SetActive(false);
        buttonAd.SetActive(false);
        GameState.Instance.gameUI.UICurrency.SetActive(false);

        StartCoroutine(SpinCoroutine(_free, _gold));
    }

    /// <summary>
    /// Phases run in order: charge, pick the prize, scroll the animation for 1.5 s, hold for 2.2 s,
    /// show the prize, send analytics, restore the UI, then wait 1 s.
    /// </summary>
    IEnumerator SpinCoroutine(bool _free, bool _gold)
    {
        spinning = true;
        buttonSpin.SetActive(false);
        buttonFreeSpin.SetActive(false);
        freeSpinInfoText.enabled = false;
        spinningText.SetActive(true);

        int spinCost = 0;

        // Free spins charge nothing and leave spinCost at 0. Coin spins read GetSpinCost again, so
        // the amount charged is the current price.
        if (!_free)
        {
            if (_gold)
            {
                GameState.Instance.goldCount -= 1;
                SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, 1, "vending_gems", "vending");
                SkaterGoliath.Instance.SendCurrencyFlow(0, 1, 1, "vending_machine");
                spinCost = 1;
            }
            else
            {
                GameState.Instance.coinsCount -= GameState.Instance.GetSpinCost();
                SkaterGoliath.Instance.SendVirtualCurrencyPurchase(0, GameState.Instance.GetSpinCost(), "vending_coins", "vending");
                SkaterGoliath.Instance.SendCurrencyFlow(0, 0, GameState.Instance.GetSpinCost(), "vending_machine");
                spinCost = GameState.Instance.GetSpinCost();
            }
        }

        if (!_free)
        {
            // spinCount counts paid spins only.
            GameState.Instance.spinCount += 1;
        }

        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

        prizeType prizeType = prizeType.Skateboard;
        string prizeId = null;

        bool isNew = false;

        // Scripted prizes: the first free spin gets one only while no prize has been won yet, and
        // paid spins get them while fewer than three prizes have been won.
        if ((_free && GameState.Instance.prizesWonCount == 0) || (!_free && GameState.Instance.prizesWonCount < 3))
        {
            // Takes the digit of prizesOrder at position prizesWonCount. For example, prizesOrder
            // 213 with prizesWonCount 1 gives 1, a trick. A digit other than 1 to 3 leaves prizeId
            // null, and the random draw below runs instead.
            int prizeOrder = int.Parse(GameState.Instance.prizesOrder.ToString().Substring(GameState.Instance.prizesWonCount, 1));

            if (prizeOrder == 1)
            {
                prizeType = prizeType.Trick;
                prizeId = "flipskater.iap.trick03";
                // Groups A and C get trick12 instead of trick03.
                if (GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C"))
                {
                    prizeId = "flipskater.iap.trick12";
                }

                if (prizeId != null)
                {
                    GameState.Instance.data.GetTrick(prizeId).unlocked = true;
                    GameState.Instance.data.GetTrick(prizeId).activated = true;
                    // repeatableCounter counts board prizes in a row. Any other unlock resets it,
                    // which forces the next random draw to be a board.
                    GameState.Instance.repeatableCounter = 0;
                }
                isNew = true;
            }
            else if (prizeOrder == 2)
            {
                prizeType = prizeType.Character;
                prizeId = "flipskater.iap.character02";
                if (prizeId != null)
                {
                    GameState.Instance.data.GetCharacter(prizeId).unlocked = true;
                    GameState.Instance.repeatableCounter = 0;
                }
                isNew = true;
            }
            else if (prizeOrder == 3)
            {
                prizeType = prizeType.Location;
                // Location02 comes first. Once it is unlocked, a random locked location is used,
                // and a null result skips the unlock so the random draw below runs.
                if (GameState.Instance.data.GetLocation("flipskater.iap.location02").unlocked)
                    prizeId = GameState.Instance.data.GetRandomLockedLocation();
                else
                    prizeId = "flipskater.iap.location02";

                if (prizeId != null)
                {
                    GameState.Instance.data.GetLocation(prizeId).unlocked = true;
                    GameState.Instance.repeatableCounter = 0;
                }
                isNew = true;
            }
        }

        // Weighted draw: boards 0.5, skaters 0.1, and tricks and locations 0.2 each, but only
        // while something of that kind is still locked. The weights are normalised into cumulative
        // thresholds. With both kinds locked the total is 1.0, giving board up to 0.5, skater up
        // to 0.6, trick up to 0.8 and location up to 1.0. With neither locked the total is 0.6,
        // giving board up to 0.833 and skater up to 1.0.
        if (prizeId == null)
        {
            float baseRarePercentage = 0.5f;
            float brainsRarePercentage = 0.1f;
            float totalPercentage = baseRarePercentage + brainsRarePercentage
                + ((GameState.Instance.data.GetLockedTrickCount() > 0) ? 0.2f : 0)
                + ((GameState.Instance.data.GetLockedLocationCount() > 0) ? 0.2f : 0);
           
            var BOARD_PERCENTAGE = baseRarePercentage / totalPercentage;
            var SKATER_PERCENTAGE = BOARD_PERCENTAGE + brainsRarePercentage / totalPercentage;
            var TRICK_PERCENTAGE = SKATER_PERCENTAGE + ((GameState.Instance.data.GetLockedTrickCount() > 0) ? 0.2f / totalPercentage : 0);
            var LOCATION_PERCENTAGE = TRICK_PERCENTAGE + ((GameState.Instance.data.GetLockedLocationCount() > 0) ? 0.2f / totalPercentage : 0);

            float rand = UnityEngine.Random.value;
            Debug.Log($"rand: {rand} totalPercentage:{totalPercentage}");

            // A counter of 0 forces a board. At 5 or more, tricks and locations each get a coin
            // flip to override the draw. The location flip runs second, so it wins when both
            // succeed, and if both fail the random value stands.
            if (GameState.Instance.repeatableCounter == 0)
            {
                rand = BOARD_PERCENTAGE;
            }
            else
                if (GameState.Instance.repeatableCounter >= 5)
            {
                if (GameState.Instance.data.GetLockedTrickCount() > 0)
                {
                    if (UnityEngine.Random.value > 0.5f)
                        rand = TRICK_PERCENTAGE;
                }

                if (GameState.Instance.data.GetLockedLocationCount() > 0)
                {
                    if (UnityEngine.Random.value > 0.5f)
                        rand = LOCATION_PERCENTAGE;
                }
            }

            // Free spins past the scripted one always pay coins, whatever was drawn, and leave
            // repeatableCounter unchanged.
            if (_free)
            {
                prizeType = prizeType.Coins;
                prizeId = "coins";
                isNew = false;
            }
            else
            if (rand <= BOARD_PERCENTAGE)
            {
                prizeType = prizeType.Skateboard;
                prizeId = GameState.Instance.data.GetRandomBoard();
                Data.Board b = GameState.Instance.data.GetBoard(prizeId);
                // A board already owned is counted as a duplicate and is not marked new.
                if (b.unlocked)
                {
                    b.duplicates++;
                    isNew = false;
                }
                else
                {
                    b.unlocked = true;
                    isNew = true;
                }
                GameState.Instance.repeatableCounter++;
            }
            else
                if (rand > BOARD_PERCENTAGE && rand <= SKATER_PERCENTAGE)
            {
                prizeType = prizeType.Character;
                prizeId = GameState.Instance.data.GetRandomCharacter();
                Data.Character c = GameState.Instance.data.GetCharacter(prizeId);
                if (c.unlocked)
                {
                    c.duplicates++;
                    isNew = false;
                }
                else
                {
                    c.unlocked = true;
                    isNew = true;
                }
                GameState.Instance.repeatableCounter = 0;
            }
            else
                if (rand > SKATER_PERCENTAGE && rand <= TRICK_PERCENTAGE)
            {
                prizeType = prizeType.Trick;
                prizeId = GameState.Instance.data.GetRandomLockedTrick();

                // For players in the A or C groups, give trick12 and then trick04 before any random trick
                if (GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C"))
                {
                    // True when either fixed trick was chosen. trick12 is checked after trick04,
                    // so it overwrites trick04 while both are locked.
                    var unlockTrick04 = false;

                    if (!GameState.Instance.data.GetTrick("flipskater.iap.trick04").unlocked)
                    {
                        prizeId = "flipskater.iap.trick04";
                        unlockTrick04 = true;
                    }

                    if (!GameState.Instance.data.GetTrick("flipskater.iap.trick12").unlocked)
                    {
                        prizeId = "flipskater.iap.trick12";
                        unlockTrick04 = true;
                    }

                    if (!unlockTrick04)
                    {
                        prizeId = GameState.Instance.data.GetRandomLockedTrick();
                    }
                }

                // Trick prizes are switched on as well as unlocked.
                GameState.Instance.data.GetTrick(prizeId).unlocked = true;
                GameState.Instance.data.GetTrick(prizeId).activated = true;
                isNew = true;
                GameState.Instance.repeatableCounter = 0;
            }
            else
                if (rand > TRICK_PERCENTAGE && rand <= LOCATION_PERCENTAGE)
            {
                prizeType = prizeType.Location;
                prizeId = GameState.Instance.data.GetRandomLockedLocation();
                GameState.Instance.data.GetLocation(prizeId).unlocked = true;
                isNew = true;
                GameState.Instance.repeatableCounter = 0;
            }
        }

        // Spin the barrel to show graphics of the prize type
        anim.SetTrigger("prize");
        vendingSfxLoop.Stop();
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_spin,
            transform.position,
            1f,
            1f);

        // Uses unscaled time, so the animation runs at the same speed whatever Time.timeScale is.
        // Coins keep targetPos 0 because no case matches them.
        float duration = 1.5f;
        float startTime = Time.unscaledTime;
        float scrollAmount = 0f;
        float targetPos = 0f;
        
        switch (prizeType)
        {
            case prizeType.Skateboard:
                targetPos = 0.8f;
                break;
            case prizeType.Character:
                targetPos = 0.6f;
                break;
            case prizeType.Location:
                targetPos = 0.4f;
                break;
            case prizeType.Trick:
                targetPos = 0.2f;
                break;
        }

        while (Time.unscaledTime - startTime <= duration)
        {
            // Quickly lerp to move the spinning prize graphics
            float delta = 1.0f - ((Time.unscaledTime - startTime) / duration);

            // delta falls from 1 to 0, and cubing it makes the scroll start fast and ease into the
            // target. Halfway, delta 0.5 gives a factor of 0.125, so a board scrolls to 0.8 - 3.8
            // × 0.125 = 0.325.
            scrollAmount = Mathf.Lerp(targetPos, -3f, delta*delta*delta);
            prizeSpinMaterial.mainTextureOffset = new Vector2(0f, scrollAmount);

            yield return null;
        }

        // Lock in at the correct prize type
        prizeSpinMaterial.mainTextureOffset = new Vector2(0f, targetPos);

        // Wait while prize is in view
        duration = 2.2f;
        startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= duration)
        {
            yield return null;
        }
        Debug.Log($"prizeType:{prizeType} prizeId:{prizeId}");

        // Coin prizes never advance prizesWonCount, so free coin spins do not use up the scripted
        // prize order.
        if (prizeType != prizeType.Coins)
        {
            GameState.Instance.prizesWonCount += 1;
        }

        if (_free)
        {
            // The next free spin unlocks 24 h after this claim, and the timestamp is saved.
            GameState.Instance.freeSpinTime = DateTime.UtcNow.AddHours(24);
            GameState.Instance.WriteTimestamp("freeSpin", GameState.Instance.freeSpinTime);
        }

        // Must run before the prize dialogue opens, because Refresh deactivates UIPrize.
        Refresh();

        // The int Range maximum is exclusive, so the value is 25 to 75. The dialogue gets it for
        // every prize, but analytics report it only for coin prizes.
        var prizeValue = UnityEngine.Random.Range(25, 76);
        UIPrize.GetComponent<UIPrizeDialogue>().Show(prizeType, prizeId, isNew, _free, prizeValue);
        
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_prize,
            transform.position,
            1f,
            1f);

        if (GameState.Instance.soundOn)
        {
            vendingSfxLoop.Play();
        }

        //---- Analytics

        string flow_type = "";
        string item_type = "coin";
        // Coin prizes report an empty item id.
        string item_id = (prizeId.Equals("coins")) ? "" : prizeId;
        string currency = "";
        string level_name = "main_menu";

        if (prizeType == prizeType.Skateboard)
        {
            item_type = "board";
        }
        if (prizeType == prizeType.Character)
        {
            item_type = "skater";
        }
        if (prizeType == prizeType.Location)
        {
            item_type = "map";
        }
        if (prizeType == prizeType.Trick)
        {
            item_type = "trick";
        }
        if (prizeType == prizeType.Coins)
        {
            item_type = "coin";
        }

        if (prizeType != prizeType.Coins)
        {
            prizeValue = 0;
        }

        // level_name records where the player came from, and any state not listed stays main_menu.
        if (previousGameState == gameState.MainMenu)
        {
            level_name = "main_menu";
        }
        if (previousGameState == gameState.Character)
        {
            level_name = "skater_menu";
        }
        if (previousGameState == gameState.Trick)
        {
            level_name = "trick_menu";
        }
        if (previousGameState == gameState.Board)
        {
            level_name = "board_menu";
        }
        if (previousGameState == gameState.Map)
        {
            level_name = "map_menu";
        }
        if (previousGameState == gameState.GameOver)
        {
            level_name = "result_screen";
        }

        if (_free)
        {
            flow_type = "free";
            currency = "";
        } 
        else 
        if (_gold)
        {
            flow_type = "vending_gems";
            currency = "gem";
        }
        else
        {
            flow_type = "vending_coins";
            currency = "coin";
        }

        spinningText.SetActive(false);

        SkaterGoliath.Instance.SendVending(
            flow_type,
            item_type,
            item_id,
            prizeValue,
            currency,
            spinCost,
            level_name);

        // Navigation comes back before the final one-second wait, so that wait blocks nothing.
        spinning = false;
        buttonBack.SetActive(true);
        buttonAd.SetActive(true);
        GameState.Instance.gameUI.UICurrency.SetActive(true);

        duration = 1f;
        startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= duration)
        {
            yield return null;
        }

        yield return null;
    }

    public void ButtonBack()
    {
        GameState.Instance.gameUI.ChangeState(previousGameState);
    }

    /// <summary>
    /// Adds 1000 coins and refreshes the currency bar so the change shows at once.
    /// </summary>
    public void DebugButton()
    {
        GameState.Instance.coinsCount += 1000;
        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
    }

    /// <summary>
    /// Resets all saved game data and saves it straight away.
    /// </summary>
    public void DebugButton2()
    {
        GameState.Instance.data.ResetAll();
        GameState.Instance.data.Save();
    }
}
