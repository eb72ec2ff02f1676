/*
 * Abstract subclass of UnitySingleton that declares no members of its own.
 */
namespace Soomla.Traceback.Singletons
{
	public abstract class CodeGeneratedSingleton : UnitySingleton {
		
	}
}
