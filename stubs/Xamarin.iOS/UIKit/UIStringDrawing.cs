// Stand-in for UIKit's string drawing (the iOS platform cannot run here): text is measured approximately (half the font size a character, 1.2 times it a line) and not drawn.
using System;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public static class UIStringDrawing
	{
		public static CGSize StringSize (this NSString str, UIFont font) => Measure (str, font, CGSize.Empty);

		// A width or height of 0 in constrainedToSize means no limit.
		public static CGSize StringSize (this NSString str, UIFont font, CGSize constrainedToSize) => Measure (str, font, constrainedToSize);

		// Returns the size the text takes; the text itself is not drawn.
		public static CGSize DrawString (this NSString str, CGPoint point, UIFont font) => Measure (str, font, CGSize.Empty);

		internal static CGSize Measure (NSString str, UIFont font, CGSize constraint)
		{
			var text = str?.ToString () ?? string.Empty;
			if (text.Length == 0)
				return CGSize.Empty;
			double size = (double) (font?.PointSize ?? UIFont.SystemFontSize), charWidth = size * 0.5, lineHeight = size * 1.2;
			double maxWidth = constraint.Width > 0 ? (double) constraint.Width : double.MaxValue;
			var widths = text.Split ('\n').Select (line => line.TrimEnd ('\r').Length * charWidth).ToArray ();
			double width = Math.Min (widths.Max (), maxWidth);
			double height = widths.Sum (w => Math.Max (1, Math.Ceiling (w / maxWidth))) * lineHeight;
			if (constraint.Height > 0)
				height = Math.Min (height, (double) constraint.Height);
			return new CGSize ((nfloat) Math.Ceiling (width), (nfloat) Math.Ceiling (height));
		}
	}

	public static class NSStringDrawing
	{
		// Text is not drawn here.
		public static void DrawString (this NSString str, CGPoint point, UIStringAttributes attributes)
		{
		}
	}

	public class UIStringAttributes
	{
		public UIFont Font { get; set; }
		public UIColor ForegroundColor { get; set; }
		public NSShadow Shadow { get; set; }
	}
}
