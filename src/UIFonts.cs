/*
 * Exposes UIKit's standard font sizes as static properties that forward directly to the matching
 * UIFont values.
 */
using System;
using UIKit;

namespace MonoTouch.Design
{
	public static class UIFonts
	{
		public static nfloat ButtonFontSize {
			get { return UIFont.ButtonFontSize; }
		}
		
		public static nfloat LabelFontSize {
			get { return UIFont.LabelFontSize; }
		}
		
		public static nfloat SmallSystemFontSize {
			get { return UIFont.SmallSystemFontSize; }
		}
		
		public static nfloat SystemFontSize {
			get { return UIFont.SystemFontSize; }
		}
	}
}
