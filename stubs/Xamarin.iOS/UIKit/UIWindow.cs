// Stand-in for UIKit's UIWindow (the iOS platform cannot run here): a view that holds the root controller's view.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("UIWindow")]
	public class UIWindow : UIView
	{
		static readonly List<WeakReference<UIWindow>> windows = new List<WeakReference<UIWindow>> ();

		UIViewController rootViewController;

		public UIWindow ()
		{
			Track ();
		}

		public UIWindow (CGRect frame) : base (frame)
		{
			Track ();
		}

		protected internal UIWindow (IntPtr handle) : base (handle)
		{
			Track ();
		}

		// The windows that are gone are dropped as new ones come.
		void Track ()
		{
			lock (windows) {
				windows.RemoveAll (w => !w.TryGetTarget (out _));
				windows.Add (new WeakReference<UIWindow> (this));
			}
		}

		/// <summary>
		/// Setting the root controller loads its view and puts it in the window in place of the previous root's view.
		/// </summary>
		public UIViewController RootViewController {
			get { return rootViewController; }
			set {
				if (rootViewController == value)
					return;
				var previous = rootViewController;
				rootViewController = value;
				if (previous != null && previous.IsViewLoaded && previous.View.Superview == this)
					previous.View.RemoveFromSuperview ();
				var view = value?.View;
				if (view != null)
					AddSubview (view);
			}
		}

		public void MakeKeyAndVisible ()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			Hidden = false;
		}

		[Export ("allWindowsIncludingInternalWindows:onlyVisibleWindows:")]
		internal static NSArray AllWindows (bool includeInternalWindows, bool onlyVisibleWindows)
		{
			var live = new List<UIWindow> ();
			lock (windows) {
				foreach (var reference in windows) {
					if (reference.TryGetTarget (out var window) && (!onlyVisibleWindows || !window.Hidden))
						live.Add (window);
				}
			}
			return NSArray.FromNSObjects (live.ToArray ());
		}
	}
}
