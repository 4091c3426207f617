/*
 * Converts UIEdgeInsets to and from "MinX=l,MinY=t,MaxX=r,MaxY=b", where MinX, MinY, MaxX and MaxY
 * hold Left, Top, Right and Bottom.
 */
using CoreGraphics;
using Foundation;
using System;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class UIEdgeInsetsConverter : BaseUIKitTypeConverter
	{
		public UIEdgeInsetsConverter ()
		{
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var svalue = value.ToString ();
			try {
				// Splitting on ',' and '=' puts the values at odd indices, so
				// "MinX=1,MinY=2,MaxX=3,MaxY=4" gives Left 1, Top 2, Right 3 and Bottom 4. Values
				// are read by position, not by name.
				var parts = svalue.Split (',', '=');
				return new UIEdgeInsets {
					Left = parts [1].ToDesignerFloat (),
					Top = parts [3].ToDesignerFloat (),
					Right = parts [5].ToDesignerFloat (),
					Bottom = parts [7].ToDesignerFloat (),
				};
			} catch {
				// Fewer than eight parts, or any exception while parsing, yields zero insets.
				return new UIEdgeInsets ();
			}
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var insets = (UIEdgeInsets)value;
			return string.Format ("MinX={0},MinY={1},MaxX={2},MaxY={3}",
				((float)insets.Left).ToDesignerString (),
				((float)insets.Top).ToDesignerString (),
				((float)insets.Right).ToDesignerString (),
				((float)insets.Bottom).ToDesignerString ());
		}
	}
}
