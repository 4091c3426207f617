/*
 * Placeholder colours shared by the designer, each an immutable tuple of red, green, blue and
 * alpha from 0 to 1. WithAlpha derives a variant that keeps a colour's red, green and blue and
 * replaces only its alpha.
 */
using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The designer's placeholder colours, as (red, green, blue, alpha) from 0 to 1.
	/// </summary>
	public static class SharedStyles
	{
		public static readonly Tuple<float, float, float, float> ViewPlaceholderBackground = Tuple.Create (0.87f, 0.89f, 0.93f, 1f);
		public static readonly Tuple<float, float, float, float> ViewErrorPlaceholderBackground = Tuple.Create (0.98f, 0.82f, 0.82f, 1f);
		public static readonly Tuple<float, float, float, float> ViewControllerPlaceholderBackground = Tuple.Create (0.94f, 0.94f, 0.95f, 1f);
		public static readonly Tuple<float, float, float, float> ViewControllerErrorPlaceholderBackground = Tuple.Create (0.99f, 0.88f, 0.88f, 1f);
		public static readonly Tuple<float, float, float, float> ViewPlaceholderText = Tuple.Create (0.35f, 0.38f, 0.45f, 1f);
		public static readonly Tuple<float, float, float, float> ViewControllerPlaceholderText = Tuple.Create (0.55f, 0.57f, 0.62f, 1f);
		public static readonly Tuple<float, float, float, float> ViewPlaceholderOuterBorder = Tuple.Create (0.62f, 0.65f, 0.72f, 1f);
		/// <summary>
		/// The only colour here with an alpha below 1: white at 0.6, drawn over whatever lies
		/// beneath the inner border.
		/// </summary>
		public static readonly Tuple<float, float, float, float> ViewPlaceholderInnerBorder = Tuple.Create (1f, 1f, 1f, 0.6f);
		/// <summary>
		/// Paired with ImageViewPlaceholderMountainGradientEnd as the two ends of one gradient,
		/// running from the darker green to the lighter one.
		/// </summary>
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainGradientStart = Tuple.Create (0.36f, 0.58f, 0.31f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainGradientEnd = Tuple.Create (0.68f, 0.84f, 0.52f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainStroke = Tuple.Create (0.22f, 0.38f, 0.19f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderSunColor = Tuple.Create (0.99f, 0.8f, 0.22f, 1f);

		/// <summary>
		/// Builds a new tuple and leaves the original colour unchanged. For example, WithAlpha
		/// (ViewPlaceholderText, 0.5f) gives (0.35, 0.38, 0.45, 0.5).
		/// </summary>
		public static Tuple<float, float, float, float> WithAlpha (Tuple<float, float, float, float> color, float alpha)
		{
			return Tuple.Create (color.Item1, color.Item2, color.Item3, alpha);
		}
	}
}
