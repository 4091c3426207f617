// Stand-in for CoreGraphics' geometry structs (the iOS platform cannot run here): plain values.
using System;
using System.Drawing;

namespace CoreGraphics
{
	public struct CGPoint : IEquatable<CGPoint>
	{
		public static readonly CGPoint Empty;

		public nfloat X { get; set; }
		public nfloat Y { get; set; }

		public CGPoint (nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}

		public CGPoint (float x, float y) : this ((nfloat) x, (nfloat) y)
		{
		}

		public static bool operator == (CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public bool Equals (CGPoint other) => this == other;
		public override bool Equals (object obj) => obj is CGPoint p && this == p;
		public override int GetHashCode () => HashCode.Combine (X, Y);
		public override string ToString () => string.Format ("{{X={0}, Y={1}}}", X, Y);
	}

	public struct CGSize : IEquatable<CGSize>
	{
		public static readonly CGSize Empty;

		public nfloat Width { get; set; }
		public nfloat Height { get; set; }

		public CGSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public CGSize (float width, float height) : this ((nfloat) width, (nfloat) height)
		{
		}

		public static implicit operator CGSize (SizeF size) => new CGSize (size.Width, size.Height);
		public static bool operator == (CGSize a, CGSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator != (CGSize a, CGSize b) => !(a == b);
		public bool Equals (CGSize other) => this == other;
		public override bool Equals (object obj) => obj is CGSize s && this == s;
		public override int GetHashCode () => HashCode.Combine (Width, Height);
		public override string ToString () => string.Format ("{{Width={0}, Height={1}}}", Width, Height);
	}

	public struct CGRect : IEquatable<CGRect>
	{
		public static readonly CGRect Empty;

		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGRect (float x, float y, float width, float height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height)
		{
		}

		public CGRect (CGPoint location, CGSize size) : this (location.X, location.Y, size.Width, size.Height)
		{
		}

		public CGPoint Location => new CGPoint (X, Y);

		public CGSize Size => new CGSize (Width, Height);

		public nfloat Left => X;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;

		// As CGRectIsEmpty: no area.
		public bool IsEmpty => Width == 0 || Height == 0;

		public void Inflate (nfloat x, nfloat y)
		{
			X -= x;
			Y -= y;
			Width += x * 2;
			Height += y * 2;
		}

		public static implicit operator CGRect (RectangleF rect) => new CGRect (rect.X, rect.Y, rect.Width, rect.Height);
		public static bool operator == (CGRect a, CGRect b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public bool Equals (CGRect other) => this == other;
		public override bool Equals (object obj) => obj is CGRect r && this == r;
		public override int GetHashCode () => HashCode.Combine (X, Y, Width, Height);
		public override string ToString () => string.Format ("{{X={0},Y={1},Width={2},Height={3}}}", X, Y, Width, Height);
	}

	public static class CGRectExtensions
	{
		public static CGRect Inset (this CGRect rect, nfloat dx, nfloat dy)
		{
			// A dx or dy larger than half the size leaves a negative Width or Height here, while
			// CoreGraphics' CGRectInset gives the null rectangle in that case.
			return new CGRect (rect.X + dx, rect.Y + dy, rect.Width - dx * 2, rect.Height - dy * 2);
		}
	}
}
