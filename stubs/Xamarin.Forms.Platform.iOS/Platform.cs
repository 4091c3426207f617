// Stand-in for Xamarin.Forms' iOS renderers (the iOS platform layer is not served for this target): one plain UIView per visual element.
using System.Linq;
using CoreGraphics;
using UIKit;

namespace Xamarin.Forms.Platform.iOS
{
	public interface IVisualElementRenderer
	{
		UIView NativeView { get; }
	}

	public static class Platform
	{
		/// <summary>
		/// Makes the native view of an element and of its visual children, and enables the platform
		/// for them so that Forms lays them out; the view follows the element's bounds in its parent
		/// (moved by its translation), colour, opacity, visibility and clipping.
		/// </summary>
		public static IVisualElementRenderer CreateRenderer (VisualElement element)
		{
			return new VisualElementRenderer (element);
		}
	}

	class VisualElementRenderer : IVisualElementRenderer
	{
		public VisualElementRenderer (VisualElement element)
		{
			Element = element;
			NativeView = new UIView (CGRect.Empty);
			foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement> ())
				NativeView.AddSubview (Platform.CreateRenderer (child).NativeView);
			element.PropertyChanged += (sender, e) => Update ();
			((IVisualElementController)element).IsPlatformEnabled = true;
			Update ();
		}

		void Update ()
		{
			var bounds = Element.Bounds;
			NativeView.Frame = new CGRect ((nfloat)(bounds.X + Element.TranslationX), (nfloat)(bounds.Y + Element.TranslationY), (nfloat)bounds.Width, (nfloat)bounds.Height);
			NativeView.BackgroundColor = GetColor (Element).ToUIColor ();
			NativeView.Alpha = (nfloat)Element.Opacity;
			NativeView.Hidden = !Element.IsVisible;
			NativeView.ClipsToBounds = Element is ScrollView || (Element as Layout)?.IsClippedToBounds == true;
		}

		public VisualElement Element { get; private set; }
		public UIView NativeView { get; private set; }

		// A box view shows its Color, a page without a colour is white, as on iOS.
		static Color GetColor (VisualElement element)
		{
			var box = element as BoxView;
			if (box != null && !box.Color.IsDefault)
				return box.Color;
			if (!element.BackgroundColor.IsDefault)
				return element.BackgroundColor;
			var brush = element.Background as SolidColorBrush;
			if (brush != null && !brush.Color.IsDefault)
				return brush.Color;
			return element is Page ? Color.White : Color.Default;
		}
	}

	public static class ColorExtensions
	{
		public static UIColor ToUIColor (this Color color)
		{
			if (color.IsDefault)
				return null;
			return UIColor.FromRGBA ((nfloat)color.R, (nfloat)color.G, (nfloat)color.B, (nfloat)color.A);
		}
	}
}
