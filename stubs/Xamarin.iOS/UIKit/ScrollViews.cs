// Stand-in for UIKit's UIScrollView and UITextView (the iOS platform cannot run here): the content offset is the bounds origin.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("UIScrollView")]
	public class UIScrollView : UIView
	{
		const float IndicatorThickness = 2.5f, IndicatorInset = 3.5f;

		UIImageView horizontalIndicator, verticalIndicator;

		public UIScrollView ()
		{
			CreateIndicators ();
		}

		public UIScrollView (CGRect frame) : base (frame)
		{
			CreateIndicators ();
		}

		protected internal UIScrollView (IntPtr handle) : base (handle)
		{
			CreateIndicators ();
		}

		void CreateIndicators ()
		{
			ShowsHorizontalScrollIndicator = true;
			ShowsVerticalScrollIndicator = true;
		}

		/// <summary>
		/// A shown indicator is a subview (transparent while nothing scrolls), as on the device.
		/// </summary>
		public bool ShowsHorizontalScrollIndicator {
			get { return horizontalIndicator != null; }
			set { SetIndicator (ref horizontalIndicator, value); }
		}

		public bool ShowsVerticalScrollIndicator {
			get { return verticalIndicator != null; }
			set { SetIndicator (ref verticalIndicator, value); }
		}

		void SetIndicator (ref UIImageView indicator, bool shown)
		{
			if (shown && indicator == null) {
				indicator = new UIScrollViewScrollIndicator { Alpha = 0 };
				AddSubview (indicator);
				PlaceIndicators ();
			} else if (!shown && indicator != null) {
				indicator.RemoveFromSuperview ();
				indicator = null;
			}
		}

		/// <summary>
		/// Each indicator spans the whole edge of the bounds, ignoring ScrollIndicatorInsets and
		/// ContentSize, whereas UIKit sizes a scroll indicator to the visible share of the content
		/// and keeps it inside the indicator insets.
		/// </summary>
		void PlaceIndicators ()
		{
			var bounds = Bounds;
			if (horizontalIndicator != null)
				horizontalIndicator.Frame = new CGRect (bounds.X, bounds.Bottom - IndicatorInset, bounds.Width, IndicatorThickness);
			if (verticalIndicator != null)
				verticalIndicator.Frame = new CGRect (bounds.Right - IndicatorInset, bounds.Y, IndicatorThickness, bounds.Height);
		}

		internal override void LayoutContent ()
		{
			PlaceIndicators ();
		}

		public CGSize ContentSize { get; set; }

		public UIEdgeInsets ContentInset { get; set; }

		public UIEdgeInsets ScrollIndicatorInsets { get; set; }

		public CGPoint ContentOffset {
			get { return Bounds.Location; }
			set { Bounds = new CGRect (value, Bounds.Size); }
		}

		public bool ScrollEnabled { get; set; } = true;

		public bool PagingEnabled { get; set; }

		public bool Bounces { get; set; } = true;

		public bool BouncesZoom { get; set; } = true;

		public bool AlwaysBounceVertical { get; set; }

		public bool AlwaysBounceHorizontal { get; set; }

		public bool DirectionalLockEnabled { get; set; }

		public bool DelaysContentTouches { get; set; } = true;

		public bool CanCancelContentTouches { get; set; } = true;

		public UIScrollViewIndicatorStyle IndicatorStyle { get; set; }

		public UIScrollViewKeyboardDismissMode KeyboardDismissMode { get; set; }

		public nfloat MinimumZoomScale { get; set; } = 1;

		public nfloat MaximumZoomScale { get; set; } = 1;
	}

	[Register ("_UIScrollViewScrollIndicator")]
	internal class UIScrollViewScrollIndicator : UIImageView
	{
	}

	[Register ("UITextView")]
	public class UITextView : UIScrollView
	{
		UIFont font;

		public UITextView ()
		{
		}

		protected internal UITextView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Text and AttributedText are stored apart here; in UIKit setting either one replaces the
		/// other.
		/// </summary>
		public string Text { get; set; }

		public NSAttributedString AttributedText { get; set; }

		public UITextAutocapitalizationType AutocapitalizationType { get; set; } = UITextAutocapitalizationType.Sentences;

		public UIFont Font {
			get { return font ?? (font = UIFont.SystemFontOfSize (12)); }
			set { font = value; }
		}

		public UIColor TextColor { get; set; }

		public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;

		public bool Editable { get; set; } = true;

		public bool Selectable { get; set; } = true;

		public UIDataDetectorType DataDetectorTypes { get; set; }
	}
}
