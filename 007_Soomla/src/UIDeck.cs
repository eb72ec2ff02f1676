/*
 * Shows a bottom tab deck that slides up into view and highlights the tab for the current game
 * state. Show parks the deck at y = -200, activates it, and picks currentTab and each button's
 * sprite from GameState.currentGameState: index 1 for the matching tab, 0 for the rest. Update
 * then moves the deck up. Only once the deck has reached y = 50 does Update grow the selected
 * tab's icon toward selectedScale and shrink the others back to unselectedScale. Hide moves the
 * deck back down and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MU.Goliath;
using Soomla.Store;


public class UIDeck : MonoBehaviour
{
	public GameObject deck;
	/// <summary>
	/// Set by Show and cleared by Hide; while it is false, Update does nothing, so neither the
	/// slide nor the icon scaling runs.
	/// </summary>
	bool shown;
	public Button buttonHome;
	public Button buttonMap;
	public Button buttonCharacters;
	public Button buttonBoards;
	public Button buttonTricks;

	public Sprite[] imageHomeSprites;
	public Sprite[] imageMapSprites;
	public Sprite[] imageCharactersSprites;
	public Sprite[] imageBoardsSprites;
	public Sprite[] imageTrickSprites;

	public Image imageHome;
	public Image imageMap;
	public Image imageCharacters;
	public Image imageBoards;
	public Image imageTricks;

	/// <summary>
	/// Index of the highlighted tab: 0 home, 1 map, 2 characters, 3 boards, 4 tricks. It is -1
	/// until Show first matches a state, and it keeps its old value when the state matches none of
	/// the five.
	/// </summary>
	int currentTab = -1;

	float scaleHome = 1;
	float scaleMap = 1;
	float scaleCharacters = 1;
	float scaleBoards = 1;
	float scaleTricks = 1;
	float selectedScale = 1.1f;
	float unselectedScale = 1;

	void Start ()
	{

	}

	void Update ()
	{
		if (!shown) return;

		if (shown)
		{
			if (deck.GetComponent<RectTransform>().anchoredPosition.y < 50)
			{
				// The deck rises 1200 units per second; at 60 fps that is 20 units a frame, so the
				// 250-unit trip from -200 to 50 takes about 13 frames. The return holds back the
				// icon scaling until the deck has arrived.
				deck.GetComponent<RectTransform>().anchoredPosition+=new Vector2(0, 300*4* Time.deltaTime);
				return;
			}
			else
			{
				// Snaps exactly to 50 so an overshooting last step doesn't leave the deck too
				// high; this also sets x to 0.
				deck.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 50);
			}
		}

		// Each icon scale moves one unit per second, so going from 1 to 1.1 takes about 0.1 s; the
		// clamps below remove any overshoot from the last step.
		if (currentTab == 0)
		{
			if (scaleHome < selectedScale)
			{
				scaleHome += Time.deltaTime;
			}
		}
		else
		{
			if (scaleHome > unselectedScale)
			{
				scaleHome -= Time.deltaTime;
			}
		}

		if (currentTab == 1)
		{
			if (scaleMap < selectedScale)
			{
				scaleMap += Time.deltaTime;
			}
		}
		else
		{
			if (scaleMap > unselectedScale)
			{
				scaleMap -= Time.deltaTime;
			}
		}

		if (currentTab == 2)
		{
			if (scaleCharacters < selectedScale)
			{
				scaleCharacters += Time.deltaTime;
			}
		}
		else
		{
			if (scaleCharacters > unselectedScale)
			{
				scaleCharacters -= Time.deltaTime;
			}
		}

		if (currentTab == 3)
		{
			if (scaleBoards < selectedScale)
			{
				scaleBoards += Time.deltaTime;
			}
		}
		else
		{
			if (scaleBoards > unselectedScale)
			{
				scaleBoards -= Time.deltaTime;
			}
		}


		if (currentTab == 4)
		{
			if (scaleTricks < selectedScale)
			{
				scaleTricks += Time.deltaTime;
			}
		}
		else
		{
			if (scaleTricks > unselectedScale)
			{
				scaleTricks -= Time.deltaTime;
			}
		}


		scaleHome = Mathf.Clamp(scaleHome, unselectedScale, selectedScale); 
		scaleMap = Mathf.Clamp(scaleMap, unselectedScale, selectedScale); 
		scaleCharacters = Mathf.Clamp(scaleCharacters, unselectedScale, selectedScale); 
		scaleBoards = Mathf.Clamp(scaleBoards, unselectedScale, selectedScale); 
		scaleTricks = Mathf.Clamp(scaleTricks, unselectedScale, selectedScale); 


		imageHome.transform.localScale = new Vector3(scaleHome,scaleHome);
		imageMap.transform.localScale = new Vector3(scaleMap,scaleMap);
		imageCharacters.transform.localScale = new Vector3(scaleCharacters,scaleCharacters);
		imageBoards.transform.localScale = new Vector3(scaleBoards,scaleBoards);
		imageTricks.transform.localScale = new Vector3(scaleTricks,scaleTricks);
	}

	public void Show()
	{
		if (!shown)
		{
			deck.GetComponent<RectTransform>().anchoredPosition = new Vector3(deck.GetComponent<RectTransform>().anchoredPosition.x,-200);
			gameObject.SetActive(true);
		}
		shown = true;

		if (GameState.currentGameState == gameState.MainMenu)
		{
			currentTab = 0;
			buttonHome.image.sprite = imageHomeSprites[1];
		}
		else
		{
			buttonHome.image.sprite = imageHomeSprites[0];
		}

		if (GameState.currentGameState == gameState.Map)
		{
			currentTab = 1;
			buttonMap.image.sprite = imageMapSprites[1];
		}
		else
		{
			buttonMap.image.sprite = imageMapSprites[0];
		}

		if (GameState.currentGameState == gameState.Character)
		{
			currentTab = 2;
			buttonCharacters.image.sprite = imageCharactersSprites[1];
		}
		else
		{
			buttonCharacters.image.sprite = imageCharactersSprites[0];
		}


		if (GameState.currentGameState == gameState.Board)
		{
			currentTab = 3;
			buttonBoards.image.sprite = imageBoardsSprites[1];
		}
		else
		{
			buttonBoards.image.sprite = imageBoardsSprites[0];
		}


		if (GameState.currentGameState == gameState.Trick)
		{
			currentTab = 4;
			buttonTricks.image.sprite = imageTrickSprites[1];
		}
		else
		{
			buttonTricks.image.sprite = imageTrickSprites[0];
		}
	}

	public void Hide()
	{
		deck.GetComponent<RectTransform>().anchoredPosition = new Vector3(deck.GetComponent<RectTransform>().anchoredPosition.x,-200);
		shown = false;
		gameObject.SetActive(false);
	}

}
