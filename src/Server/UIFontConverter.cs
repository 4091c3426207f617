/*
 * Reads fonts from text such as "Helvetica Bold 17pt" and writes them as a fontDescription XML
 * element. The element holds the name, point size and family, plus a type for the system fonts.
 */
using CoreGraphics;
using Foundation;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class UIFontConverter : BaseUIKitTypeConverter
	{
		/// <summary>
		/// System, bold system and italic system fonts at the system size, used only to recognise
		/// those fonts when writing.
		/// </summary>
		private UIFont systemFont = UIFont.SystemFontOfSize (UIFonts.SystemFontSize);
		private UIFont boldSystemFont = UIFont.BoldSystemFontOfSize (UIFonts.SystemFontSize);
		private UIFont italicSystemFont = UIFont.ItalicSystemFontOfSize (UIFonts.SystemFontSize);

		public UIFontConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var str = value as string;
			if (str == null)
				return base.ConvertFrom (context, culture, value);
			str = str.Trim ();
			if (string.IsNullOrEmpty (str))
				return UIFont.SystemFontOfSize (UIFonts.SystemFontSize);

			string name = str;
			int lastSpace = str.LastIndexOf (' ');
			var suffix = "pt";
			// Text that does not end in "pt", or has no space, is treated as a whole font name at
			// the system size. UIFont.FromName returns null for an unknown name.
			if (!name.EndsWith (suffix) || lastSpace == -1)
				return UIFont.FromName (FormatFontName (name), UIFonts.SystemFontSize);

			// For "Helvetica Bold 17pt" the name part becomes "Helvetica-Bold" and the size part
			// "17". A size that reads as 0 falls back to the system size.
			name = FormatFontName (str.Substring (0, lastSpace));

			var size = str.Substring (lastSpace + 1);

			if (size.EndsWith (suffix))
				size = size.Substring (0, size.Length - suffix.Length);
			nfloat pointSize = size.ToDesignerFloat ();
			if (pointSize == 0f)
				pointSize = UIFonts.SystemFontSize;
			return UIFont.FromName (name, pointSize);
		}

		/// <summary>
		/// Only the first matching suffix, checked in the order Regular, Italic, Bold, is
		/// rewritten.
		/// </summary>
		string FormatFontName (string name)
		{
			string suffix = " Regular";
			if (name.EndsWith (suffix))
				return name.Substring (0, name.Length - suffix.Length);

			suffix = " Italic";
			if (name.EndsWith (suffix))
				return name.Substring (0, name.Length - suffix.Length) + "-Italic";

			suffix = " Bold";
			if (name.EndsWith (suffix))
				return name.Substring (0, name.Length - suffix.Length) + "-Bold";

			return name;
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var font = value as UIFont ?? systemFont;
			string type = null;
			// Matching ignores point size, so a system font at any size is typed "system". With no
			// match, type stays null and SetAttributeValue adds no type attribute.
			if (font.FamilyName == systemFont.FamilyName && font.Name == systemFont.Name)
				type = "system";
			else if (font.FamilyName == boldSystemFont.FamilyName && font.Name == boldSystemFont.Name)
				type = "boldSystem";
			else if (font.FamilyName == italicSystemFont.FamilyName && font.Name == italicSystemFont.Name)
				type = "italicSystem";

			var el = new XElement ("fontDescription", new object [] {
				new XAttribute ("name", font.Name),
				new XAttribute ("pointSize", ((float)font.PointSize).ToDesignerString ()),
				new XAttribute ("family", font.FamilyName),
			});

			el.SetAttributeValue ("type", type);
			return el.ToString ();
		}
	}
}
