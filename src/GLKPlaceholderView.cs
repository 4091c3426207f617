/*
 * Stands in for a GLKView by covering itself with a PlaceholderView whose actual type is GLKView
 * and whose actual object is this view.
 */
using OpenGLES;
using UIKit;
using GLKit;

namespace MonoTouch.Design
{
	public class GLKPlaceholderView : GLKit.GLKView, IPlaceholder
	{
		PlaceholderView placeholder;

		public GLKPlaceholderView (string text, PlaceholderStyle style)
		{
			placeholder = new PlaceholderView (text, style, typeof (GLKView), this);
			this.AddSubview (placeholder);
		}

		public System.Type ActualType {
			get { return placeholder.ActualType; }
		}

		public object ActualObject {
			get { return placeholder.ActualObject; }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			// Keeps the placeholder filling the whole view on every layout pass.
			placeholder.Frame = this.Bounds;
		}
	}
}
