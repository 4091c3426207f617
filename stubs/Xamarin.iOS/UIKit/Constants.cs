// Stand-in for UIKit's Constants (the iOS platform cannot run here): the library path, which the stand-in resolves to its native forwarder.
namespace UIKit
{
	public static class Constants
	{
		public const string UIKitLibrary = "/System/Library/Frameworks/UIKit.framework/UIKit";
	}
}
