/*
 * Stands in for a UIScrollView by drawing a placeholder background with a white, bold 14-point
 * "Scroll View" label centered in its bounds. Opaque reads and writes a private field only, so the
 * base view stays non-opaque as the constructor sets it.
 */
using System;
using Foundation;
using UIKit;

namespace MonoTouch.Design
{
	[Register("__MonoDesignerScrollView", true)]
	public class DesignerScrollView : UIScrollView, IPlaceholder
	{
		bool opaque;

		public DesignerScrollView ()
		{
			// Needed to make drawing work for some reason
			base.Opaque = false;
		}

		public Type ActualType {
			get {
				return typeof (UIScrollView);
			}
		}

		public object ActualObject {
			get {
				return this;
			}
		}

		public override bool Opaque {
			get {
				return opaque;
			}
			set {
				opaque = value;
			}
		}

		public override void Draw (CoreGraphics.CGRect rect)
		{			
			// Check if this scroll view contains any non-scroll bar subviews
			var indicators = ServerParser.AtLeastiOS7
				? (ShowsHorizontalScrollIndicator ? 1 : 0) + (ShowsVerticalScrollIndicator ? 1 : 0)
				: 0;
			// On iOS 7 and later the visible scroll indicators count as subviews; with both shown,
			// at least three subviews are needed for hasChildren.
			var hasChildren = Subviews.Length > indicators;

			var drawRect = this.Bounds.ToRectangleF ();
			var context = UIGraphics.GetCurrentContext ();

			if (context != null) {
				context.SaveState ();
					PlaceholderView.DrawPlaceholderBackground (context, (CoreGraphics.CGRect)drawRect, hasChildren);
				context.RestoreState ();
			}

			var str = new Foundation.NSString("Scroll View");
			var font = UIFont.BoldSystemFontOfSize (14f);
			var strSize = str.GetStringSize (font);
			UIColor.White.SetColor ();

			str.DrawStringExtension (	new CoreGraphics.CGPoint (drawRect.Center ().X - strSize.Width / 2, drawRect.Center ().Y - strSize.Height / 2), font);
		}
	}

}
