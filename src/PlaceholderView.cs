using System;
using CoreGraphics;
using Foundation;
using UIKit;
using ObjCRuntime;

namespace MonoTouch.Design
{
	public class PlaceholderView : UIView, IPlaceholder
	{
		public PlaceholderView (string text, PlaceholderStyle style, Type actualType = null, object actualObject = null) : this (text, null, style, actualType, actualObject)
		{
		}

		/// <summary>
		/// Starts at the main screen's size and flexes with its superview. Wrapping another
		/// PlaceholderView, either as the object or as the type, throws ArgumentException.
		/// </summary>
		public PlaceholderView (string text, string subtext, PlaceholderStyle style, Type actualType = null, object actualObject = null) : base (UIScreen.MainScreen.Bounds)
		{
			if (actualObject is PlaceholderView || actualType == typeof (PlaceholderView))
				throw new ArgumentException ("Cannot create PlaceholderView for a PlaceholderView");
			Style = style;
			AutoresizingMask = UIViewAutoresizing.FlexibleHeight | UIViewAutoresizing.FlexibleWidth;
			AutosizesSubviews = false;
			ClipsToBounds = true;
			TextLabel = new UILabel { Text = text };
			AddSubview (TextLabel);
			// Null or empty subtext creates no subtitle label, so SubtextLabel stays null.
			if (!string.IsNullOrEmpty (subtext)) {
				SubtextLabel = new UILabel { Text = subtext };
				AddSubview (SubtextLabel);
			}
			this.actualType = actualType;
			this.actualObject = actualObject;
		}

		public PlaceholderStyle Style { get; set; }

		Type actualType;

		public Type ActualType {
			get { return actualType; }
		}

		object actualObject;

		public object ActualObject {
			get { return actualObject; }
		}

		public bool FadeBackground { get; set; }

		UILabel SubtextLabel  { get; set; }
		UILabel TextLabel  { get; set; }

		public override void Draw (CGRect rect)
		{
			var rectangle = Bounds;
			CGContext ctx = UIGraphics.GetCurrentContext ();
			if (ctx == null)
				return;

			// Inset style fills the whole bounds with the view-controller colour, using the error
			// variant when Error is also set. Other styles get the bordered view background.
			if (Style.HasFlag (PlaceholderStyle.Inset)) {
				var fill = Style.HasFlag (PlaceholderStyle.Error) ?
					SharedStyles.ViewControllerErrorPlaceholderBackground.ToCGColor () :
					SharedStyles.ViewControllerPlaceholderBackground.ToCGColor ();
				ctx.SetFillColor (fill);

				ctx.FillRect (rectangle);

				if (NativeExtensions.ApplicationUsesLegacyUI) {
					CGColor stroke = new CGColor (CGColorSpace.CreateGenericRgb (), new nfloat [] { 0, 0, 0, 1 });
					ctx.SetStrokeColor (stroke);
					ctx.SetLineWidth (10f);
					// Inflating grows the rectangle by 10 points on each side, so the 10-point
					// stroke is centred outside Bounds. It is stroked twice, once with a shadow
					// offset down-right and once up-left.
					rectangle.Inflate (10f, 10f);
					ctx.SetShadow (new CGSize (6, 6), 10f);
					ctx.StrokeRect (rectangle);
					ctx.SetShadow (new CGSize (-6, -6), 10f);
					ctx.StrokeRect (rectangle);
				}
			} else if (Style.HasFlag (PlaceholderStyle.Error))
				DrawPlaceholderBackground (ctx, rectangle, SharedStyles.ViewErrorPlaceholderBackground, FadeBackground);
			else
				DrawPlaceholderBackground (ctx, rectangle, FadeBackground);
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();

			bool useViewController = Style.HasFlag (PlaceholderStyle.Inset);
			// Inset style uses 28-point title text and view-controller text colours; other styles
			// use 14 points.
			nfloat fontSize = useViewController ? 28f : 14f;
			var textColor = useViewController ? SharedStyles.ViewControllerPlaceholderText.ToUIColor () : SharedStyles.ViewPlaceholderText.ToUIColor ();
			SetLabel (TextLabel, UIFont.BoldSystemFontOfSize (fontSize), textColor);

			var labelFrame = TextLabel.Frame;
			labelFrame.X = 0;
			labelFrame.Y = (int)((Frame.Height - labelFrame.Height) / 2);
			labelFrame.Width = Frame.Width;

			// CenterViewController centres the title on the key window. With a 568-point window, a
			// yOffset of 64 and a 20-point label, centerY is 220 and Y is 210.
			if (Style.HasFlag (PlaceholderStyle.CenterViewController)) {
				nfloat yOffset = CalculateYOffset (this);
				nfloat rootCenterY = UIApplication.SharedApplication.KeyWindow.Frame.Height / 2;
				var centerY = rootCenterY - yOffset;
				labelFrame.Y = (int)(centerY - (labelFrame.Height / 2));
			} else {
				// Without CenterView or CenterSuperview, verticalCenter stays 0 and the label is
				// centred on the top edge.
				nfloat verticalCenter = 0f;
				// CenterSuperview converts the superview's mid-height into local coordinates: a
				// 400-point superview with this view at Y 100 gives 100.
				if (Style.HasFlag (PlaceholderStyle.CenterView))
					verticalCenter = Frame.Height / 2;
				else if (Style.HasFlag (PlaceholderStyle.CenterSuperview))
					verticalCenter = Superview.Frame.Height / 2 - Frame.Y;
				labelFrame.Y = (int)(verticalCenter - (labelFrame.Height / 2));
			}
			TextLabel.Frame = labelFrame;

			// The subtitle is 14-point italic in the same colour, full width, and starts 5 points
			// below the title's bottom.
			if (SubtextLabel != null) {
				fontSize = 14f;
				textColor = useViewController ? SharedStyles.ViewControllerPlaceholderText.ToUIColor () : SharedStyles.ViewPlaceholderText.ToUIColor ();
				SetLabel (SubtextLabel, UIFont.ItalicSystemFontOfSize (fontSize), textColor);
				SubtextLabel.Frame = new CGRect (0f, TextLabel.Frame.Bottom + 5f, Frame.Width, SubtextLabel.Frame.Height);
			}
		}

		/// <summary>
		/// Adds up Frame.Y from the given view through every ancestor. It ignores transforms and
		/// bounds origins such as scroll offsets.
		/// </summary>
		private static nfloat CalculateYOffset (UIView view)
		{
			nfloat yOffset = 0;
			while (view != null) {
				yOffset += view.Frame.Y;
				view = view.Superview;
			}
			return yOffset;
		}

		private static void SetLabel (UILabel label, UIFont font, UIColor color)
		{
			// Only the measured height is kept. Width starts at 0, and callers set the frame's
			// width and position afterwards.
			var sz = new NSString (label.Text).GetStringSize (font);
			label.Frame = new CGRect (0f, 0f, 0f, sz.Height);
			label.Font = font;
			label.TextAlignment = UITextAlignment.Center;
			label.AdjustsFontSizeToFitWidth = true;
			label.TextColor = color;
			label.Opaque = false;
			label.BackgroundColor = UIColor.Clear;
		}

		public override string ToString ()
		{
			return string.Format ("[PlaceholderView: Style={0}, ActualType={1}: \"{2}\", \"{3}\"]", Style, ActualType, TextLabel.Text, SubtextLabel != null ? SubtextLabel.Text : string.Empty);
		}

		public static void DrawPlaceholderBackground (CoreGraphics.CGContext ctx, CoreGraphics.CGRect bounds, bool fadeBackground = false)
		{
			DrawPlaceholderBackground (ctx, bounds, SharedStyles.ViewPlaceholderBackground, fadeBackground);
		}

		/// <summary>
		/// Fading swaps in SharedStyles.WithAlpha(background, 0.25f). Then the fill is drawn,
		/// followed by a 1-point outer border on bounds and a 1-point inner border inset by 1
		/// point, so both borders sit over the fill.
		/// </summary>
		public static void DrawPlaceholderBackground (CoreGraphics.CGContext ctx, CoreGraphics.CGRect bounds, System.Tuple<float, float, float, float> background, bool fadeBackground = false)
		{
			if (fadeBackground)
				background = SharedStyles.WithAlpha (background, 0.25f);

			var fill = background.ToCGColor ();
			ctx.SetFillColor (fill);

			ctx.FillRect (bounds);

			ctx.SetStrokeColor (SharedStyles.ViewPlaceholderOuterBorder.ToCGColor ());
			ctx.StrokeRectWithWidth (bounds, 1f);

			ctx.SetStrokeColor (SharedStyles.ViewPlaceholderInnerBorder.ToCGColor ());
			ctx.StrokeRectWithWidth (bounds.Inset (1f, 1f), 1f);
		}
	}
}
