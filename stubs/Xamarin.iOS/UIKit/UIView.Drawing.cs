// Stand-in for UIKit's view drawing (the iOS platform cannot run here): background colours and each view's own Draw.
using CoreGraphics;

namespace UIKit
{
	public partial class UIView
	{
		// Draws the view's hierarchy into the current context, the view's bounds mapped onto rect.
		public bool DrawViewHierarchy (CGRect rect, bool afterUpdates)
		{
			var ctx = UIGraphics.GetCurrentContext ();
			if (ctx == null)
				return false;
			RenderTree (ctx, rect);
			return true;
		}

		// Fills frame (in the context's current coordinates) with the background colour, then draws the view's content and
		// its subviews in its own bounds coordinates. Hidden and fully transparent views are skipped; alpha multiplies down the tree.
		internal void RenderTree (CGContext ctx, CGRect frame)
		{
			if (Hidden || Alpha <= 0)
				return;
			ctx.SaveState ();
			try {
				ctx.SetAlpha (ctx.Alpha * (Alpha > 1 ? 1 : Alpha));
				var background = BackgroundColor;
				if (background != null) {
					ctx.SetFillColor (background.CGColor);
					ctx.FillRect (frame);
				}
				var bounds = Bounds;
				ctx.TranslateCTM (frame.X, frame.Y);
				if (bounds.Width > 0 && bounds.Height > 0)
					ctx.ScaleCTM (frame.Width / bounds.Width, frame.Height / bounds.Height);
				ctx.TranslateCTM (-bounds.X, -bounds.Y);
				if (ClipsToBounds)
					ctx.ClipToRect (bounds);
				ctx.SaveState ();
				UIGraphics.PushContext (ctx);
				try {
					Draw (bounds);
				} finally {
					UIGraphics.PopContext ();
					ctx.RestoreState ();
				}
				foreach (var subview in Subviews)
					subview.RenderTree (ctx, subview.Frame);
			} finally {
				ctx.RestoreState ();
			}
		}
	}
}
