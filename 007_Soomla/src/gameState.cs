/// <summary>
/// Enumerates seventeen game states; None is first, so it is the default value.
/// </summary>
public enum gameState {
	None,
	Debug,
	Game,
	GameOver,
	MainMenu,
	Character,
	Trick,
	Board,
	Vending,
	Map,
	Store,
	Settings,
	Other,
	SaveMe,
	Pinata,
	Challenges,
	Language
}
