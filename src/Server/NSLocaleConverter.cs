/*
 * Converts an NSLocale to and from its locale identifier string.
 */
using Foundation;
using System;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class NSLocaleConverter : BaseUIKitTypeConverter
	{
		public NSLocaleConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
				return null;
			return new NSLocale (value.ToString ());
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Null is written as the current locale's identifier, while reading null returns null,
			// so a round trip turns a null locale into the current one.
			var locale = value == null ? NSLocale.CurrentLocale : (NSLocale)value;
			return locale.LocaleIdentifier;
		}
	}
}
