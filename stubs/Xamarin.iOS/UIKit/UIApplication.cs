// Stand-in for UIKit's UIApplication (the iOS platform cannot run here): the shared application, its key window and the main entry point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

		// A class of the loaded assemblies (the entry assembly first) by its registered name, its name or its full name.
		static Type FindClass (string name, Type baseType)
		{
			var assemblies = new [] { Assembly.GetEntryAssembly () }.Concat (AppDomain.CurrentDomain.GetAssemblies ()).Where (a => a != null).Distinct ();
			foreach (var assembly in assemblies) {
				Type [] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (var type in types) {
					if (type == null || type.IsAbstract || !baseType.IsAssignableFrom (type))
						continue;
					var register = type.GetCustomAttribute<RegisterAttribute> (false);
					if ((register?.Name ?? type.Name) == name || type.FullName == name)
						return type;
				}
			}
			throw new InvalidOperationException (string.Format ("Unable to instantiate the UIApplication {0} instance. No class named {1} is loaded.", baseType == typeof (UIApplication) ? "principal class" : "delegate", name));
		}
	}
}
