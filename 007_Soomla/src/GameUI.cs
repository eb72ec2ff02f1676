/*
 * Switches the game's full-screen panels and shows its dialogues and notifications. Awake turns
 * every panel off and leaves only the loading screen on. ChangeState then adjusts the music and
 * starts a coroutine that looks up the pair of GameState.currentGameState and the requested state.
 * Each accepted pair turns the old screen off and the new one on. Each screen method, when
 * enabled, reports its state to GameState.Instance.ChangeGameState and sets the deck, the currency
 * bar and the environment audio. The Show helpers open overlays without changing the state, and
 * the rate-us and share dialogues are first checked against counters and dates held on
 * GameState.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using I2.Loc;


public class GameUI : MonoBehaviour {
  /// <summary>
  /// Panel roots that are switched with SetActive. DisableAll turns off every one of them except
  /// UIPadding, which this class never touches. UICurrency is shared by many screens, so its final
  /// state depends on which screen method ran last.
  /// </summary>
  public GameObject UIPadding;
  public GameObject UIGame;
  public GameObject UIGameWorld;
  public GameObject UIGameOver;
  public GameObject UIDebug;
  public GameObject UICurrency;
  public GameObject UICharacter;
  public GameObject UITrick;
  public GameObject UIBoard;
  public GameObject UIMap;
  public GameObject UIVending;
  public GameObject UINotEnoughCoins;
  public GameObject UINotEnoughGems;
  public GameObject UIVideoAd;
  public GameObject UIStore;
  public GameObject UIHelpPoints;
  public GameObject UIHelpPinata;
  public GameObject UIHelpChallenges;
  public GameObject UIBoostNotification;
  public GameObject UISettings;
  public GameObject UIOther;
  public GameObject UILanguage;
  public GameObject UISaveMe;
  public GameObject UIDeck;
  public GameObject UILoadingScreen;
  public GameObject UITrainingNotification;
  public GameObject UIGDPR;
  public GameObject UIPurchase;
  public GameObject UIRateUs;
  public GameObject UIPinata;
  public GameObject UIPinataNotification;
  public GameObject UIChallengeNotification;
  public GameObject UIChallenges;
  public GameObject UIPack;
  public GameObject UIShare;
  public GameObject UIGCPopup;
  public GameObject UIMainMenu;

  /// <summary>
  /// Text targets the Show helpers fill before opening their panel. The training and challenge
  /// texts need a Localize component, because their term is swapped on each call.
  /// </summary>
  public TextMeshProUGUI notEnoughCoinsAdValueText;
  public TextMeshProUGUI trainingNotificationText;
  public TextMeshProUGUI challengeNotificationText;

  // Use this for initialization

  void Awake () {
    // disable all menus
    DisableAll();

    // enable loading screen
    UILoadingScreen.SetActive(true);



  }
  /// <summary>
  /// UILoadingScreen is in this list too, so Awake must turn it back on after calling this.
  /// </summary>
  void DisableAll()
  {
    UIGame.SetActive(false);
    UIGameWorld.SetActive(false);
    UIGameOver.SetActive(false);
    UIDebug.SetActive(false);
    UIMainMenu.SetActive(false);
    UICurrency.SetActive(false);
    UICharacter.SetActive(false);
    UITrick.SetActive(false);
    UIBoard.SetActive(false);
    UIMap.SetActive(false);
    UIVending.SetActive(false);
    UINotEnoughCoins.SetActive(false);
    UINotEnoughGems.SetActive(false);
    UIVideoAd.SetActive(false);
    UIStore.SetActive(false);
    UIHelpPoints.SetActive(false);
    UIHelpPinata.SetActive(false);
    UIHelpChallenges.SetActive(false);
    UIBoostNotification.SetActive(false);
    UISettings.SetActive(false);
    UIOther.SetActive(false);
    UILanguage.SetActive(false);
    UISaveMe.SetActive(false);
    UIDeck.SetActive(false);
    UILoadingScreen.SetActive(false);
    UITrainingNotification.SetActive(false);
    UIGDPR.SetActive(false);
    UIPurchase.SetActive(false);
    UIRateUs.SetActive(false);
    UIPinata.SetActive(false);
    UIPinataNotification.SetActive(false);
    UIChallengeNotification.SetActive(false);
    UIChallenges.SetActive(false);
    UIPack.SetActive(false);
    UIShare.SetActive(false);
    UIGCPopup.SetActive(false);
  }

  // Use this for initialization
  void Start () {
    

  }

  // Update is called once per frame
  void Update () {
	
	}
  /// <summary>
  /// The coroutine is started before the music branch runs. StartCoroutine runs the body
  /// synchronously up to its first yield, so the panels have already switched when the music
  /// changes. The music branch keys only on the requested state. It runs even when the coroutine
  /// finds no matching pair and leaves the screens unchanged.
  /// </summary>
  public void ChangeState(gameState _state)
  {
    // None is ignored entirely, so neither the screen nor the music changes.
    if(_state != gameState.None)
    {
      // Game and GameOver fade the music out. Vending, SaveMe and Pinata play it at quarter
      // volume, and every other state restores full volume before fading in.
      StartCoroutine(ChangeStateCoroutine(_state));

      // change background music
      if(GameState.Instance.musicOn)
      {
        if(_state == gameState.Game || _state == gameState.GameOver)
        {
          GameState.Instance.FadeOutMusic();
        }
        else if(_state == gameState.Vending || _state == gameState.SaveMe || _state == gameState.Pinata)
        {
          GameState.Instance.SetMusicVolume(0.25f);
          GameState.Instance.FadeInMusic();
        }
        else
        {
          GameState.Instance.SetMusicVolume(1.0f);
          GameState.Instance.FadeInMusic();
        }
      }
    }
  }
  
  /// <summary>
  /// The outer chain selects on the current state and the inner chain on the requested one. A pair
  /// that is not listed falls through and changes no panel. The only yield comes after all the
  /// switching, so the waited frame adds nothing to the transition itself.
  /// </summary>
  public IEnumerator ChangeStateCoroutine(gameState _state)
  {
    // store this for use when leaving the current state and entering the new one
    GameState.previousGameState = GameState.currentGameState;

    Debug.Log("ChangeState :" + _state + " from " + GameState.currentGameState);
    if(GameState.currentGameState == gameState.None)
    {
      // From None only MainMenu is accepted, which is the first screen after the loading screen.
      if(_state == gameState.MainMenu)
      {
        MainMenu(true);
      }
    }
    else if(GameState.currentGameState == gameState.MainMenu)
    {
      if(_state == gameState.Game)
      {
        // The old screen is always disabled before the new one is enabled, because both write
        // UICurrency. For example, in MainMenu to Character, MainMenu(false) turns the currency
        // bar off and Character(true) turns it back on. The reverse order would leave it off.
        MainMenu(false);
        Game(true);      
      }
      else if(_state == gameState.GameOver)
      {
        MainMenu(false);
        GameOver(true);
      }
      else if(_state == gameState.Debug)
      {
        MainMenu(false);
        DebugUI(true);
      }
      else if(_state == gameState.Character)
      {
        MainMenu(false);
        Character(true);
      }
      else if(_state == gameState.Board)
      {
        MainMenu(false);
        Board(true);
      }
      else if(_state == gameState.Vending)
      {
        MainMenu(false);
        Vending(true);
      }
      else if(_state == gameState.Map)
      {
        MainMenu(false);
        Map(true);
      }
      else if(_state == gameState.Store)
      {
        MainMenu(false);
        Store(true);
      }
      else if(_state == gameState.Settings)
      {
        MainMenu(false);
        Settings(true);
      }
      else if(_state == gameState.Trick)
      {
        MainMenu(false);
        Trick(true);
      }
      else if(_state == gameState.Challenges)
      {
        MainMenu(false);
        Challenges(true);
      }
   
    }
    else if(GameState.currentGameState == gameState.Game)
    {
      // From Game, only GameOver, MainMenu, SaveMe and Pinata can be reached. Game(false) pauses
      // the environment audio first, and GameOver, SaveMe and Pinata restart it when soundOn is
      // set.
      if(_state == gameState.GameOver)
      {
        Game(false);
        GameOver(true);
      }
      else if(_state == gameState.MainMenu)
      {
        Game(false);
        MainMenu(true);
      }
      else if(_state == gameState.SaveMe)
      {
        Game(false);
        SaveMe(true);
      }
      else if(_state == gameState.Pinata)
      {
        Game(false);
        Pinata(true);
      }
    }
    else if(GameState.currentGameState == gameState.GameOver)
    {
      if(_state == gameState.Game)
      {
        GameOver(false);
        Game(true);
      }
      else if(_state == gameState.MainMenu)
      {
        GameOver(false);
        MainMenu(true);
      }
      else if(_state == gameState.Character)
      {
        GameOver(false);
        Character(true);
      }
      else if(_state == gameState.Board)
      {
        GameOver(false);
        Board(true);
      }
      else if(_state == gameState.Map)
      {
        GameOver(false);
        Map(true);
      }
      else if(_state == gameState.Vending)
      {
        GameOver(false);
        Vending(true);
      }
      else if(_state == gameState.Trick)
      {
        GameOver(false);
        Trick(true);
      }
      else if(_state == gameState.Store)
      {
        GameOver(false);
        Store(true);
      }
      else if(_state == gameState.Pinata)
      {
        GameOver(false);
        Pinata(true);
      }
      else if(_state == gameState.Challenges)
      {
        GameOver(false);
        Challenges(true);
      }
    }
    else if(GameState.currentGameState == gameState.Character)
    {
      if(_state == gameState.MainMenu)
      {
        Character(false);
        MainMenu(true);
      }
      else if(_state == gameState.GameOver)
      {
        Character(false);
        GameOver(true);
      }
      else if(_state == gameState.Vending)
      {
        Character(false);
        Vending(true);
      }
      else if(_state == gameState.Trick)
      {
        Character(false);
        Trick(true);
      }
      else if(_state == gameState.Board)
      {
        Character(false);
        Board(true);
      }
      else if(_state == gameState.Map)
      {
        Character(false);
        Map(true);
      }
      else if(_state == gameState.Store)
      {
        Character(false);
        Store(true);
      }     
    }
    else if(GameState.currentGameState == gameState.Board)
    {
      if(_state == gameState.MainMenu)
      {
        Board(false);
        MainMenu(true);
      }
      else if(_state == gameState.GameOver)
      {
        Board(false);
        GameOver(true);
      }
      else if(_state == gameState.Vending)
      {
        Board(false);
        Vending(true);
      }
      else if(_state == gameState.Trick)
      {
        Board(false);
        Trick(true);
      }
      else if(_state == gameState.Character)
      {
        Board(false);
        Character(true);
      }
      else if(_state == gameState.Map)
      {
        Board(false);
        Map(true);
      }
      else if(_state == gameState.Store)
      {
        Board(false);
        Store(true);
      }
      
    }
    else if(GameState.currentGameState == gameState.Trick)
    {
      if(_state == gameState.MainMenu)
      {
        Trick(false);
        MainMenu(true);
      }
      else if(_state == gameState.GameOver)
      {
        Trick(false);
        GameOver(true);
      }
      else if(_state == gameState.Board)
      {
        Trick(false);
        Board(true);
      }
      else if(_state == gameState.Character)
      {
        Trick(false);
        Character(true);
      }
      else if(_state == gameState.Map)
      {
        Trick(false);
        Map(true);
      }
      else if(_state == gameState.Store)
      {
        Trick(false);
        Store(true);
      }
      else if(_state == gameState.Vending)
      {
        Trick(false);
        Vending(true);
      }
    }
    else if(GameState.currentGameState == gameState.Map)
    {
      if(_state == gameState.MainMenu)
      {
        Map(false);
        MainMenu(true);
      }
      else if(_state == gameState.GameOver)
      {
        Map(false);
        GameOver(true);
      }
      else if(_state == gameState.Vending)
      {
        Map(false);
        Vending(true);
      }
      else if(_state == gameState.Trick)
      {
        Map(false);
        Trick(true);
      }
      else if(_state == gameState.Board)
      {
        Map(false);
        Board(true);
      }
      else if(_state == gameState.Character)
      {
        Map(false);
        Character(true);
      }
      else if(_state == gameState.Store)
      {
        Map(false);
        Store(true);
      }
    }
    else if(GameState.currentGameState == gameState.Vending)
    {
      if(_state == gameState.MainMenu)
      {
        Vending(false);
        MainMenu(true);
      }
      else if(_state == gameState.Character)
      {
        Vending(false);
        Character(true);
      }
      else if(_state == gameState.Board)
      {
        Vending(false);
        Board(true);
      }
      else if(_state == gameState.Trick)
      {
        Vending(false);
        Trick(true);
      }
      else if(_state == gameState.Map)
      {
        Vending(false);
        Map(true);
      }
      else if(_state == gameState.Store)
      {
        Vending(false);
        Store(true);
      }
      else if(_state == gameState.GameOver)
      {
        Vending(false);
        GameOver(true);
      }
    }
    else if(GameState.currentGameState == gameState.Store)
    {
      if(_state == gameState.MainMenu)
      {
        Store(false);
        MainMenu(true);
      }
      else if(_state == gameState.Character)
      {
        Store(false);
        Character(true);
      }
      else if(_state == gameState.Board)
      {
        Store(false);
        Board(true);
      }
      else if(_state == gameState.Trick)
      {
        Store(false);
        Trick(true);
      }
      else if(_state == gameState.Map)
      {
        Store(false);
        Map(true);
      }
      else if(_state == gameState.Vending)
      {
        Store(false);
        Vending(true);
      }
      else if(_state == gameState.Settings)
      {
        Store(false);
        Settings(true);
      }
      else if(_state == gameState.GameOver)
      {
        Store(false);
        GameOver(true);
      }
      else if(_state == gameState.Challenges)
      {
        Store(false);
        Challenges(true);
      }
    }
    else if(GameState.currentGameState == gameState.Settings)
    {
      // Settings is the only screen that leads to Other and Language. Those two can return only to
      // Settings.
      if(_state == gameState.MainMenu)
      {
        Settings(false);
        MainMenu(true);
      }
      else if(_state == gameState.Store)
      {
        Settings(false);
        Store(true);
      }
      else if(_state == gameState.Other)
      {
        Settings(false);
        Other(true);
      }
      else if(_state == gameState.Language)
      {
        Settings(false);
        Language(true);
      }
    }
    else if(GameState.currentGameState == gameState.Other)
    {
      if(_state == gameState.Settings)
      {
        Other(false);
        Settings(true);
      }
    }
    else if(GameState.currentGameState == gameState.Language)
    {
      if(_state == gameState.Settings)
      {
        Language(false);
        Settings(true);
      }
    }
    else if(GameState.currentGameState == gameState.SaveMe)
    {
      // SaveMe can resume the run, end it, or go to Pinata. Each exit pauses and possibly restarts
      // the environment audio through SaveMe(false) and then the target's enable call.
      if(_state == gameState.Game)
      {
        SaveMe(false);
        Game(true);
      }
      else if(_state == gameState.GameOver)
      {
        SaveMe(false);
        GameOver(true);
      }
      else if(_state == gameState.Pinata)
      {
        SaveMe(false);
        Pinata(true);
      }
    }
    else if(GameState.currentGameState == gameState.Pinata)
    {
      // Pinata has a single exit, GameOver.
      if(_state == gameState.GameOver)
      {
        Pinata(false);
        GameOver(true);
      }
    }
    else if(GameState.currentGameState == gameState.Challenges)
    {
      if(_state == gameState.MainMenu)
      {
        Challenges(false);
        MainMenu(true);
      }
      else if(_state == gameState.Store)
      {
        Challenges(false);
        Store(true);
      }
      else if(_state == gameState.Character)
      {
        Challenges(false);
        Character(true);
      }
      else if(_state == gameState.Board)
      {
        Challenges(false);
        Board(true);
      }
      else if(_state == gameState.Trick)
      {
        Challenges(false);
        Trick(true);
      }
      else if(_state == gameState.Map)
      {
        Challenges(false);
        Map(true);
      }
      else if(_state == gameState.GameOver)
      {
        Challenges(false);
        GameOver(true);
      }
    }
    
    yield return null;



  }
  /// <summary>
  /// Entering the main menu resets GameState.Instance.board and shows the deck. Leaving it only
  /// hides the menu and the currency bar.
  /// </summary>
  public void MainMenu(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.MainMenu);
      GameState.Instance.board.Reset();
      UIDeck.GetComponent<UIDeck>().Show();
    }

    UIMainMenu.SetActive(_enabled);
    UICurrency.SetActive(_enabled);
  }
  /// <summary>
  /// Turns the currency bar off even on enable, so a run shows no currency. The environment audio
  /// plays only when soundOn is set, but disabling pauses it unconditionally. Both UIGame and
  /// UIGameWorld follow _enabled.
  /// </summary>
  public void Game(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Game);
      UIDeck.GetComponent<UIDeck>().Hide();
      UICurrency.SetActive(false);

      // Change background music
      if(GameState.Instance.soundOn)
      GameState.Instance.environment.GetComponent<AudioSource>().Play();
    }
    else
    {
      GameState.Instance.environment.GetComponent<AudioSource>().Pause();
    }
    UIGame.SetActive(_enabled);    
    UIGameWorld.SetActive(_enabled);
  }

  /// <summary>
  /// UIGameOver.Show is called only after the panel has been activated by the SetActive above.
  /// </summary>
  public void GameOver(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.GameOver);
      UIDeck.GetComponent<UIDeck>().Show();

       // Change background music
      if(GameState.Instance.soundOn)
      GameState.Instance.environment.GetComponent<AudioSource>().Play();
    }
    else
    {
      GameState.Instance.environment.GetComponent<AudioSource>().Pause();
    }

    UIGameOver.SetActive(_enabled);
    UICurrency.SetActive(_enabled);

    if(_enabled)
    UIGameOver.GetComponent<UIGameOver>().Show();
    
  }

  /// <summary>
  /// Character, Trick, Board and Map share one shape: enabling reports the state and shows the
  /// deck, and the currency bar follows _enabled.
  /// </summary>
  public void Character(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Character);
      UIDeck.GetComponent<UIDeck>().Show();
    }
    UICurrency.SetActive(_enabled);
    UICharacter.SetActive(_enabled);
  }

  public void Trick(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Trick);
      UIDeck.GetComponent<UIDeck>().Show();
    }
    UITrick.SetActive(_enabled);
    UICurrency.SetActive(_enabled);
  }

  public void Board(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Board);
      UIDeck.GetComponent<UIDeck>().Show();
    }
    UICurrency.SetActive(_enabled);
    UIBoard.SetActive(_enabled);
  }

  public void Map(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Map);
      UIDeck.GetComponent<UIDeck>().Show();
    }
    UIMap.SetActive(_enabled);
    UICurrency.SetActive(_enabled);
  }

  /// <summary>
  /// Hides the deck but keeps the currency bar with the panel. UIVending.Show runs only once the
  /// panel is active.
  /// </summary>
  public void Vending(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Vending);
      UIDeck.GetComponent<UIDeck>().Hide();
    }
    UIVending.SetActive(_enabled);
    UICurrency.SetActive(_enabled);

    if(_enabled)
    UIVending.GetComponent<UIVending>().Show();
  }

  /// <summary>
  /// Store, Settings, Other, Language, SaveMe and Pinata set UICurrency to false for both values of
  /// _enabled. The screen entered next decides whether the bar returns.
  /// </summary>
  public void Store(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Store);
      UIDeck.GetComponent<UIDeck>().Hide();;
    }
    
    UIStore.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  public void Settings(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Settings);
      UIDeck.GetComponent<UIDeck>().Hide();
    }
    
    UISettings.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  /// <summary>
  /// Other and Language leave the deck as it is and call their panel's Show before the panel is
  /// activated below.
  /// </summary>
  public void Other(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Other);
      UIOther.GetComponent<UIOther>().Show();
    }
    
    UIOther.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  public void Language(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Language);
      UILanguage.GetComponent<UILanguage>().Show();
    }
    
    UILanguage.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  /// <summary>
  /// SaveMe and Pinata open through their UIDialogue and handle the environment audio the same way
  /// Game does.
  /// </summary>
  public void SaveMe(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.SaveMe);
      UISaveMe.GetComponent<UIDialogue>().Show();

      // Change background music
      if(GameState.Instance.soundOn)
        GameState.Instance.environment.GetComponent<AudioSource>().Play();
    }
    else
    {
      GameState.Instance.environment.GetComponent<AudioSource>().Pause();
    }
    UISaveMe.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  public void Pinata(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Pinata);
      UIDeck.GetComponent<UIDeck>().Hide();
      UIPinata.GetComponent<UIDialogue>().Show();

      // Change background music
      if(GameState.Instance.soundOn)
        GameState.Instance.environment.GetComponent<AudioSource>().Play();
    }
    else
    {
      GameState.Instance.environment.GetComponent<AudioSource>().Pause();
    }
    UIPinata.SetActive(_enabled);
    UICurrency.SetActive(false);
  }

  /// <summary>
  /// Hides the deck while keeping the currency bar, and calls UIChallenges.Show only after the
  /// panel is active.
  /// </summary>
  public void Challenges(bool _enabled)
  {
    if(_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Challenges);
      UIDeck.GetComponent<UIDeck>().Hide();
    }
    
    UIChallenges.SetActive(_enabled);
    UICurrency.SetActive(_enabled);

    if(_enabled)
    UIChallenges.GetComponent<UIChallenges>().Show();
  }
  /// <summary>
  /// The label is rebuilt on each call from currentAdValue. A value of 50 shows "+50".
  /// </summary>
  public void ShowNotEnoughCoinsDialogue()
  {
    notEnoughCoinsAdValueText.text = "+" + GameState.Instance.currentAdValue;
    UINotEnoughCoins.GetComponent<UIDialogue>().Show();
  }

  public void ShowNotEnoughGemsDialogue()
  {
    UINotEnoughGems.GetComponent<UIDialogue>().Show();
  }

  public void ShowHelpPointsDialogue()
  {
    UIHelpPoints.GetComponent<UIDialogue>().Show();
  }

  public void ShowHelpPinataDialogue()
  {
    UIHelpPinata.GetComponent<UIDialogue>().Show();
  }

  public void ShowHelpChallengesDialogue()
  {
    UIHelpChallenges.GetComponent<UIDialogue>().Show();
  }
  /// <summary>
  /// Does nothing until GameState.Instance.packInitialised is true.
  /// </summary>
  public void ShowPackDialogue()
  {
    if(GameState.Instance.packInitialised)
    UIPack.GetComponent<UIDialogue>().Show();
  }

  public void ShowGCPopupDialogue()
  {
    UIGCPopup.GetComponent<UIDialogue>().Show();
  }

  /// <summary>
  /// This and the finished variant show the same notification panel, each with its own clip.
  /// </summary>
  public void ShowPerformanceBoostNotification()
  {
    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_statBoost_engaged, transform.position, pitchVariance.None);
    
    UIBoostNotification.GetComponent<UINotification>().Show();
  }

  public void ShowPerformanceBoostFinishedNotification()
  {
    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_statBoost_ended, transform.position, pitchVariance.None);
    
    UIBoostNotification.GetComponent<UINotification>().Show();
  }

  public void ShowTrainingFinishedNotification(string _term, string _value)
  {
    // The term is set before the value is passed under the name VALUE to
    // GameState.SetLocalisedValue. That way the value is applied to the text of the new term.
    trainingNotificationText.GetComponent<Localize>().SetTerm(_term);
    GameState.SetLocalisedValue(trainingNotificationText,"VALUE",_value);
    UITrainingNotification.GetComponent<UINotification>().Show();
  }

  public void ShowPinataNotification()
  {
    UIPinataNotification.GetComponent<UINotification>().Show();
  }

  public void ShowChallengeFinishedNotification(string _term, string _value)
  {
    challengeNotificationText.GetComponent<Localize>().SetTerm(_term);
    GameState.SetLocalisedValue(challengeNotificationText,"VALUE",_value);
    UIChallengeNotification.GetComponent<UINotification>().Show();
  }
  /// <summary>
  /// The context is stored on the UIGDPR component before the dialogue opens, so it is already in
  /// place when shown.
  /// </summary>
  public void ShowGDPRDialogue(string _context)
  {
    UIGDPR.GetComponent<UIGDPR>().context = _context;
    UIGDPR.GetComponent<UIDialogue>().Show();
  }

  /// <summary>
  /// Opening goes through UIPurchase.Show with the header, info text and OK-button flag. Closing,
  /// in HidePurchaseDialogue, goes through the UIDialogue on the same object.
  /// </summary>
  public void ShowPurchaseDialogue(string _header, string _info, bool _okButton)
  {
    UIPurchase.GetComponent<UIPurchase>().Show(_header, _info, _okButton);
  }
  public void ShowRateUsDialogue()
  {
    // show rate us if all conditions are met

    // play at least 10 games
    // win at least 1 prize

    // at least 2 games since the last interstitial

    bool show = true;

    // The span is ratingDate minus now, so it is positive while ratingDate lies in the future. A
    // date one hour ahead gives 3600 seconds and blocks the dialogue, and once the date has passed
    // the span is negative.
    TimeSpan elapsed = GameState.Instance.ratingDate - DateTime.UtcNow;

    // The dialogue needs all of these: not yet rated, at least 10 games, at least one prize,
    // ratingDate reached, fewer than 3 dismissals, and not already shown. For example, 12 games, 1
    // prize and 2 dismissals pass this test.
    if(GameState.Instance.rated || GameState.Instance.gamesPlayed < 10 || GameState.Instance.prizesWonCount < 1 || ((elapsed.TotalSeconds) > 0) || GameState.Instance.ratingDismissedCount >= 3 || GameState.Instance.ratingShown)
    {
      show = false;
    }

    // Continuing that example, a player with only 1 game since the last interstitial is still
    // refused here.
    if(GameState.Instance.gamesSinceLastInterstitital < 2)
      show = false;

    if(show)
    {
      // Init runs before the dialogue opens.
      UIRateUs.GetComponent<UIRateUs>().Init();
      UIRateUs.GetComponent<UIDialogue>().Show();
    }

  }

  public void ShowWhatsAppShareDialogue()
  {
    // show share if all conditions are met

    // already rated
    // play at least 10 games
    // win at least 1 prize
    // WhatsApp installed

    

    bool show = true;

    // Same date test as the rating dialogue, but against sharingDate.
    TimeSpan elapsed = GameState.Instance.sharingDate - DateTime.UtcNow;
    
    // Unlike the rating dialogue, this one requires rated to be true and shared to be false. The
    // game, prize, dismissal and already-shown limits match the rating checks.
    if(!GameState.Instance.rated || GameState.Instance.shared || GameState.Instance.gamesPlayed < 10 || GameState.Instance.prizesWonCount < 1 || ((elapsed.TotalSeconds) > 0) || GameState.Instance.sharingDismissedCount >= 3 || GameState.Instance.sharingShown)
    {
      show = false;
    }

    // The share dialogue also requires GameState.IsWhatsAppInstalled. There is no
    // interstitial-count condition here.
    if(!GameState.IsWhatsAppInstalled)
      show = false;

    if(show)
    {
      UIShare.GetComponent<UIShare>().Init();
      UIShare.GetComponent<UIDialogue>().Show();
    }

    
   
  }
  public void HidePurchaseDialogue()
  {
    UIPurchase.GetComponent<UIDialogue>().Close();
  }
 
  /// <summary>
  /// Turns the currency bar off only when enabling. Disabling touches just UIDebug, and MainMenu is
  /// the only state that can reach Debug.
  /// </summary>
  public void DebugUI(bool _enabled)
  {
    if (_enabled)
    {
      GameState.Instance.ChangeGameState(gameState.Debug);
      UICurrency.SetActive(false);
    }
    UIDebug.SetActive(_enabled);
  }

  /// <summary>
  /// Plays the tap sound only when _up is true, so a press-and-release pair sounds once, with mild
  /// pitch variation.
  /// </summary>
  public void PlayButtonSfx(bool _up)
  {
    if(_up)
      SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton, transform.position, pitchVariance.Mild);
  }  	
  public void PlayButtonBack()
  {
    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_tapButton_back, transform.position, pitchVariance.Mild);
  }
  /// <summary>
  /// This parameterless overload has an empty body. Screen switching to settings goes through
  /// Settings(bool).
  /// </summary>
  public void Settings ()
  {
  }
}
