/*
 * Provides shared equality comparers for NSObject, UIColor and AssemblyName, for use as dictionary
 * and lookup keys. In each comparer, two nulls are equal and null against non-null is unequal.
 * Each GetHashCode throws ArgumentNullException on null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;
using UIKit;

namespace MonoTouch.Design
{
	public static class Comparers
	{
		public static readonly IEqualityComparer<NSObject> NSObject = new NSObjectComparer ();
		public static readonly IEqualityComparer<UIColor> UIColor = new UIColorComparer ();
		public static readonly IEqualityComparer<AssemblyName> AssemblyName = new AssemblyNameComparer ();

		class NSObjectComparer : IEqualityComparer<NSObject>
		{
			public bool Equals (NSObject x, NSObject y)
			{
				if (x == null)
					return y == null;
				// Equality is delegated to the native isEqual check, so distinct wrappers around
				// equal native objects compare equal.
				return y != null && x.IsEqual (y);
			}
			
			public int GetHashCode (NSObject obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
				// The native hash is cast to int, which keeps the hash consistent with the native
				// equality used in Equals.
				return (int)obj.GetNativeHash ();
			}
		}
		
		class UIColorComparer : IEqualityComparer<UIColor>
		{
			public bool Equals (UIColor one, UIColor two)
			{
				if (one == null)
					return two == null;
				if (two == null)
					return false;
				// Colors are compared by their RGBA components only when both can report them.
				// Otherwise the NSObject comparer decides.
				if (one.CanGetRGBA () && two.CanGetRGBA ()) {
					nfloat r1, g1, b1, a1, r2, g2, b2, a2;
					one.GetRGBA (out r1, out g1, out b1, out a1);
					two.GetRGBA (out r2, out g2, out b2, out a2);
					return r1 == r2 && g1 == g2 && b1 == b2 && a1 == a2;
				}
				return NSObject.Equals (one, two);
			}

			public int GetHashCode (UIColor obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
				if (obj.CanGetRGBA ()) {
					nfloat r, g, b, a;
					obj.GetRGBA (out r, out g, out b, out a);
					// The hash is built from the same components that Equals compares. Colors
					// without RGBA components hash through the NSObject comparer, matching the
					// fallback in Equals.
					return (int)r ^ (int)g ^ (int)b ^ (int)a;
				}
				return NSObject.GetHashCode (obj);
			}
		}
		
		class AssemblyNameComparer : IEqualityComparer<AssemblyName>
		{
			public bool Equals (AssemblyName x, AssemblyName y)
			{
				if (x == null)
					return y == null;
				if (y == null)
					return false;
				// Names are matched ordinally and case-sensitively. Versions must also be equal,
				// and two null versions count as equal.
				if (!string.Equals (x.Name, y.Name, StringComparison.Ordinal) || x.Version != y.Version)
					return false;
				// Cultures match when both are null, or when both are set and equal.
				if (!(x.CultureInfo == null && y.CultureInfo == null || x.CultureInfo != null && x.CultureInfo.Equals (y.CultureInfo)))
					return false;
				// The public key token is checked only when neither name is retargetable and at
				// least one carries a token. Otherwise the token is ignored.
				if (!x.Flags.HasFlag (AssemblyNameFlags.Retargetable) && !y.Flags.HasFlag (AssemblyNameFlags.Retargetable)
				    && (x.GetPublicKeyToken () != null || y.GetPublicKeyToken () != null))
					return x.GetPublicKeyToken ().SequenceEqual (y.GetPublicKeyToken ());
				return true;
			}

			public int GetHashCode (AssemblyName obj)
			{
				if (obj == null)
					throw new ArgumentNullException ("obj");
				// The public key token is left out of the hash, so names that Equals treats as
				// equal while ignoring their tokens still get the same hash.
				return obj.Name.GetHashCode () ^ (obj.Version != null ? obj.Version.GetHashCode () : 0) ^ (obj.CultureInfo != null ? obj.CultureInfo.GetHashCode () : 0);
			}
		}
	}
}
