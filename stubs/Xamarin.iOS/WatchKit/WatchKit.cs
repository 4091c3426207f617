// Stand-in for the WatchKit namespace (the iOS platform cannot run here): src only imports it, so it holds nothing usable.
namespace WatchKit
{
	internal static class WatchKitNamespace
	{
	}
}
