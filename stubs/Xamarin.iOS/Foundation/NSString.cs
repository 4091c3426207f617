// Stand-in for Foundation's NSString (the iOS platform cannot run here): an immutable managed string.
using System;

namespace Foundation
{
	[Register ("NSString", true)]
	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string str)
		{
			value = str ?? throw new ArgumentNullException (nameof (str));
		}

		public override string Description => value;

		public override string ToString () => value;

		public static explicit operator NSString (string str) => str == null ? null : new NSString (str);

		public static implicit operator string (NSString str) => str?.value;

		public static bool operator == (NSString a, NSString b) => ReferenceEquals (a, b) || (a is object && b is object && a.value == b.value);

		public static bool operator != (NSString a, NSString b) => !(a == b);

		public override bool IsEqual (NSObject anObject) => anObject is NSString other && other.value == value;

		/// <summary>
		/// In .NET 5 and later string hashes are randomized per process, so this value changes
		/// between runs, unlike NSString's hash.
		/// </summary>
		public override nuint GetNativeHash () => (nuint) (uint) value.GetHashCode ();

		public override bool Equals (object obj) => obj is NSString other && other.value == value;

		public override int GetHashCode () => value.GetHashCode ();
	}
}
