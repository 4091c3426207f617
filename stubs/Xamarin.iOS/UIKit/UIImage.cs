// Stand-in for UIKit's UIImage (the iOS platform cannot run here): an RGBA bitmap with a scale; PNG is the only file format.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public class UIImage : NSObject
	{
		CGImage image;
		nfloat scale = 1;

		public UIImage ()
		{
		}

		protected internal UIImage (IntPtr handle) : base (handle)
		{
		}

		public UIImage (CGImage cgImage) : this (cgImage, 1)
		{
		}

		internal UIImage (CGImage cgImage, nfloat scale)
		{
			image = cgImage;
			this.scale = scale;
		}

		public CGImage CGImage => image;

		public CGSize Size => image == null ? CGSize.Empty : new CGSize (image.Width / scale, image.Height / scale);

		// Goes through the class's method table, so a swizzled imageNamed: answers first.
		public static UIImage FromBundle (string name)
		{
			if (name == null)
				throw new ArgumentNullException (nameof (name));
			var str = new NSString (name);
			var result = Messaging.SendClassIntPtr (typeof (UIImage), "imageNamed:", str.Handle);
			GC.KeepAlive (str);
			return Runtime.GetNSObject<UIImage> (result);
		}

		// The default imageNamed: — there is no application bundle here, so no name is found.
		internal static UIImage DefaultImageNamed (string name) => null;

		// The default imageWithContentsOfFile:.
		internal static UIImage DefaultFromFile (string path)
		{
			var pixels = ReadFile (path, out int width, out int height);
			return pixels == null ? null : new UIImage (new CGImage (width, height, pixels), ScaleOfFile (path));
		}

		// The default initWithContentsOfFile:: this image, or null when the file is not a readable PNG.
		internal UIImage DefaultInitWithContentsOfFile (string path)
		{
			var pixels = ReadFile (path, out int width, out int height);
			if (pixels == null)
				return null;
			image = new CGImage (width, height, pixels);
			scale = ScaleOfFile (path);
			return this;
		}

		static byte [] ReadFile (string path, out int width, out int height)
		{
			width = height = 0;
			try {
				return Png.Decode (File.ReadAllBytes (path), out width, out height);
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) {
				return null;
			}
		}

		static nfloat ScaleOfFile (string path)
		{
			var name = Path.GetFileNameWithoutExtension (path);
			return name.EndsWith ("@3x", StringComparison.Ordinal) ? 3 : name.EndsWith ("@2x", StringComparison.Ordinal) ? 2 : 1;
		}

		// Null for data that is not a PNG.
		public static UIImage LoadFromData (NSData data)
		{
			if (data == null)
				throw new ArgumentNullException (nameof (data));
			var pixels = Png.Decode (data.ToArray (), out int width, out int height);
			return pixels == null ? null : new UIImage (new CGImage (width, height, pixels));
		}

		// An image of the new size at scale 1, resampled nearest-neighbour; null for an empty size.
		public UIImage Scale (CGSize newSize)
		{
			int w = (int) Math.Ceiling ((double) newSize.Width), h = (int) Math.Ceiling ((double) newSize.Height);
			if (w <= 0 || h <= 0)
				return null;
			var pixels = new byte [w * h * 4];
			if (image != null && image.Width > 0 && image.Height > 0) {
				for (int y = 0; y < h; y++)
					for (int x = 0; x < w; x++)
						Array.Copy (image.Pixels, ((long) y * image.Height / h * image.Width + (long) x * image.Width / w) * 4, pixels, (y * w + x) * 4, 4);
			}
			return new UIImage (new CGImage (w, h, pixels));
		}

		// Draws the image stretched over rect in the current context.
		public void Draw (CGRect rect)
		{
			if (image != null)
				UIGraphics.GetCurrentContext ()?.DrawImage (rect, image);
		}

		public NSData AsPNG () => image == null ? null : NSData.FromArray (Png.Encode (image.Width, image.Height, image.Pixels));
	}
}
