using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// One axis of a size class.
	/// </summary>
	[Serializable]
	public enum SizeClassKind
	{
		Any = 0,
		Compact = 1,
		Regular = 2,
	}

	/// <summary>
	/// A width and height size class, as the keys of &lt;variation&gt; elements name them:
	/// "default" is any/any, "widthClass=compact", "heightClass=regular-widthClass=compact"...
	/// Instances compare by value.
	/// </summary>
	[Serializable]
	public sealed class SizeClass : IEquatable<SizeClass>
	{
		public static readonly SizeClass Any = new SizeClass (SizeClassKind.Any, SizeClassKind.Any);

		public SizeClass (SizeClassKind width, SizeClassKind height)
		{
			Width = width;
			Height = height;
		}

		public SizeClassKind Width { get; private set; }

		public SizeClassKind Height { get; private set; }

		/// <summary>
		/// The key of the &lt;variation&gt; element for this size class.
		/// </summary>
		public string Key {
			get {
				if (Width == SizeClassKind.Any && Height == SizeClassKind.Any)
					return "default";
				if (Width == SizeClassKind.Any)
					return "heightClass=" + ToXml (Height);
				if (Height == SizeClassKind.Any)
					return "widthClass=" + ToXml (Width);
				return "heightClass=" + ToXml (Height) + "-widthClass=" + ToXml (Width);
			}
		}

		/// <summary>
		/// The size of the canvas the designer lays a scene out on for this size class: per axis
		/// 600 points for any, 400 for compact and 800 for regular. Watch interfaces are 136x170
		/// (38 mm), or 156x195 (42 mm) for a regular width.
		/// </summary>
		public SizeF ToSizeF (bool isWatch)
		{
			if (isWatch)
				return Width == SizeClassKind.Regular ? new SizeF (156, 195) : new SizeF (136, 170);
			return new SizeF (ToLength (Width), ToLength (Height));
		}

		/// <summary>
		/// Reads a variation key; false for a key that names no size class.
		/// </summary>
		public static bool TryParse (string key, out SizeClass sizeClass)
		{
			sizeClass = null;
			if (string.IsNullOrEmpty (key))
				return false;
			if (key == "default") {
				sizeClass = Any;
				return true;
			}

			var width = SizeClassKind.Any;
			var height = SizeClassKind.Any;
			foreach (var part in key.Split ('-')) {
				var pair = part.Split ('=');
				if (pair.Length != 2)
					return false;
				SizeClassKind kind;
				if (!TryParseKind (pair [1], out kind))
					return false;
				if (pair [0] == "widthClass")
					width = kind;
				else if (pair [0] == "heightClass")
					height = kind;
				else
					return false;
			}
			sizeClass = new SizeClass (width, height);
			return true;
		}

		public bool Equals (SizeClass other)
		{
			return !ReferenceEquals (other, null) && Width == other.Width && Height == other.Height;
		}

		public override bool Equals (object obj)
		{
			return Equals (obj as SizeClass);
		}

		public override int GetHashCode ()
		{
			return ((int) Width << 4) | (int) Height;
		}

		public static bool operator == (SizeClass a, SizeClass b)
		{
			if (ReferenceEquals (a, null))
				return ReferenceEquals (b, null);
			return a.Equals (b);
		}

		public static bool operator != (SizeClass a, SizeClass b)
		{
			return !(a == b);
		}

		public override string ToString ()
		{
			return Key;
		}

		static string ToXml (SizeClassKind kind)
		{
			return kind == SizeClassKind.Compact ? "compact" : kind == SizeClassKind.Regular ? "regular" : "any";
		}

		static bool TryParseKind (string text, out SizeClassKind kind)
		{
			switch (text) {
			case "compact":
				kind = SizeClassKind.Compact;
				return true;
			case "regular":
				kind = SizeClassKind.Regular;
				return true;
			case "any":
				kind = SizeClassKind.Any;
				return true;
			default:
				kind = SizeClassKind.Any;
				return false;
			}
		}

		static float ToLength (SizeClassKind kind)
		{
			return kind == SizeClassKind.Compact ? 400 : kind == SizeClassKind.Regular ? 800 : 600;
		}
	}
}
