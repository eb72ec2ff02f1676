/// <summary>
/// Enumerates six prize kinds; Skateboard is zero, so it is the default value.
/// </summary>
public enum prizeType {
	Skateboard,
	Character,
	Trick,
	Location,
	Coins,
	Gems
}
