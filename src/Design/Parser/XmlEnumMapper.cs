using System;
using System.Collections.Generic;
using System.Text;
using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// Converts between the camel-cased enum values of Interface Builder documents and CLR enum
	/// members: "scaleToFill" is UIViewContentMode.ScaleToFill, "IBUITableViewCellStyleValue1" is
	/// UITableViewCellStyle.Value1. The few values whose xml name differs from the member name
	/// are listed in Aliases.
	/// </summary>
	public static class XmlEnumMapper
	{
		static readonly Dictionary<Tuple<Type, string>, string> Aliases = new Dictionary<Tuple<Type, string>, string> {
			{ Tuple.Create (typeof (UIViewAutoresizing), "widthSizable"), "FlexibleWidth" },
			{ Tuple.Create (typeof (UIViewAutoresizing), "heightSizable"), "FlexibleHeight" },
			{ Tuple.Create (typeof (UIViewAutoresizing), "flexibleMinX"), "FlexibleLeftMargin" },
			{ Tuple.Create (typeof (UIViewAutoresizing), "flexibleMaxX"), "FlexibleRightMargin" },
			{ Tuple.Create (typeof (UIViewAutoresizing), "flexibleMinY"), "FlexibleTopMargin" },
			{ Tuple.Create (typeof (UIViewAutoresizing), "flexibleMaxY"), "FlexibleBottomMargin" },
			{ Tuple.Create (typeof (UITableViewCellSeparatorStyle), "default"), "SingleLine" },
		};

		static readonly Dictionary<string, UILineBreakMode> ParagraphLineBreaks = new Dictionary<string, UILineBreakMode> {
			{ "wordWrapping", UILineBreakMode.WordWrap },
			{ "charWrapping", UILineBreakMode.CharacterWrap },
			{ "clipping", UILineBreakMode.Clip },
			{ "truncatingHead", UILineBreakMode.HeadTruncation },
			{ "truncatingTail", UILineBreakMode.TailTruncation },
			{ "truncatingMiddle", UILineBreakMode.MiddleTruncation },
		};

		/// <summary>
		/// "BackgroundColor" becomes "backgroundColor" and "URLString" becomes "urlString": the
		/// leading run of capitals is lowered, except the one that starts the next word.
		/// </summary>
		public static string ToXmlCasing (string clrName)
		{
			if (string.IsNullOrEmpty (clrName))
				return clrName;
			var sb = new StringBuilder (clrName);
			for (int i = 0; i < sb.Length && char.IsUpper (sb [i]); i++) {
				if (i > 0 && i + 1 < sb.Length && char.IsLower (sb [i + 1]))
					break;
				sb [i] = char.ToLowerInvariant (sb [i]);
			}
			return sb.ToString ();
		}

		public static T XmlToEnum<T> (string value)
		{
			return (T) XmlToEnum (typeof (T), value);
		}

		/// <summary>
		/// Matching is case-insensitive after an "IB" and an enum-type-name prefix are dropped;
		/// numbers and comma-separated flag lists are accepted as Enum.Parse accepts them. An
		/// unknown value throws ArgumentException.
		/// </summary>
		public static object XmlToEnum (Type enumType, string value)
		{
			var name = (value ?? string.Empty).Trim ();
			string alias;
			if (Aliases.TryGetValue (Tuple.Create (enumType, name), out alias))
				return Enum.Parse (enumType, alias);
			if (name.StartsWith ("IB", StringComparison.Ordinal) && name.Length > 2 && char.IsUpper (name [2]))
				name = name.Substring (2);
			if (name.Length > enumType.Name.Length && name.StartsWith (enumType.Name, StringComparison.Ordinal))
				name = name.Substring (enumType.Name.Length);
			return Enum.Parse (enumType, name, true);
		}

		/// <summary>
		/// The inverse of XmlToEnum for single values: UIViewContentMode.ScaleToFill gives
		/// "scaleToFill", UITableViewCellStyle.Value1 gives "IBUITableViewCellStyleValue1".
		/// </summary>
		public static string EnumToXml (Enum value)
		{
			var type = value.GetType ();
			var name = value.ToString ();
			foreach (var alias in Aliases) {
				if (alias.Key.Item1 == type && alias.Value == name)
					return alias.Key.Item2;
			}
			if (type == typeof (UITableViewCellStyle))
				return "IB" + type.Name + name;
			return ToXmlCasing (name);
		}

		/// <summary>
		/// Paragraph styles name their line break modes after NSLineBreakMode ("truncatingTail"),
		/// not after the UIKit names that views use ("tailTruncation"); both spellings work here.
		/// </summary>
		public static UILineBreakMode LineBreakEnumFromParagraphStyle (string value)
		{
			UILineBreakMode mode;
			if (ParagraphLineBreaks.TryGetValue (value ?? string.Empty, out mode))
				return mode;
			return XmlToEnum<UILineBreakMode> (value);
		}
	}
}
