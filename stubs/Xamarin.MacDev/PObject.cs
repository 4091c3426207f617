// Stand-in for Xamarin.MacDev's property-list objects (the library is not available here): only the names PObjectContainerEventArgs uses.
namespace Xamarin.MacDev
{
	public abstract class PObject
	{
	}

	public enum PObjectContainerAction
	{
		Added,
		Changed,
		Removed,
		Cleared,
	}
}
