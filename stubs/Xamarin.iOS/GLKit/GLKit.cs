// Stand-in for GLKit's GLKView and GLKViewController (the iOS platform cannot run here): nothing is drawn with GL.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace GLKit
{
	public enum GLKViewDrawableColorFormat : long { RGBA8888 = 0, RGB565 = 1, SRGBA8888 = 2 }

	public enum GLKViewDrawableDepthFormat : long { None = 0, Format16 = 1, Format24 = 2 }

	public enum GLKViewDrawableStencilFormat : long { FormatNone = 0, Format8 = 1 }

	public enum GLKViewDrawableMultisample : long { None = 0, Sample4x = 1 }

	[Register ("GLKView")]
	public class GLKView : UIView
	{
		public GLKView ()
		{
		}

		public GLKView (CGRect frame) : base (frame)
		{
		}

		protected internal GLKView (IntPtr handle) : base (handle)
		{
		}

		public GLKViewDrawableColorFormat DrawableColorFormat { get; set; }

		public GLKViewDrawableDepthFormat DrawableDepthFormat { get; set; }

		public GLKViewDrawableStencilFormat DrawableStencilFormat { get; set; }

		public GLKViewDrawableMultisample DrawableMultisample { get; set; }

		public bool EnableSetNeedsDisplay { get; set; } = true;
	}

	[Register ("GLKViewController")]
	public class GLKViewController : UIViewController
	{
		public GLKViewController ()
		{
		}

		protected internal GLKViewController (IntPtr handle) : base (handle)
		{
		}

		public nint PreferredFramesPerSecond { get; set; } = 30;

		public bool PauseOnWillResignActive { get; set; } = true;

		public bool ResumeOnDidBecomeActive { get; set; } = true;

		internal override UIView CreateDefaultView ()
		{
			return new GLKView (UIScreen.MainScreen.Bounds);
		}
	}
}
