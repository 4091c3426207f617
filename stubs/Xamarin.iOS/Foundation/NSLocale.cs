// Stand-in for Foundation's NSLocale (the iOS platform cannot run here): locales from .NET's cultures.
using System;
using System.Globalization;
using System.Linq;

namespace Foundation
{
	[Register ("NSLocale", true)]
	public class NSLocale : NSObject
	{
		public NSLocale (string identifier)
		{
			LocaleIdentifier = identifier ?? throw new ArgumentNullException (nameof (identifier));
		}

		public string LocaleIdentifier { get; }

		// Apple's identifiers: "en_US" for the culture "en-US".
		public static string [] AvailableLocaleIdentifiers =>
			CultureInfo.GetCultures (CultureTypes.AllCultures).Select (c => ToIdentifier (c.Name)).Where (id => id.Length > 0).Distinct ().ToArray ();

		public static NSLocale CurrentLocale => new NSLocale (CultureInfo.CurrentCulture.Name.Length > 0 ? ToIdentifier (CultureInfo.CurrentCulture.Name) : "en_US");

		// The root locale, whose identifier is empty; it names locales in English.
		public static NSLocale SystemLocale => new NSLocale ("");

		// The name of a locale identifier in this locale's language (English when .NET has no such names); null for an unknown one.
		public string GetIdentifierDisplayName (string value)
		{
			var culture = ToCulture (value);
			if (culture == null)
				return null;
			var own = ToCulture (LocaleIdentifier);
			return own != null && own.Name.Length > 0 && own.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName ? culture.NativeName : culture.EnglishName;
		}

		static string ToIdentifier (string cultureName) => cultureName.Replace ('-', '_');

		static CultureInfo ToCulture (string identifier)
		{
			try {
				return CultureInfo.GetCultureInfo (identifier.Replace ('_', '-'));
			} catch (CultureNotFoundException) {
				return null;
			}
		}
	}
}
