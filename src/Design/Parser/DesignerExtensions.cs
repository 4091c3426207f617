using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Foundation;

namespace MonoTouch.Design
{
	/// <summary>
	/// Culture-independent text forms of numbers and geometry as documents and the property pad
	/// write them ("1.5", "0, 0, 320, 44"), and the small string and type helpers of the parser.
	/// </summary>
	public static class DesignerExtensions
	{
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		/// <summary>
		/// Missing text reads as 0, a ratio such as a constraint multiplier's "16:9" as its
		/// quotient; other text that is not a number throws FormatException.
		/// </summary>
		public static float ToDesignerFloat (this string value)
		{
			if (value == null)
				return 0f;
			var ratio = value.IndexOf (':');
			if (ratio > 0)
				return value.Substring (0, ratio).ToDesignerFloat () / value.Substring (ratio + 1).ToDesignerFloat ();
			return float.Parse (value, NumberStyles.Float, Invariant);
		}

		public static bool ToDesignerFloatIfPossible (this string value, out float result)
		{
			return float.TryParse (value, NumberStyles.Float, Invariant, out result);
		}

		public static double ToDesignerDouble (this string value)
		{
			return value == null ? 0d : double.Parse (value, NumberStyles.Float, Invariant);
		}

		/// <summary>
		/// Reads "width, height", the form ToDesignerString (SizeF) writes; braces are tolerated.
		/// </summary>
		public static SizeF ToDesignerSize (this string value)
		{
			var parts = value.Trim ('{', '}', ' ').Split (',');
			return new SizeF (parts [0].Trim ().ToDesignerFloat (), parts [1].Trim ().ToDesignerFloat ());
		}

		/// <summary>
		/// Case-insensitive member name, e.g. "centerX" or "NoAttribute".
		/// </summary>
		public static T ToDesignerEnum<T> (this string value) where T : struct
		{
			return (T) Enum.Parse (typeof (T), value.Trim (), true);
		}

		public static string ToDesignerString (this float value)
		{
			return value.ToString (Invariant);
		}

		public static string ToDesignerString (this double value)
		{
			return value.ToString (Invariant);
		}

		public static string ToDesignerString (this SizeF value)
		{
			return value.Width.ToDesignerString () + ", " + value.Height.ToDesignerString ();
		}

		public static string ToDesignerString (this PointF value)
		{
			return value.X.ToDesignerString () + ", " + value.Y.ToDesignerString ();
		}

		public static string ToDesignerString (this RectangleF value)
		{
			return value.Location.ToDesignerString () + ", " + value.Size.ToDesignerString ();
		}

		/// <summary>
		/// Splits a Pascal-cased name into words: "TableViewController" gives "Table View
		/// Controller", "UIView" gives "UI View".
		/// </summary>
		public static string ToHumanString (this string value)
		{
			var sb = new StringBuilder ();
			for (int i = 0; i < value.Length; i++) {
				var c = value [i];
				if (i > 0 && char.IsUpper (c) && (char.IsLower (value [i - 1]) || (i + 1 < value.Length && char.IsLower (value [i + 1]) && char.IsUpper (value [i - 1]))))
					sb.Append (' ');
				sb.Append (c);
			}
			return sb.ToString ();
		}

		/// <summary>
		/// "semibold" gives "Semibold", "ultra-light" and "ultra light" give "UltraLight".
		/// </summary>
		public static string ToPascalCase (this string value)
		{
			var sb = new StringBuilder ();
			var upper = true;
			foreach (var c in value) {
				if (c == '-' || c == '_' || char.IsWhiteSpace (c)) {
					upper = true;
					continue;
				}
				sb.Append (upper ? char.ToUpperInvariant (c) : c);
				upper = false;
			}
			return sb.ToString ();
		}

		public static PointF Center (this RectangleF rect)
		{
			return new PointF (rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
		}

		/// <summary>
		/// True when a user class (not a platform type) declares its own AwakeFromNib.
		/// </summary>
		public static bool OverridesAwakeFromNib (this Type type)
		{
			var method = type.GetMethod ("AwakeFromNib", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
			return method != null && method.DeclaringType != typeof (NSObject) && !method.DeclaringType.IsDeclaredInMonoTouch ();
		}

		public static IEnumerable<T> Except<T> (this IEnumerable<T> source, T item)
		{
			return source.Where (x => !EqualityComparer<T>.Default.Equals (x, item));
		}
	}
}
