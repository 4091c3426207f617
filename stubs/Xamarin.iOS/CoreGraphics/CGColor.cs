// Stand-in for CoreGraphics' colour spaces, colours and gradients (the iOS platform cannot run here): plain values.
using System;

namespace CoreGraphics
{
	public enum CGColorSpaceModel
	{
		Unknown = -1, Monochrome, RGB, CMYK, Lab, DeviceN, Indexed, Pattern,
	}

	public class CGColorSpace : CGNativeObject
	{
		internal CGColorSpace (CGColorSpaceModel model)
		{
			Model = model;
		}

		public CGColorSpaceModel Model { get; }

		internal int Components => Model == CGColorSpaceModel.Monochrome ? 1 : Model == CGColorSpaceModel.CMYK ? 4 : Model == CGColorSpaceModel.Pattern ? 0 : 3;

		public static CGColorSpace CreateDeviceRGB () => new CGColorSpace (CGColorSpaceModel.RGB);
		public static CGColorSpace CreateGenericRgb () => new CGColorSpace (CGColorSpaceModel.RGB);
		public static CGColorSpace CreateDeviceCmyk () => new CGColorSpace (CGColorSpaceModel.CMYK);
		internal static CGColorSpace CreateDeviceGray () => new CGColorSpace (CGColorSpaceModel.Monochrome);
	}

	public class CGColor : CGNativeObject
	{
		readonly nfloat [] components;

		// Components are the colour space's followed by alpha; a missing alpha counts as opaque.
		public CGColor (CGColorSpace colorspace, nfloat [] components)
		{
			ColorSpace = colorspace ?? throw new ArgumentNullException (nameof (colorspace));
			int n = colorspace.Components;
			this.components = new nfloat [n + 1];
			for (int i = 0; i <= n; i++)
				this.components [i] = components != null && i < components.Length ? components [i] : (i == n ? 1 : 0);
		}

		public CGColor (CGColor source, nfloat alpha) : this (source.ColorSpace, source.components)
		{
			components [components.Length - 1] = alpha;
			PatternRgba = source.PatternRgba;
		}

		// A pattern colour: no readable components, drawn as this approximate colour.
		internal CGColor (nfloat r, nfloat g, nfloat b) : this (new CGColorSpace (CGColorSpaceModel.Pattern), new nfloat [] { 1 })
		{
			PatternRgba = new double [] { r, g, b, 1 };
		}

		internal double [] PatternRgba;

		public CGColorSpace ColorSpace { get; }

		nfloat Alpha => components [components.Length - 1];

		// The colour as straight red, green, blue, alpha in 0..1.
		internal double [] ToRgba ()
		{
			var c = components;
			double a = Clamp (Alpha);
			switch (ColorSpace.Model) {
			case CGColorSpaceModel.Monochrome:
				return new [] { Clamp (c [0]), Clamp (c [0]), Clamp (c [0]), a };
			// Uses the plain formula (1 - component) * (1 - k), whereas CoreGraphics converts CMYK
			// to RGB through its colour management.
			case CGColorSpaceModel.CMYK:
				double k = 1 - Clamp (c [3]);
				return new [] { (1 - Clamp (c [0])) * k, (1 - Clamp (c [1])) * k, (1 - Clamp (c [2])) * k, a };
			case CGColorSpaceModel.Pattern:
				return new [] { PatternRgba [0], PatternRgba [1], PatternRgba [2], a };
			default:
				return new [] { Clamp (c [0]), Clamp (c [1]), Clamp (c [2]), a };
			}
		}

		static double Clamp (nfloat v) => Math.Clamp ((double) v, 0, 1);
	}

	[Flags]
	public enum CGGradientDrawingOptions : uint
	{
		None = 0, DrawsBeforeStartLocation = 1, DrawsAfterEndLocation = 2,
	}

	public class CGGradient : CGNativeObject
	{
		// Colours evenly spaced from location 0 to 1.
		internal readonly double [][] Stops;

		/// <summary>
		/// The colour space argument is ignored here and the colours are kept as straight RGBA,
		/// whereas CoreGraphics converts the colours into that space.
		/// </summary>
		public CGGradient (CGColorSpace colorspace, CGColor [] colors)
		{
			Stops = Array.ConvertAll (colors, c => c.ToRgba ());
		}

		internal double [] ColorAt (double t)
		{
			if (Stops.Length == 1)
				return Stops [0];
			double pos = Math.Clamp (t, 0, 1) * (Stops.Length - 1);
			int i = Math.Min ((int) pos, Stops.Length - 2);
			double f = pos - i;
			var result = new double [4];
			for (int c = 0; c < 4; c++)
				result [c] = Stops [i] [c] * (1 - f) + Stops [i + 1] [c] * f;
			return result;
		}
	}
}
