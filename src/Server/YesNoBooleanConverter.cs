/*
 * Writes booleans as YES or NO and reads them back.
 */
using System;
using CoreGraphics;
using Foundation;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class YesNoBooleanConverter : BaseUIKitTypeConverter
	{
		public YesNoBooleanConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Only "YES", in any letter case, is true. Every other string, including "true", gives
			// false, and null throws on ToString.
			return value.ToString ().Equals ("YES", StringComparison.OrdinalIgnoreCase);
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ((bool)value) ? "YES" : "NO";
		}
	}
}
