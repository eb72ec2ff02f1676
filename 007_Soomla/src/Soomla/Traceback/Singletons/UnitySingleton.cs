namespace Soomla.Traceback.Singletons
{
	/// <summary>
	/// Common base of the Traceback singletons; adds no members to BaseBehaviour.
	/// </summary>
	public abstract class UnitySingleton : BaseBehaviour {

	}
}
