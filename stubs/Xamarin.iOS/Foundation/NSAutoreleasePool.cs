// Stand-in for Foundation's NSAutoreleasePool (the iOS platform cannot run here): the garbage collector frees objects, so a pool only marks a scope.
namespace Foundation
{
	[Register ("NSAutoreleasePool", true)]
	public class NSAutoreleasePool : NSObject
	{
		public NSAutoreleasePool ()
		{
		}
	}
}
