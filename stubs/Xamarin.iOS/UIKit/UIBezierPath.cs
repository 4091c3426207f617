// Stand-in for UIKit's UIBezierPath (the iOS platform cannot run here): fills draw in the current context; strokes are not drawn.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class UIBezierPath : NSObject
	{
		readonly CGPath path = new CGPath ();
		nfloat [] dashPattern;
		nfloat dashPhase;

		public UIBezierPath ()
		{
		}

		protected internal UIBezierPath (IntPtr handle) : base (handle)
		{
		}

		public nfloat LineWidth { get; set; } = 1;

		public static UIBezierPath FromRect (CGRect rect)
		{
			var result = new UIBezierPath ();
			result.path.AddLines (new [] { rect.Location, new CGPoint (rect.Right, rect.Y), new CGPoint (rect.Right, rect.Bottom), new CGPoint (rect.X, rect.Bottom) });
			result.path.CloseSubpath ();
			return result;
		}

		public void SetLineDash (nfloat [] values, nfloat phase)
		{
			dashPattern = (nfloat []) values?.Clone ();
			dashPhase = phase;
		}

		public void Fill ()
		{
			var ctx = UIGraphics.GetCurrentContext ();
			if (ctx == null)
				return;
			ctx.AddPath (path);
			ctx.FillPath ();
		}

		/// <summary>
		/// The dash pattern and phase from SetLineDash are never applied here, unlike UIKit, which
		/// strokes with them.
		/// </summary>
		public void Stroke ()
		{
			var ctx = UIGraphics.GetCurrentContext ();
			if (ctx == null)
				return;
			ctx.SaveState ();
			ctx.SetLineWidth (LineWidth);
			ctx.AddPath (path);
			ctx.StrokePath ();
			ctx.RestoreState ();
		}
	}
}
