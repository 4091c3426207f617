/*
 * Converts an NSDate to and from its seconds since the reference date, written as a
 * designer-format number. Null passes through as null in both directions.
 */
using Foundation;
using System;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class NSDateConverter : BaseUIKitTypeConverter
	{
		public NSDateConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
				return null;
			// Any value is turned into a string first, so numeric and string inputs are parsed the
			// same way.
			double seconds = value.ToString ().ToDesignerDouble ();
			// The reference date is period since 2001-01-01 UTC
			return NSDate.FromTimeIntervalSinceReferenceDate (seconds);
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return value == null ? null : ((NSDate)value).SecondsSinceReferenceDate.ToDesignerString ();
		}
	}
}
