// Stand-in for UIKit's UIGraphics (the iOS platform cannot run here): a per-thread stack of RGBA bitmap contexts.
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace UIKit
{
	public static class UIGraphics
	{
		// A null entry is an image context that could not be made (empty size): it is current until ended.
		[ThreadStatic]
		static Stack<(CGContext Context, nfloat Scale)> contexts;

		static Stack<(CGContext Context, nfloat Scale)> Contexts => contexts ??= new Stack<(CGContext, nfloat)> ();

		// Pushes a bitmap of size × scale pixels (scale 0 is the main screen's) whose CTM is scaled by scale.
		public static void BeginImageContextWithOptions (CGSize size, bool opaque, nfloat scale)
		{
			if (scale <= 0)
				scale = UIScreen.MainScreen.Scale;
			double w = Math.Ceiling ((double) (size.Width * scale)), h = Math.Ceiling ((double) (size.Height * scale));
			if (!(w > 0 && h > 0 && w * h <= 1 << 26)) {
				Contexts.Push ((null, scale));
				return;
			}
			var context = new CGContext ((int) w, (int) h, opaque);
			context.ScaleCTM (scale, scale);
			Contexts.Push ((context, scale));
		}

		public static CGContext GetCurrentContext () => Contexts.Count > 0 ? Contexts.Peek ().Context : null;

		public static UIImage GetImageFromCurrentImageContext ()
		{
			if (Contexts.Count == 0 || Contexts.Peek ().Context == null)
				return null;
			var top = Contexts.Peek ();
			return new UIImage (top.Context.ToImage (), top.Scale);
		}

		public static void EndImageContext ()
		{
			if (Contexts.Count > 0)
				Contexts.Pop ();
		}

		public static void PushContext (CGContext context) => Contexts.Push ((context, 1));

		public static void PopContext () => EndImageContext ();
	}
}
