/*
 * Converts a UIColor to and from "#"-prefixed hex ARGB or a system colour name. Black stands in
 * for null, empty or unparseable input.
 */
using CoreGraphics;
using Foundation;
using System;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class UIColorConverter : BaseUIKitTypeConverter
	{
		private static readonly UIColor DefaultColor = UIColor.Black;

		public UIColorConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return StringToColor (value as string);
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ColorToString (value as UIColor, false);
		}

		public static string ColorToString (UIColor color, bool forceAlpha = false)
		{
			if (color == null)
				return ColorToString (DefaultColor);

			// Colours whose RGBA can be read become hex; the others fall back to their system
			// colour name.
			if (color.CanGetRGBA ()) {

				nfloat red, green, blue, alpha;
				color.GetRGBA (out red, out green, out blue, out alpha);

				// Components in 0..1 are scaled to 0..255 and truncated, so 0.5 becomes 127.
				byte r = (byte)(255f * red);
				byte g = (byte)(255f * green);
				byte b = (byte)(255f * blue);
				byte a = (byte)(255f * alpha);
				int argb = (a << 24) + (r << 16) + (g << 8) + b;

				// Colours that are not opaque keep their alpha digits, so a transparent colour is not
				// read back as opaque; x6 still prints all set bits, so an opaque one has eight too.
				if (a < 255 || forceAlpha)
					return "#" + argb.ToString ("x8");
				return "#" + argb.ToString ("x6");
			}
			return color.GetSystemColorName ();
		}

		public static UIColor StringToColor (string scolor)
		{
			if (string.IsNullOrEmpty (scolor))
				return DefaultColor;

			var systemColor = scolor.GetSystemColor ();
			if (systemColor != null)
				return systemColor;

			if (scolor.StartsWith ("#"))
				scolor = scolor.Substring (1);
			uint hex;
			// Input too long for a uint, or with non-hex characters, gives black.
			if (!uint.TryParse (scolor, System.Globalization.NumberStyles.HexNumber, null, out hex))
				return DefaultColor;

			// Six digits carry no alpha, so full opacity is added: "#ff0000" becomes 0xFFFF0000,
			// giving red 1, green 0, blue 0 and alpha 1. Eight digits such as "80ff0000" keep an
			// alpha of 128/255.
			if (scolor.Length == 6)
				hex = hex | 0xFF000000;

			return UIColor.FromRGBA (
				(hex >> 16 & 0x0ff) / 255f,
				(hex >> 8 & 0x0ff) / 255f,
				(hex >> 0 & 0x0ff) / 255f,
				(hex >> 24 & 0x0ff) / 255f
			);
		}
	}
}
