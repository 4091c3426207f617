// Stand-in for UIKit's UIScreen (the iOS platform cannot run here): the simulated iPhone screen, 375×667 points at scale 2.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UIScreen : NSObject
	{
		static readonly Lazy<UIScreen> main = new Lazy<UIScreen> (() => new UIScreen ());

		UIScreen ()
		{
		}

		protected internal UIScreen (IntPtr handle) : base (handle)
		{
		}

		public static UIScreen MainScreen => main.Value;

		public CGRect Bounds => new CGRect (0, 0, 375, 667);

		public nfloat Scale => 2;

		// What the screen shows (the key window's hierarchy), for _UICreateScreenUIImage.
		internal UIImage Capture ()
		{
			UIGraphics.BeginImageContextWithOptions (Bounds.Size, true, Scale);
			try {
				UIApplication.SharedApplication.KeyWindow?.DrawViewHierarchy (Bounds, false);
				return UIGraphics.GetImageFromCurrentImageContext ();
			} finally {
				UIGraphics.EndImageContext ();
			}
		}
	}
}
