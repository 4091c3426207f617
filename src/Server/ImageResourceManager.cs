/*
 * Serves images by name in place of UIImage's own loaders. The static constructor swizzles four
 * UIImage loading selectors onto one handler, which asks the instance last passed to SetCurrent
 * and falls back to the displaced implementation when no image is found. Images come from sized
 * placeholders, from prefixed assembly manifest resources whose names use an underscore escape
 * scheme, or from SetImage, which also records a reverse map from image to name. Once this class
 * is initialized, SetCurrent must run before UIImage loads any non-null name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design.Server
{
	public class ImageResourceManager
	{
		const string ASM_RESOURCE_PREFIX = "__monotouch_content_";

		internal static UIImage defaultPlaceholder;

		static ImageResourceManager current;
		static ReplacementMethod1 UIImageFromFilename, SwizzledUIImageFromName, SwizzledUIImageFromContentsOfFile, SwizzledInitWithContentsOfFile;

		static ImageResourceManager()
		{
			// Drawn once per process at 150 by 150 points.
			defaultPlaceholder = DrawPlaceholder((CGSize)new SizeF(150, 150));
			var imageClass = new Class("UIImage");
			// All four selectors share one handler, and each passes the name or path as its single
			// argument.
			imageClass.SwizzleClassMethod(Selector.GetHandle("fromBundle:"), SwizzledImageLoader);
			imageClass.SwizzleClassMethod(Selector.GetHandle("imageNamed:"), SwizzledImageLoader);
			imageClass.SwizzleClassMethod(Selector.GetHandle("imageWithContentsOfFile:"), SwizzledImageLoader);
			imageClass.SwizzleInstanceMethod(Selector.GetHandle("initWithContentsOfFile:"), SwizzledImageLoader);
		}

		Dictionary<string, UIImage> imageResources = new Dictionary<string, UIImage>();
		Dictionary<UIImage, string> reverseImageResources = new Dictionary<UIImage, string>();

		/// <summary>
		/// When true, GetImage wraps the stored CGImage in a new UIImage on each call, so callers
		/// get distinct UIImage objects.
		/// </summary>
		public bool DuplicateImages { get; set; }

		/// <summary>
		/// The name handle is turned into a managed object and then a string; a null handle or a
		/// lookup miss goes to the original implementation with the same arguments.
		/// </summary>
		static IntPtr SwizzledImageLoader(IMP1 original, IntPtr id, IntPtr sel, IntPtr name)
		{
			UIImage image = null;
			if (name != IntPtr.Zero) {
				var nameStr = Runtime.GetNSObject(name);
				image = current.GetImage(nameStr.ToString());
			}

			return image != null
				? image.Handle
				: original(id, sel, name);
		}

		public void SetCurrent()
		{
			current = this;

		}

		/// <summary>
		/// The first registration of a name wins, so a later call with another size is ignored; no
		/// reverse mapping is recorded here.
		/// </summary>
		public void RegisterResource(string name, SizeF size)
		{
			if (!imageResources.ContainsKey(name)) {
				imageResources.Add(name, DrawPlaceholder((CGSize)size));
			}
		}

		public void RegisterAssembly(Assembly asm)
		{
			foreach (var resource in asm.GetManifestResourceNames()) {
				if (!resource.StartsWith(ASM_RESOURCE_PREFIX))
					continue;

				// For example, "__monotouch_content_img_fa.png" loses its prefix to give
				// "img_fa.png", which unescapes to "img/a.png".
				var name = UnescapeMangledResource(resource.Substring(ASM_RESOURCE_PREFIX.Length));
				using (var strm = asm.GetManifestResourceStream(resource)) {
					SetImage(name, strm.ToImage());
				}
			}
		}

		public UIImage GetImage(string name)
		{
			UIImage image;
			// A bare name falls back to a ".png" key, so "logo" also finds "logo.png".
			if (!imageResources.TryGetValue(name, out image))
				imageResources.TryGetValue(name + ".png", out image);

			return image != null && DuplicateImages
				? new UIImage(image.CGImage)
				: image;
		}

		public void SetImage(string name, UIImage value)
		{
			// Replacing a name leaves the earlier image's reverse entry in place, so TryGetName
			// can still resolve it.
			imageResources[name] = value;
			reverseImageResources[value] = name;
		}

		public bool TryGetName(UIImage image, out string name)
		{
			return reverseImageResources.TryGetValue(image, out name);
		}

		static string UnescapeMangledResource(string mangled)
		{
			var sb = new StringBuilder(mangled.Length);
			for (int i = 0; i < mangled.Length; i++) {
				char c = mangled[i];
				if (c != '_') {
					sb.Append(c);
					continue;
				}

				// A single trailing underscore moves the index past the end, and the read below
				// then throws IndexOutOfRangeException.
				i++;
				char escaped = mangled[i];
				switch (escaped) {
				case '_':
					sb.Append('_');
					break;
				case 'f':
					sb.Append('/');
					break;
				case 'b':
					sb.Append('\\');
					break;
				default:
					throw new Exception("Unknown resource escape char '" + escaped + "'");
				}
			}
			return sb.ToString();
		}

		public static UIImage DrawPlaceholder(CGSize size)
		{
			// Opaque at scale 1, so the pixel size equals the point size.
			UIGraphics.BeginImageContextWithOptions(size, true, 1.0f);
			try {

				var ctx = UIGraphics.GetCurrentContext();
				// The early return still passes through finally, so the context is always ended.
				if (ctx == null)
					return null;

				PlaceholderView.DrawPlaceholderBackground(ctx, new CGRect(CGPoint.Empty, size), false);

				// We draw within the margins of the rounded size, but always take into account
				// the actual centering offset when drawing returning to the actual size.
				var iSize = size;
				// Limits the drawing area to at most 2:1; a 300x100 size becomes 200x100 with an
				// offset of 50, which centers it horizontally, while 100x300 becomes 100x200 with
				// an offset of 0.
				if (iSize.Height > 2 * iSize.Width) {
					iSize.Height = 2 * iSize.Width;
				} else if (iSize.Width > 2 * iSize.Height) {
					iSize.Width = 2 * iSize.Height;
				}
				nfloat offset = (nfloat)Math.Abs(size.Width - iSize.Width) / 2;

				var mountainPath = new CGPath();
				mountainPath.AddLines(new CGPoint[] {
					new CGPoint(2 + offset, iSize.Height - 2),
					new CGPoint((iSize.Width / 4) + offset, iSize.Height / 4),
					new CGPoint((2 * iSize.Width / 4) + offset, (3 * iSize.Height / 4)),
					new CGPoint((3 * iSize.Width / 4) + offset, (2 * iSize.Height / 4)),
					new CGPoint(iSize.Width - 4 + offset, iSize.Height - 2)
				});

				mountainPath.CloseSubpath();

				var gradient = new CGGradient(CGColorSpace.CreateDeviceRGB(), new CGColor[] {
					SharedStyles.ImageViewPlaceholderMountainGradientStart.ToCGColor(),
					SharedStyles.ImageViewPlaceholderMountainGradientEnd.ToCGColor()
				});

				// Clip consumes the current path and narrows the clip, so state is restored and
				// the path is added again before stroking.
				ctx.SaveState();
				ctx.AddPath(mountainPath);
				ctx.Clip();
				// The vertical gradient runs from the mountain base up to its peak height and
				// extends past both ends, filling the whole clipped shape.
				ctx.DrawLinearGradient(gradient,
					new CGPoint(0, iSize.Height - 2),
					new CGPoint(0, iSize.Height / 4),
					CGGradientDrawingOptions.DrawsAfterEndLocation | CGGradientDrawingOptions.DrawsBeforeStartLocation);
				ctx.RestoreState();

				ctx.AddPath(mountainPath);
				ctx.SetStrokeColor(SharedStyles.ImageViewPlaceholderMountainStroke.ToCGColor());
				ctx.SetLineWidth(.2f);
				ctx.StrokePath();

				// The sun's diameter is one eighth of the larger side, placed at six eighths
				// across and one eighth down.
				nfloat r = (nfloat)Math.Max(iSize.Width / 8, iSize.Height / 8);
				ctx.AddEllipseInRect(new CGRect(6 * iSize.Width / 8 + offset, iSize.Height / 8, r, r));
				ctx.SetFillColor(SharedStyles.ImageViewPlaceholderSunColor.ToCGColor());
				ctx.FillPath();

				return UIGraphics.GetImageFromCurrentImageContext();
			} finally {
				UIGraphics.EndImageContext();
			}
		}

		public static UIImage DrawWKInterfaceGroupPlaceholder(CGSize size, string label = "Group")
		{
			// Not opaque, so the area outside the dashed rectangle stays transparent.
			UIGraphics.BeginImageContextWithOptions(size, false, 1.0f);
			try {
				var dashLength = 5f;

				// The rounded rectangle is centered inside the full size; the dash pattern below
				// is 10 on and 10 off, starting at phase 5.
				var roundSize = size.RoundToMultiples(dashLength);
				var roundRect = new CGRect(
					(size.Width - roundSize.Width) / 2, (size.Height - roundSize.Height) / 2,
					roundSize.Width, roundSize.Height);
				var roundRectPoint = roundRect.Center();

				var white = new UIColor(new nfloat(1.0f), new nfloat(1.0f), new nfloat(1.0f), (nfloat)0.67f);
				white.SetStroke();
				UIColor.Clear.SetFill();
				var bezierPath = UIBezierPath.FromRect(roundRect);
				bezierPath.LineWidth = 3.0f;
				bezierPath.SetLineDash(new nfloat[] { dashLength * 2, dashLength * 2 }, dashLength);
				bezierPath.Fill();
				bezierPath.Stroke();

				var nsLabel = new NSString(label);
				// The label is measured with the preferred body font, bounded by the image size,
				// and centered on the rectangle's center.
				var labelSize = nsLabel.GetStringSize(UIFont.PreferredBody, size);
				nsLabel.DrawString(
					new CGPoint(roundRectPoint.X - labelSize.Width / 2, roundRectPoint.Y - labelSize.Height / 2),
					new UIStringAttributes {
						Font = UIFont.PreferredBody,
						ForegroundColor = white
					});

				return UIGraphics.GetImageFromCurrentImageContext();
			} finally {
				UIGraphics.EndImageContext();
			}
		}
	}
}
