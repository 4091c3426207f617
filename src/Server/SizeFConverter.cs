/*
 * Converts SizeF to and from its designer string through the ToDesignerSize and ToDesignerString
 * extensions.
 */
using System;
using CoreGraphics;
using Foundation;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class SizeFConverter : BaseUIKitTypeConverter
	{
		public SizeFConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// value is cast to string, so a non-string input throws InvalidCastException instead
			// of being converted.
			return ((string)value).ToDesignerSize ();
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ((SizeF)value).ToDesignerString ();
		}
	}
}
