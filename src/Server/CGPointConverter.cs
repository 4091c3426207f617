/*
 * One-way converter: a CGPoint is written as its PointF designer string, and reading from a string
 * throws NotSupportedException.
 */
using System;
using CoreGraphics;
using Foundation;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class CGPointConverter : BaseUIKitTypeConverter
	{
		public CGPointConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			throw new NotSupportedException ();
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// value must be a boxed CGPoint; anything else, including null, throws on the unboxing
			// cast.
			return ((CGPoint)value).ToPointF ().ToDesignerString ();
		}
	}
}
