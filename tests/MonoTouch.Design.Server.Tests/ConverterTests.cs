/*
 * Checks, by direct calls, how the shared type converter turns design values into document strings
 * and back. The values covered are geometry, insets, colours, fonts, booleans, dates, locales and
 * enums, and the tests show which inputs throw and which fall back to a default. The geometry test
 * switches the current culture to one with a decimal comma and restores it in a finally block, so
 * a culture-dependent format would fail and later tests keep their culture. A last test shows that
 * what the serializer writes for an empty storyboard depends on the static type it is given.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;
using C = MonoTouch.Design.Server.BaseUIKitTypeConverter;

namespace MonoTouch.Design.Server.Tests
{
	// The converters and the serializer, called in-process on the stand-in platform.
	public class ConverterTests
	{
		/// <summary>
		/// Backed by long so that a value past the int range can reach ToString: Small (2)
		/// converts, while Huge (2^40 = 1,099,511,627,776) makes it throw OverflowException.
		/// </summary>
		enum Wide : long { Small = 2, Huge = 1L << 40 }

		[Fact]
		public void ConvertsGeometryInTheInvariantForm ()
		{
			var culture = CultureInfo.CurrentCulture;
			// German formats 1.5 as "1,5", so the expected "1.5, -2" shows the converter writes
			// invariant numbers whatever the current culture is.
			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			try {
				Assert.Equal ("1.5, -2", C.ToString (new CGPoint (1.5f, -2)));
				Assert.Equal ("1, 2, 3.25, 4", C.ToString (new CGRect (1, 2, 3.25f, 4)));
				Assert.Equal ("3, 4.5", C.ToString (new CGSize (3, 4.5f)));
				// The CoreGraphics types convert to text but not back: reading any of them throws
				// NotSupportedException.
				Assert.Throws<NotSupportedException> (() => C.FromString<CGPoint> ("1, 2"));
				Assert.Throws<NotSupportedException> (() => C.FromString<CGRect> ("1, 2, 3, 4"));
				Assert.Throws<NotSupportedException> (() => C.FromString<CGSize> ("1, 2"));

				Assert.Equal ("3, 4.5", C.ToString (new SizeF (3, 4.5f)));
				// SizeF reads its braced form, but a single number has no second component and
				// fails with IndexOutOfRangeException rather than a format error.
				Assert.Equal (new SizeF (3, 4.5f), C.FromString<SizeF> ("{3, 4.5}"));
				Assert.Throws<IndexOutOfRangeException> (() => C.FromString<SizeF> ("3"));
				Assert.Equal ("1, 2.5, 3, 4", C.ToString (new RectangleF (1, 2.5f, 3, 4)));
				Assert.Equal (new RectangleF (1, 2.5f, 3, 4), C.FromString<RectangleF> ("1, 2.5, 3, 4"));
				// Three components give RectangleF.Empty instead of an exception, while four
				// components with a non-number fail in number parsing.
				Assert.Equal (RectangleF.Empty, C.FromString<RectangleF> ("1, 2, 3"));
				Assert.Throws<FormatException> (() => C.FromString<RectangleF> ("1, 2, 3, x"));

				// UIEdgeInsets takes top, left, bottom, right, so top 2, left 1, bottom 4, right
				// 3.5 are written as MinX=left 1, MinY=top 2, MaxX=right 3.5, MaxY=bottom 4.
				var insets = new UIEdgeInsets (2, 1, 4, 3.5f);
				Assert.Equal ("MinX=1,MinY=2,MaxX=3.5,MaxY=4", C.ToString (insets));
				Assert.Equal (insets, C.FromString<UIEdgeInsets> ("MinX=1,MinY=2,MaxX=3.5,MaxY=4"));
				// An incomplete inset string reads as the all-zero insets rather than throwing.
				Assert.Equal (new UIEdgeInsets (), C.FromString<UIEdgeInsets> ("MinX=1"));
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ConvertsColoursAsHexOrSystemNames ()
		{
			// Colours are written as lower-case #AARRGGBB, so opaque red is ff, ff, 00, 00.
			Assert.Equal ("#ffff0000", C.ToString (UIColor.FromRGBA (1, 0, 0, 1)));
			// A transparent colour keeps its alpha digits, so it is read back transparent.
			Assert.Equal ("#0000ff00", C.ToString (C.FromString<UIColor> (C.ToString (UIColor.FromRGBA (0, 1, 0, 0)))));
			// A null colour is written as opaque black.
			Assert.Equal ("#ff000000", C.ToString<UIColor> (null));
			// Six digits without '#' read as RGB with full alpha, so 0000ff comes back as
			// #ff0000ff.
			Assert.Equal ("#ff0000ff", C.ToString (C.FromString<UIColor> ("0000ff")));
			Assert.Equal ("#80ff0000", C.ToString (C.FromString<UIColor> ("#80ff0000")));
			// A system colour is found by its selector; one without components is written by name.
			Assert.Equal ("#ffff0000", C.ToString (C.FromString<UIColor> ("redColor")));
			Assert.Equal ("scrollViewTexturedBackgroundColor", C.ToString (C.FromString<UIColor> ("scrollViewTexturedBackgroundColor")));
			// Unknown names and the empty string return the very UIColor.Black instance, not just
			// an equal colour.
			Assert.Same (UIColor.Black, C.FromString<UIColor> ("not a colour"));
			Assert.Same (UIColor.Black, C.FromString<UIColor> (""));
		}

		[Fact]
		public void ConvertsFontsByNameSizeAndTextStyle ()
		{
			// The font string is family, optional style, then a size with a pt suffix; the family
			// and style are joined with a hyphen to form the font name.
			var font = C.FromString<UIFont> ("Helvetica Bold 12.5pt");
			Assert.Equal ("Helvetica-Bold", font.Name);
			Assert.Equal ("<fontDescription name=\"Helvetica-Bold\" pointSize=\"12.5\" family=\"Helvetica\" />", C.ToString (font));
			// A size of 0pt gives 14 points, and with no size at all the name is still built from
			// family and style.
			Assert.Equal ((nfloat)14, C.FromString<UIFont> ("Georgia Italic 0pt").PointSize);
			Assert.Equal ("Georgia-Italic", C.FromString<UIFont> ("Georgia Italic").Name);
			// A blank string gives the system font at 14 points with type="system"; the headline
			// text style gives the bold system font at 17 points.
			Assert.Equal ("<fontDescription name=\".SFUIText\" pointSize=\"14\" family=\".SF UI Text\" type=\"system\" />", C.ToString (C.FromString<UIFont> (" ")));
			Assert.Equal ("<fontDescription name=\".SFUIText-Semibold\" pointSize=\"17\" family=\".SF UI Text\" type=\"boldSystem\" />", C.ToString (ServerTypeSystem.FromXmlFontStyle ("UICTFontTextStyleHeadline")));
			Assert.Contains ("type=\"italicSystem\"", C.ToString (UIFont.ItalicSystemFontOfSize (9)));
			// A size that is not a number throws FormatException, and null throws
			// NotSupportedException.
			Assert.Throws<FormatException> (() => C.FromString<UIFont> ("Helvetica xpt"));
			Assert.Throws<NotSupportedException> (() => C.FromString<UIFont> (null));
		}

		[Fact]
		public void ConvertsBooleansDatesLocalesAndEnums ()
		{
			// Booleans are written as YES and NO. Reading "yes" in lower case gives true, "true"
			// gives false, and null throws NullReferenceException.
			Assert.Equal ("YES", C.ToString (true));
			Assert.Equal ("NO", C.ToString (false));
			Assert.True (C.FromString<bool> ("yes"));
			Assert.False (C.FromString<bool> ("true"));
			Assert.Throws<NullReferenceException> (() => C.FromString<bool> (null));

			// Dates are plain invariant seconds since the reference date; null reads back as null
			// and a word fails to parse.
			Assert.Equal ("86400.5", C.ToString (NSDate.FromTimeIntervalSinceReferenceDate (86400.5)));
			Assert.Equal (86400, C.FromString<NSDate> ("86400").SecondsSinceReferenceDate);
			Assert.Null (C.FromString<NSDate> (null));
			Assert.Throws<FormatException> (() => C.FromString<NSDate> ("tomorrow"));

			Assert.Equal ("fr_FR", C.ToString (new NSLocale ("fr_FR")));
			Assert.Equal ("de_CH", C.FromString<NSLocale> ("de_CH").LocaleIdentifier);
			// A null locale is written as the current locale's identifier.
			Assert.Equal (NSLocale.CurrentLocale.LocaleIdentifier, C.ToString<NSLocale> (null));

			// Enums write their numeric value and read either a member name, matched here in lower
			// case, or a number; an unknown name throws ArgumentException.
			Assert.Equal ("1", C.ToString (UITextAlignment.Center));
			Assert.Equal (UITextAlignment.Center, C.FromString<UITextAlignment> ("center"));
			Assert.Equal (UITextAlignment.Center, C.FromString<UITextAlignment> ("1"));
			Assert.Throws<ArgumentException> (() => C.FromString<UITextAlignment> ("sideways"));
			Assert.Equal ("2", C.ToString (Wide.Small));
			// A long value too large for the converter's numeric form throws OverflowException.
			Assert.Throws<OverflowException> (() => C.ToString (Wide.Huge));
		}

		[Fact]
		public void SerializesAStoryboardAsTheXcodeDeclaration ()
		{
			var writer = new StringWriter ();
			// Given the static type Storyboard, the serializer writes only the XML declaration;
			// given the same storyboard typed as object, it writes nothing, because C# picks the
			// overload at compile time.
			Serializer.Serialize (new Storyboard (), writer);
			Assert.Equal ("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>", writer.ToString ());
			writer = new StringWriter ();
			Serializer.Serialize ((object)new Storyboard (), writer);
			Assert.Equal ("", writer.ToString ());
		}
	}
}
