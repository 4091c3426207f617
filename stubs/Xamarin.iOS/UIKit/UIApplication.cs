// Stand-in for UIKit's UIApplication (the iOS platform cannot run here): the shared application, its key window and the main entry point.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public class UIApplication : UIResponder
	{
		static UIApplication shared;
		static readonly object sharedLock = new object ();
		UIWindow statusBarWindow;

		protected UIApplication ()
		{
		}

		protected internal UIApplication (IntPtr handle) : base (handle)
		{
		}

		public static UIApplication SharedApplication {
			get {
				lock (sharedLock)
					return shared ??= new UIApplication ();
			}
		}

		public UIApplicationDelegate Delegate { get; set; }

		// Set by UIWindow.MakeKeyAndVisible.
		public UIWindow KeyWindow { get; internal set; }

		// The status bar is 20 points high across the screen.
		public CGRect StatusBarFrame => new CGRect (0, 0, UIScreen.MainScreen.Bounds.Width, 20);

		// The private selector giving the window the status bar is drawn in (transparent here).
		[Export ("statusBarWindow")]
		internal UIWindow GetStatusBarWindow () => statusBarWindow ??= new UIWindow (StatusBarFrame);

		// Creates the application (principal class or UIApplication) and the delegate class registered under delegateClassName,
		// then makes the calling thread the main loop: FinishedLaunching runs first, then whatever is queued, until the process ends.
		public static void Main (string [] args, string principalClassName, string delegateClassName)
		{
			UIApplication app;
			lock (sharedLock) {
				app = principalClassName == null ? shared ?? new UIApplication () : (UIApplication) Activator.CreateInstance (FindClass (principalClassName, typeof (UIApplication)), true);
				shared = app;
			}
			UIApplicationDelegate appDelegate = null;
			if (delegateClassName != null)
				app.Delegate = appDelegate = (UIApplicationDelegate) Activator.CreateInstance (FindClass (delegateClassName, typeof (UIApplicationDelegate)), true);
			MainLoop.Run (() => appDelegate?.FinishedLaunching (app, null));
		}

		// The class registered under the name (as the runtime finds classes), which must be a concrete baseType.
		static Type FindClass (string name, Type baseType)
		{
			var type = Class.Get (new Class (name).Handle)?.Type;
			if (type == null || type.IsAbstract || !baseType.IsAssignableFrom (type))
				throw new InvalidOperationException (string.Format ("Unable to instantiate the UIApplication {0} instance. No class named {1} is loaded.", baseType == typeof (UIApplication) ? "principal class" : "delegate", name));
			return type;
		}
	}
}
