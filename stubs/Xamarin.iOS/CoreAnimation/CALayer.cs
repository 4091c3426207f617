// Stand-in for CoreAnimation's CALayer (the iOS platform cannot run here): the layer of a view, rendering that view's hierarchy.
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		// The view whose layer this is (set by UIView); a layer without a view renders nothing.
		internal UIView OwnerView;

		public CALayer ()
		{
		}

		protected internal CALayer (IntPtr handle) : base (handle)
		{
		}

		internal CALayer (UIView owner)
		{
			OwnerView = owner;
		}

		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public nfloat CornerRadius { get; set; }

		// Draws the owner view and its subviews in the layer's own coordinates.
		public void RenderInContext (CGContext ctx)
		{
			if (ctx == null)
				throw new ArgumentNullException (nameof (ctx));
			var view = OwnerView;
			if (view != null)
				view.RenderTree (ctx, new CGRect (CGPoint.Empty, view.Bounds.Size));
		}
	}
}
