/*
 * Converts the enum type given at construction: names are read case-insensitively, and values are
 * written as their Int32 number.
 */
using System;
using CoreGraphics;
using Foundation;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class UIKitEnumConverter : BaseUIKitTypeConverter
	{
		private Type enumType;

		public UIKitEnumConverter (Type enumType)
		{
			this.enumType = enumType;
		}

		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return Enum.Parse (enumType, value.ToString (), true);
		}

		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A member with value 2 is written as "2", which Enum.Parse also accepts on the way
			// back. Values outside the Int32 range throw OverflowException.
			return Convert.ToInt32 (value).ToString ();
		}
	}
}
