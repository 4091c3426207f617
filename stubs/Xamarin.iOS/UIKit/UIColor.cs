// Stand-in for UIKit's UIColor (the iOS platform cannot run here): a CGColor, plus the name of system colours.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UIColor : NSObject
	{
		CGColor color;
		string systemName;

		protected internal UIColor (IntPtr handle) : base (handle)
		{
		}

		public UIColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) : this (new CGColor (CGColorSpace.CreateDeviceRGB (), new [] { red, green, blue, alpha }))
		{
		}

		UIColor (CGColor color, string systemName = null)
		{
			this.color = color;
			this.systemName = systemName;
		}

		public CGColor CGColor => color;

		public static UIColor FromRGBA (nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor (red, green, blue, alpha);
		public static UIColor FromRGB (nfloat red, nfloat green, nfloat blue) => new UIColor (red, green, blue, 1);

		public static UIColor FromWhiteAlpha (nfloat white, nfloat alpha)
		{
			return new UIColor (new CGColor (CGColorSpace.CreateDeviceGray (), new [] { white, alpha }));
		}

		public static UIColor FromCGColor (CGColor color) => new UIColor (color);

		// Red, green, blue and alpha in 0..1 (approximate for pattern colours).
		public void GetRGBA (out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
		{
			var c = color.ToRgba ();
			red = (nfloat) c [0];
			green = (nfloat) c [1];
			blue = (nfloat) c [2];
			alpha = (nfloat) c [3];
		}

		public void SetFill () => UIGraphics.GetCurrentContext ()?.SetFillColor (color);
		public void SetStroke () => UIGraphics.GetCurrentContext ()?.SetStrokeColor (color);

		public void SetColor ()
		{
			SetFill ();
			SetStroke ();
		}

		// The private selector naming the system colour this is, or nil.
		[Export ("_systemColorName")]
		internal NSString SystemColorName () => systemName == null ? null : new NSString (systemName);

		static UIColor black, darkGray, lightGray, white, gray, red, green, blue, cyan, yellow, magenta, orange, purple, brown, clear;
		static UIColor darkText, lightText, groupTableViewBackground, tableCellGroupedBackground, scrollViewTexturedBackground, viewFlipsideBackground, underPageBackground, tableCellBlueText, tableSelection;

		static UIColor Mono (ref UIColor cache, string name, float white, float alpha = 1)
		{
			return cache ??= new UIColor (new CGColor (CGColorSpace.CreateDeviceGray (), new nfloat [] { white, alpha }), name);
		}

		static UIColor Rgb (ref UIColor cache, string name, float r, float g, float b)
		{
			return cache ??= new UIColor (new CGColor (CGColorSpace.CreateDeviceRGB (), new nfloat [] { r, g, b, 1 }), name);
		}

		// A pattern image on iOS: no readable components, known by its name.
		static UIColor Pattern (ref UIColor cache, string name, float r, float g, float b)
		{
			return cache ??= new UIColor (new CGColor (r, g, b), name);
		}

		// System colours answer their class selectors, so a colour name can be sent to the UIColor class.
		public static UIColor Black { [Export ("blackColor")] get => Mono (ref black, "blackColor", 0); }
		public static UIColor DarkGray { [Export ("darkGrayColor")] get => Mono (ref darkGray, "darkGrayColor", 1 / 3f); }
		public static UIColor LightGray { [Export ("lightGrayColor")] get => Mono (ref lightGray, "lightGrayColor", 2 / 3f); }
		public static UIColor White { [Export ("whiteColor")] get => Mono (ref white, "whiteColor", 1); }
		public static UIColor Clear { [Export ("clearColor")] get => Mono (ref clear, "clearColor", 0, 0); }
		public static UIColor DarkTextColor { [Export ("darkTextColor")] get => Mono (ref darkText, "darkTextColor", 0); }
		public static UIColor LightTextColor { [Export ("lightTextColor")] get => Mono (ref lightText, "lightTextColor", 1, 0.6f); }
		public static UIColor GroupTableViewBackgroundColor { [Export ("groupTableViewBackgroundColor")] get => Rgb (ref groupTableViewBackground, "groupTableViewBackgroundColor", 0.937f, 0.937f, 0.957f); }
		/// <summary>
		/// Gray through Brown and the three pattern colours below are internal in this stub, while
		/// UIKit's bindings expose them as public properties.
		/// </summary>
		internal static UIColor Gray { [Export ("grayColor")] get => Mono (ref gray, "grayColor", 0.5f); }
		internal static UIColor Red { [Export ("redColor")] get => Rgb (ref red, "redColor", 1, 0, 0); }
		internal static UIColor Green { [Export ("greenColor")] get => Rgb (ref green, "greenColor", 0, 1, 0); }
		internal static UIColor Blue { [Export ("blueColor")] get => Rgb (ref blue, "blueColor", 0, 0, 1); }
		internal static UIColor Cyan { [Export ("cyanColor")] get => Rgb (ref cyan, "cyanColor", 0, 1, 1); }
		internal static UIColor Yellow { [Export ("yellowColor")] get => Rgb (ref yellow, "yellowColor", 1, 1, 0); }
		internal static UIColor Magenta { [Export ("magentaColor")] get => Rgb (ref magenta, "magentaColor", 1, 0, 1); }
		internal static UIColor Orange { [Export ("orangeColor")] get => Rgb (ref orange, "orangeColor", 1, 0.5f, 0); }
		internal static UIColor Purple { [Export ("purpleColor")] get => Rgb (ref purple, "purpleColor", 0.5f, 0, 0.5f); }
		internal static UIColor Brown { [Export ("brownColor")] get => Rgb (ref brown, "brownColor", 0.6f, 0.4f, 0.2f); }
		internal static UIColor TableCellGroupedBackgroundColor { [Export ("tableCellGroupedBackgroundColor")] get => Mono (ref tableCellGroupedBackground, "tableCellGroupedBackgroundColor", 1); }
		internal static UIColor TableCellBlueTextColor { [Export ("tableCellBlueTextColor")] get => Rgb (ref tableCellBlueText, "tableCellBlueTextColor", 0.22f, 0.33f, 0.53f); }
		internal static UIColor TableSelectionColor { [Export ("tableSelectionColor")] get => Rgb (ref tableSelection, "tableSelectionColor", 0.85f, 0.85f, 0.85f); }
		internal static UIColor ScrollViewTexturedBackgroundColor { [Export ("scrollViewTexturedBackgroundColor")] get => Pattern (ref scrollViewTexturedBackground, "scrollViewTexturedBackgroundColor", 0.43f, 0.44f, 0.47f); }
		internal static UIColor ViewFlipsideBackgroundColor { [Export ("viewFlipsideBackgroundColor")] get => Pattern (ref viewFlipsideBackground, "viewFlipsideBackgroundColor", 0.09f, 0.09f, 0.11f); }
		internal static UIColor UnderPageBackgroundColor { [Export ("underPageBackgroundColor")] get => Pattern (ref underPageBackground, "underPageBackgroundColor", 0.44f, 0.47f, 0.51f); }
	}
}
