/// <summary>
/// Enumerates eight ad kinds; None is last, so the default value is Coins, not None.
/// </summary>
public enum adType {
	Coins,
	BoostPerformance,
	SaveMe,
	DoubleUp, 
	FinishTraining, 
	FinishUpgrade,
	SkipChallenge,
	None
}
