// Stand-in for UIKit's UIApplicationDelegate (the iOS platform cannot run here): the overridable launch members.
using System;
using Foundation;

namespace UIKit
{
	public class UIApplicationDelegate : NSObject
	{
		public UIApplicationDelegate ()
		{
		}

		protected internal UIApplicationDelegate (IntPtr handle) : base (handle)
		{
		}

		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions) => true;

		public virtual UIWindow Window { get; set; }
	}
}
