/*
 * Writes a RectangleF as "x, y, width, height" in designer number format and reads the same form
 * back.
 */
using CoreGraphics;
using Foundation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class RectangleConverter : BaseUIKitTypeConverter
	{
		public RectangleConverter ()
		{
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var r = (RectangleF)value;
			return string.Format ("{0}, {1}, {2}, {3}",
				r.X.ToDesignerString (),
				r.Y.ToDesignerString (),
				r.Width.ToDesignerString (),
				r.Height.ToDesignerString ());
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Splitting needs the exact ", " separator. "0, 0, 320, 480" gives four parts and X 0,
			// Y 0, Width 320, Height 480, while "0,0,320,480" is a single part and yields an empty
			// rectangle.
			var parts = value.ToString ().Split (new [] { ", " }, StringSplitOptions.RemoveEmptyEntries);
			var frame = new RectangleF ();
			if (parts == null || parts.Length != 4)
				return frame;
			frame.X = parts [0].ToDesignerFloat ();
			frame.Y = parts [1].ToDesignerFloat ();
			frame.Width = parts [2].ToDesignerFloat ();
			frame.Height = parts [3].ToDesignerFloat ();
			return frame;
		}
	}
}
