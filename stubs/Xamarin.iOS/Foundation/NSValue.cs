// Stand-in for Foundation's NSValue and NSNumber (the iOS platform cannot run here): a boxed managed value.
using System;
using CoreGraphics;

namespace Foundation
{
	[Register ("NSValue", true)]
	public class NSValue : NSObject
	{
		internal NSValue (object value)
		{
			Value = value;
		}

		internal object Value { get; }

		public CGSize CGSizeValue => Value is CGSize size ? size : default;

		public static NSValue FromCGSize (CGSize size) => new NSValue (size);

		/// <summary>
		/// object.Equals makes NSNumbers of 1 and 1.0 unequal here, while Foundation compares
		/// numbers by value.
		/// </summary>
		public override bool IsEqual (NSObject anObject) => anObject is NSValue other && Equals (other.Value, Value);

		public override nuint GetNativeHash () => (nuint) (uint) (Value?.GetHashCode () ?? 0);
	}

	[Register ("NSNumber", true)]
	public class NSNumber : NSValue
	{
		internal NSNumber (object value) : base (value)
		{
		}

		public static NSNumber FromBoolean (bool value) => new NSNumber (value);

		public override string Description => Value is bool b ? (b ? "1" : "0") : Convert.ToString (Value, System.Globalization.CultureInfo.InvariantCulture);
	}
}
