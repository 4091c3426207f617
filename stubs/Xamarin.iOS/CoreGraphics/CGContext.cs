// Stand-in for CoreGraphics' bitmap contexts, paths and images (the iOS platform cannot run here): an RGBA bitmap without anti-aliasing; strokes of paths, shadows and text are not drawn.
using System;
using System.Collections.Generic;

namespace CoreGraphics
{
	public class CGImage : CGNativeObject
	{
		// Straight (not premultiplied) RGBA, 4 bytes a pixel, rows top to bottom.
		internal readonly int Width, Height;
		internal readonly byte [] Pixels;

		internal CGImage (int width, int height, byte [] pixels)
		{
			Width = width;
			Height = height;
			Pixels = pixels ?? new byte [width * height * 4];
		}
	}

	public class CGPath : CGNativeObject
	{
		internal readonly List<CGPoint []> Subpaths = new List<CGPoint []> ();

		public CGPath ()
		{
		}

		// Starts a subpath at the first point with lines to the others.
		public void AddLines (CGPoint [] points)
		{
			if (points != null && points.Length > 0)
				Subpaths.Add ((CGPoint []) points.Clone ());
		}

		// Subpaths are filled as closed polygons, so closing changes nothing.
		public void CloseSubpath ()
		{
		}
	}

	public class CGContext : CGNativeObject
	{
		class State
		{
			// Device = (ScaleX * x + TranslateX, ScaleY * y + TranslateY); the y axis points down as in UIKit.
			public double ScaleX = 1, ScaleY = 1, TranslateX, TranslateY;
			public int ClipLeft, ClipTop, ClipRight, ClipBottom;
			public bool [] Mask;
			public double [] Fill = { 0, 0, 0, 1 }, Stroke = { 0, 0, 0, 1 };
			public double LineWidth = 1, Alpha = 1;
			public CGSize ShadowOffset;
			public nfloat ShadowBlur;

			public State Copy () => (State) MemberwiseClone ();
		}

		internal readonly int Width, Height;
		internal readonly byte [] Pixels;
		readonly bool opaque;
		State state = new State ();
		readonly Stack<State> saved = new Stack<State> ();
		readonly List<(double X, double Y) []> path = new List<(double X, double Y) []> ();

		internal CGContext (int width, int height, bool opaque)
		{
			Width = width;
			Height = height;
			this.opaque = opaque;
			Pixels = new byte [width * height * 4];
			if (opaque)
				for (int i = 3; i < Pixels.Length; i += 4)
					Pixels [i] = 255;
			state.ClipRight = width;
			state.ClipBottom = height;
		}

		internal CGImage ToImage () => new CGImage (Width, Height, (byte []) Pixels.Clone ());

		public void SaveState () => saved.Push (state.Copy ());

		public void RestoreState ()
		{
			if (saved.Count > 0)
				state = saved.Pop ();
		}

		public void TranslateCTM (nfloat tx, nfloat ty)
		{
			state.TranslateX += state.ScaleX * (double) tx;
			state.TranslateY += state.ScaleY * (double) ty;
		}

		public void ScaleCTM (nfloat sx, nfloat sy)
		{
			state.ScaleX *= (double) sx;
			state.ScaleY *= (double) sy;
		}

		public void ClipToRect (CGRect rect)
		{
			ToDevice (rect, out int left, out int top, out int right, out int bottom);
			state.ClipLeft = Math.Max (state.ClipLeft, left);
			state.ClipTop = Math.Max (state.ClipTop, top);
			state.ClipRight = Math.Min (state.ClipRight, right);
			state.ClipBottom = Math.Min (state.ClipBottom, bottom);
		}

		public void SetAlpha (nfloat alpha) => state.Alpha = Math.Clamp ((double) alpha, 0, 1);
		internal nfloat Alpha => (nfloat) state.Alpha;
		public void SetFillColor (CGColor color) => state.Fill = color.ToRgba ();
		public void SetStrokeColor (CGColor color) => state.Stroke = color.ToRgba ();
		public void SetLineWidth (nfloat w) => state.LineWidth = (double) w;

		public void SetShadow (CGSize offset, nfloat blur)
		{
			state.ShadowOffset = offset;
			state.ShadowBlur = blur;
		}

		public void FillRect (CGRect rect)
		{
			ToDevice (rect, out int left, out int top, out int right, out int bottom);
			for (int y = top; y < bottom; y++)
				Span (y, left, right, state.Fill);
		}

		public void StrokeRect (CGRect rect) => StrokeRectWithWidth (rect, (nfloat) state.LineWidth);

		// The line is centred on the edges: four bands of the given width that do not overlap.
		public void StrokeRectWithWidth (CGRect rect, nfloat width)
		{
			var fill = state.Fill;
			state.Fill = state.Stroke;
			nfloat h = width / 2, x = rect.X - h, y = rect.Y - h, w = rect.Width + width, ht = rect.Height + width;
			FillRect (new CGRect (x, y, w, width));
			FillRect (new CGRect (x, rect.Bottom - h, w, width));
			FillRect (new CGRect (x, rect.Y + h, width, rect.Height - width));
			FillRect (new CGRect (rect.Right - h, rect.Y + h, width, rect.Height - width));
			state.Fill = fill;
		}

		public void AddPath (CGPath path)
		{
			foreach (var sub in path.Subpaths)
				this.path.Add (Array.ConvertAll (sub, p => Transform (p.X, p.Y)));
		}

		public void AddEllipseInRect (CGRect rect)
		{
			// Unlike CoreGraphics, which adds the ellipse as a closed run of Bézier curves, this
			// stub adds a polygon of 48 points, so a large ellipse shows straight edges when it is
			// filled or clipped.
			var points = new (double X, double Y) [48];
			double cx = (double) rect.X + (double) rect.Width / 2, cy = (double) rect.Y + (double) rect.Height / 2;
			for (int i = 0; i < points.Length; i++) {
				double angle = 2 * Math.PI * i / points.Length;
				points [i] = Transform ((nfloat) (cx + Math.Cos (angle) * (double) rect.Width / 2), (nfloat) (cy + Math.Sin (angle) * (double) rect.Height / 2));
			}
			path.Add (points);
		}

		public void FillPath ()
		{
			Rasterize ((y, left, right) => Span (y, left, right, state.Fill));
			path.Clear ();
		}

		public void StrokePath () => path.Clear ();

		// Intersects the clip with the current path (nonzero winding) and clears the path.
		public void Clip ()
		{
			var mask = new bool [Width * Height];
			Rasterize ((y, left, right) => {
				for (int x = Math.Max (left, 0); x < Math.Min (right, Width); x++)
					mask [y * Width + x] = state.Mask == null || state.Mask [y * Width + x];
			});
			state.Mask = mask;
			path.Clear ();
		}

		// Paints the whole clip area with the colours projected on the start-end axis.
		public void DrawLinearGradient (CGGradient gradient, CGPoint startPoint, CGPoint endPoint, CGGradientDrawingOptions options)
		{
			var s = Transform (startPoint.X, startPoint.Y);
			var e = Transform (endPoint.X, endPoint.Y);
			double dx = e.X - s.X, dy = e.Y - s.Y, length = dx * dx + dy * dy;
			for (int y = state.ClipTop; y < state.ClipBottom; y++) {
				for (int x = state.ClipLeft; x < state.ClipRight; x++) {
					double t = length == 0 ? 0 : ((x + 0.5 - s.X) * dx + (y + 0.5 - s.Y) * dy) / length;
					if ((t < 0 && !options.HasFlag (CGGradientDrawingOptions.DrawsBeforeStartLocation)) || (t > 1 && !options.HasFlag (CGGradientDrawingOptions.DrawsAfterEndLocation)))
						continue;
					Span (y, x, x + 1, gradient.ColorAt (t));
				}
			}
		}

		// Paints the image stretched over the rectangle, upright, sampling the nearest pixel (what -[UIImage drawInRect:] asks).
		internal void DrawImage (CGRect rect, CGImage image)
		{
			ToDevice (rect, out int left, out int top, out int right, out int bottom);
			var rgba = new double [4];
			for (int y = top; y < bottom; y++) {
				for (int x = left; x < right && image.Width > 0 && image.Height > 0; x++) {
					int i = ((int) ((long) (y - top) * image.Height / (bottom - top)) * image.Width + (int) ((long) (x - left) * image.Width / (right - left))) * 4;
					for (int c = 0; c < 4; c++)
						rgba [c] = image.Pixels [i + c] / 255.0;
					Span (y, x, x + 1, rgba);
				}
			}
		}

		(double X, double Y) Transform (nfloat x, nfloat y) => (state.ScaleX * (double) x + state.TranslateX, state.ScaleY * (double) y + state.TranslateY);

		// Pixels whose centres fall inside the rectangle.
		void ToDevice (CGRect rect, out int left, out int top, out int right, out int bottom)
		{
			var a = Transform (rect.X, rect.Y);
			var b = Transform (rect.Right, rect.Bottom);
			left = PixelFrom (Math.Min (a.X, b.X));
			right = PixelFrom (Math.Max (a.X, b.X));
			top = PixelFrom (Math.Min (a.Y, b.Y));
			bottom = PixelFrom (Math.Max (a.Y, b.Y));
		}

		static int PixelFrom (double edge) => (int) Math.Clamp (Math.Ceiling (edge - 0.5), int.MinValue / 2, int.MaxValue / 2);

		// Scanline fill of the path with the nonzero winding rule, sampling pixel centres.
		void Rasterize (Action<int, int, int> span)
		{
			var crossings = new List<(double X, int Winding)> ();
			for (int y = Math.Max (state.ClipTop, 0); y < Math.Min (state.ClipBottom, Height); y++) {
				double sy = y + 0.5;
				crossings.Clear ();
				foreach (var poly in path) {
					for (int i = 0; i < poly.Length; i++) {
						var p = poly [i];
						var q = poly [(i + 1) % poly.Length];
						if ((p.Y <= sy) == (q.Y <= sy))
							continue;
						crossings.Add ((p.X + (sy - p.Y) * (q.X - p.X) / (q.Y - p.Y), q.Y > p.Y ? 1 : -1));
					}
				}
				crossings.Sort ((m, n) => m.X.CompareTo (n.X));
				int winding = 0;
				for (int i = 0; i < crossings.Count - 1; i++) {
					winding += crossings [i].Winding;
					if (winding != 0)
						span (y, PixelFrom (crossings [i].X), PixelFrom (crossings [i + 1].X));
				}
			}
		}

		// Blends a colour (straight RGBA, 0..1) source-over onto pixels [left, right) of row y, inside the clip.
		void Span (int y, int left, int right, double [] rgba)
		{
			if (y < state.ClipTop || y >= state.ClipBottom)
				return;
			double a = rgba [3] * state.Alpha;
			if (a <= 0)
				return;
			for (int x = Math.Max (left, state.ClipLeft); x < Math.Min (right, state.ClipRight); x++) {
				if (state.Mask != null && !state.Mask [y * Width + x])
					continue;
				int i = (y * Width + x) * 4;
				double da = opaque ? 1 : Pixels [i + 3] / 255.0, outA = a + da * (1 - a);
				for (int c = 0; c < 3; c++)
					Pixels [i + c] = (byte) Math.Round ((rgba [c] * a + Pixels [i + c] / 255.0 * da * (1 - a)) / outA * 255);
				Pixels [i + 3] = (byte) Math.Round (outA * 255);
			}
		}
	}
}
