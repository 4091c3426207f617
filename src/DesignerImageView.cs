/*
 * Stands in for a UIImageView, keeping the caller's image apart from the image actually shown.
 * When neither an image nor animation images are set, a placeholder sized to the current bounds is
 * drawn into base.Image. Setting either property, and each layout pass, re-runs that choice.
 */
using System;
using System.Drawing;
using Foundation;
using UIKit;

namespace MonoTouch.Design
{
	[Register("__MonoDesignerImageView", true)]
	public class DesignerImageView : UIImageView, IPlaceholder
	{
		static DesignerImageView ()
		{
			NativeExtensions.RemoveOverride (typeof (DesignerImageView), new ObjCRuntime.Selector ("image"));
		}

		public DesignerImageView ()
		{

		}

		public Type ActualType {
			get {
				return typeof (UIImageView);
			}
		}

		public object ActualObject {
			get {
				return this;
			}
		}

		UIImage userImage;
		/// <summary>
		/// Reads return only userImage, so a drawn placeholder never shows up as the user's image.
		/// </summary>
		public override UIImage Image {
			get {
				return userImage;
			}
			set {
				userImage = value;
				SetPlaceholderImageIfNecessary ();
			}
		}

		public override UIImage[] AnimationImages {
			get {
				return base.AnimationImages;
			}
			set {
				base.AnimationImages = value;
				SetPlaceholderImageIfNecessary ();
			}
		}

		public bool HasImage {
			get { return userImage != null || AnimationImages != null; }
		}

		// prevent the default UIImageView behavior from resizing the view
		public override CoreGraphics.CGSize IntrinsicContentSize {
			get {
				// With no image, reporting no intrinsic metric keeps a drawn placeholder from
				// dictating the view's size.
				return HasImage ? base.IntrinsicContentSize : new CoreGraphics.CGSize (NoIntrinsicMetric, NoIntrinsicMetric);
			}
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();

			SetPlaceholderImageIfNecessary ();
		}

		void SetPlaceholderImageIfNecessary ()
		{
			if (HasImage) {
				// restore the user's image
				base.Image = userImage;
				return;
			}

			var bounds = Bounds;
			// A zero-size bounds yields no placeholder; the next layout pass retries once bounds
			// are set.
			if (bounds.IsEmpty)
				return;

			// set the placeholder image
			base.Image = MonoTouch.Design.Server.ImageResourceManager.DrawPlaceholder (bounds.Size);
		}
	}
}
