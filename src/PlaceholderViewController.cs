/*
 * View controller whose view is a PlaceholderView built from the same arguments; ActualType and
 * ActualObject are read back through that view.
 */
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design
{
	public class PlaceholderViewController : UIViewController, IPlaceholder
	{
		public PlaceholderViewController (string text, PlaceholderStyle style, Type actualType = null, object actualObject = null)
		{
			View = new PlaceholderView (text, style, actualType, actualObject);
		}

		public PlaceholderViewController (string text, string subtext, PlaceholderStyle style, Type actualType = null, object actualObject = null)
		{
			View = new PlaceholderView (text, subtext, style, actualType, actualObject);
		}

		/// <summary>
		/// Casts View, so View must remain a PlaceholderView or these getters throw
		/// InvalidCastException.
		/// </summary>
		public Type ActualType {
			get { return ((PlaceholderView)View).ActualType; }
		}

		public object ActualObject {
			get { return ((PlaceholderView)View).ActualObject; }
		}

		public override string ToString ()
		{
			// Embeds the view's own ToString, which carries its style, type and label texts.
			return string.Format ("[PlaceholderViewController: ActualType={0}: {1}]", ActualType, View);
		}
	}
}
