// Stand-in for UIKit's UIFont (the iOS platform cannot run here): names and sizes from a small built-in family list plus the fonts registered with CTFontManager.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreText;
using Foundation;

namespace UIKit
{
	public enum UIFontWeight
	{
		UltraLight, Thin, Light, Regular, Medium, Semibold, Bold, Heavy, Black,
	}

	public class UIFont : NSObject
	{
		const string SystemFamily = ".SF UI Text", SystemFace = ".SFUIText";

		// Families and their faces' PostScript names, the first face being the regular one.
		static readonly (string Family, string [] Faces) [] BuiltIn = {
			(SystemFamily, new [] { SystemFace, SystemFace + "-Italic" }.Concat (Enum.GetNames (typeof (UIFontWeight)).Where (w => w != "Regular").Select (w => SystemFace + "-" + w)).ToArray ()),
			("Arial", new [] { "ArialMT", "Arial-BoldMT", "Arial-ItalicMT", "Arial-BoldItalicMT" }),
			("Courier", new [] { "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique" }),
			("Courier New", new [] { "CourierNewPSMT", "CourierNewPS-BoldMT", "CourierNewPS-ItalicMT", "CourierNewPS-BoldItalicMT" }),
			("Georgia", new [] { "Georgia", "Georgia-Bold", "Georgia-Italic", "Georgia-BoldItalic" }),
			("Helvetica", new [] { "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique", "Helvetica-Light", "Helvetica-LightOblique" }),
			("Helvetica Neue", new [] { "HelveticaNeue", "HelveticaNeue-Bold", "HelveticaNeue-Italic", "HelveticaNeue-BoldItalic", "HelveticaNeue-Light", "HelveticaNeue-Medium", "HelveticaNeue-Thin", "HelveticaNeue-UltraLight" }),
			("Menlo", new [] { "Menlo-Regular", "Menlo-Bold", "Menlo-Italic", "Menlo-BoldItalic" }),
			("Times New Roman", new [] { "TimesNewRomanPSMT", "TimesNewRomanPS-BoldMT", "TimesNewRomanPS-ItalicMT", "TimesNewRomanPS-BoldItalicMT" }),
			("Verdana", new [] { "Verdana", "Verdana-Bold", "Verdana-Italic", "Verdana-BoldItalic" }),
		};

		protected internal UIFont (IntPtr handle) : base (handle)
		{
		}

		UIFont (string name, string family, nfloat size)
		{
			Name = name;
			FamilyName = family;
			PointSize = size;
		}

		public string Name { get; }
		public string FamilyName { get; }
		public nfloat PointSize { get; }

		public static nfloat SystemFontSize => 14;
		public static nfloat ButtonFontSize => 18;
		public static nfloat LabelFontSize => 17;
		public static nfloat SmallSystemFontSize => 12;

		public static UIFont SystemFontOfSize (nfloat size) => SystemFontOfSize (size, UIFontWeight.Regular);

		public static UIFont SystemFontOfSize (nfloat size, UIFontWeight weight)
		{
			// The Text face is kept at every size here, whereas UIKit on this iOS version switches
			// to the Display face from 20 points up.
			return new UIFont (weight == UIFontWeight.Regular ? SystemFace : SystemFace + "-" + weight, SystemFamily, size);
		}

		public static UIFont BoldSystemFontOfSize (nfloat size) => SystemFontOfSize (size, UIFontWeight.Semibold);
		public static UIFont ItalicSystemFontOfSize (nfloat size) => new UIFont (SystemFace + "-Italic", SystemFamily, size);

		// The text styles at the default content size.
		public static UIFont PreferredTitle1 => SystemFontOfSize (28);
		public static UIFont PreferredTitle2 => SystemFontOfSize (22);
		public static UIFont PreferredTitle3 => SystemFontOfSize (20);
		public static UIFont PreferredHeadline => SystemFontOfSize (17, UIFontWeight.Semibold);
		public static UIFont PreferredBody => SystemFontOfSize (17);
		public static UIFont PreferredCallout => SystemFontOfSize (16);
		public static UIFont PreferredSubheadline => SystemFontOfSize (15);
		public static UIFont PreferredFootnote => SystemFontOfSize (13);
		public static UIFont PreferredCaption1 => SystemFontOfSize (12);
		public static UIFont PreferredCaption2 => SystemFontOfSize (11);

		// A face by its PostScript name, or the regular face of a family (or registered font) by its family or full name; null when unknown.
		public static UIFont FromName (string name, nfloat size)
		{
			var faces = AllFaces ().ToList ();
			var face = faces.FirstOrDefault (f => f.Name == name);
			if (face.Name == null)
				face = faces.FirstOrDefault (f => f.Family == name || f.FullName == name);
			return face.Name == null ? null : new UIFont (face.Name, face.Family, size);
		}

		public static string [] FamilyNames => AllFaces ().Select (f => f.Family).Where (f => !f.StartsWith (".", StringComparison.Ordinal)).Distinct ().OrderBy (f => f, StringComparer.Ordinal).ToArray ();

		public static string [] FontNamesForFamilyName (string familyName)
		{
			if (familyName == null)
				throw new ArgumentNullException (nameof (familyName));
			return AllFaces ().Where (f => f.Family == familyName).Select (f => f.Name).Distinct ().ToArray ();
		}

		static IEnumerable<(string Family, string Name, string FullName)> AllFaces ()
		{
			foreach (var family in BuiltIn)
				foreach (var face in family.Faces)
					yield return (family.Family, face, null);
			foreach (var font in CTFontManager.RegisteredFonts)
				yield return (font.FamilyName, font.PostScriptName, font.FullName);
		}
	}
}
