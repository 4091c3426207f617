// Stand-in for UIKit's controls, labels, image views and pickers (the iOS platform cannot run here): they keep what they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("UIControl")]
	public class UIControl : UIView
	{
		public UIControl ()
		{
		}

		public UIControl (CGRect frame) : base (frame)
		{
		}

		protected internal UIControl (IntPtr handle) : base (handle)
		{
		}

		public bool Enabled { get; set; } = true;

		public bool Selected { get; set; }

		public bool Highlighted { get; set; }

		public UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }

		public UIControlContentVerticalAlignment VerticalAlignment { get; set; }
	}

	[Register ("UIButton")]
	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string> ();
		readonly Dictionary<UIControlState, NSAttributedString> attributedTitles = new Dictionary<UIControlState, NSAttributedString> ();
		readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIColor> titleShadowColors = new Dictionary<UIControlState, UIColor> ();
		readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage> ();
		readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage> ();
		static readonly Dictionary<IntPtr, UIButtonType> typedHandles = new Dictionary<IntPtr, UIButtonType> ();
		UIButtonType buttonType;
		UIFont font;

		public UIButton ()
		{
		}

		public UIButton (UIButtonType type)
		{
			buttonType = type;
		}

		/// <summary>
		/// A button class wrapping the handle that buttonWithType: made takes that button's type.
		/// </summary>
		protected internal UIButton (IntPtr handle) : base (handle)
		{
			lock (typedHandles) {
				if (typedHandles.TryGetValue (handle, out var type)) {
					typedHandles.Remove (handle);
					buttonType = type;
				}
			}
		}

		public static UIButton FromType (UIButtonType type)
		{
			return new UIButton (type);
		}

		/// <summary>
		/// buttonWithType: (sent to a button class): a button of the given type, whose handle the class's own
		/// wrapper then adopts with that type.
		/// </summary>
		[Export ("buttonWithType:")]
		internal static UIButton ButtonWithType (nint buttonType)
		{
			var button = new UIButton ((UIButtonType) (long) buttonType);
			lock (typedHandles)
				typedHandles [button.Handle] = button.buttonType;
			return button;
		}

		/// <summary>
		/// A state without a value of its own shows the normal state's, as on the device.
		/// </summary>
		static T ForState<T> (Dictionary<UIControlState, T> values, UIControlState state) where T : class
		{
			T value;
			if (values.TryGetValue (state, out value) || values.TryGetValue (UIControlState.Normal, out value))
				return value;
			return null;
		}

		static void SetForState<T> (Dictionary<UIControlState, T> values, T value, UIControlState state) where T : class
		{
			if (value == null)
				values.Remove (state);
			else
				values [state] = value;
		}

		public void SetTitle (string title, UIControlState forState)
		{
			SetForState (titles, title, forState);
		}

		public string Title (UIControlState state)
		{
			return ForState (titles, state);
		}

		public void SetAttributedTitle (NSAttributedString title, UIControlState state)
		{
			SetForState (attributedTitles, title, state);
		}

		public void SetTitleColor (UIColor color, UIControlState forState)
		{
			SetForState (titleColors, color, forState);
		}

		public UIColor TitleColor (UIControlState state)
		{
			return ForState (titleColors, state);
		}

		public void SetTitleShadowColor (UIColor color, UIControlState forState)
		{
			SetForState (titleShadowColors, color, forState);
		}

		public UIColor TitleShadowColor (UIControlState state)
		{
			return ForState (titleShadowColors, state);
		}

		public void SetImage (UIImage image, UIControlState forState)
		{
			SetForState (images, image, forState);
		}

		public UIImage ImageForState (UIControlState state)
		{
			return ForState (images, state);
		}

		public void SetBackgroundImage (UIImage image, UIControlState forState)
		{
			SetForState (backgroundImages, image, forState);
		}

		public UIImage BackgroundImageForState (UIControlState state)
		{
			return ForState (backgroundImages, state);
		}

		public UIFont Font {
			get { return font ?? (font = UIFont.SystemFontOfSize (buttonType == UIButtonType.Custom ? 18 : 15)); }
			set { font = value; }
		}

		public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.MiddleTruncation;

		public UIEdgeInsets ContentEdgeInsets { get; set; }

		public UIEdgeInsets TitleEdgeInsets { get; set; }

		public UIEdgeInsets ImageEdgeInsets { get; set; }

		public bool AdjustsImageWhenHighlighted { get; set; } = true;

		public bool AdjustsImageWhenDisabled { get; set; } = true;

		public bool ShowsTouchWhenHighlighted { get; set; }
	}

	[Register ("UILabel")]
	public class UILabel : UIView
	{
		UIFont font;
		UIColor textColor;

		public UILabel ()
		{
		}

		protected internal UILabel (IntPtr handle) : base (handle)
		{
		}

		public string Text { get; set; }

		public NSAttributedString AttributedText { get; set; }

		public UIFont Font {
			get { return font ?? (font = UIFont.SystemFontOfSize (17)); }
			set { font = value; }
		}

		public UIColor TextColor {
			get { return textColor ?? (textColor = UIColor.Black); }
			set { textColor = value; }
		}

		public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;

		public nint Lines { get; set; } = 1;

		public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;

		public bool AdjustsFontSizeToFitWidth { get; set; }

		public nfloat MinimumFontSize { get; set; }

		public nfloat MinimumScaleFactor { get; set; }

		public UIBaselineAdjustment BaselineAdjustment { get; set; }

		public bool Enabled { get; set; } = true;

		public bool Highlighted { get; set; }

		public UIColor HighlightedTextColor { get; set; }

		public UIColor ShadowColor { get; set; }

		public CGSize ShadowOffset { get; set; } = new CGSize (0, -1);

		public nfloat PreferredMaxLayoutWidth { get; set; }
	}

	[Register ("UIImageView")]
	public class UIImageView : UIView
	{
		UIImage image;
		UIImage[] animationImages;

		public UIImageView ()
		{
		}

		protected internal UIImageView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Read through the "image" method of the class, so that a replaced implementation answers.
		/// </summary>
		public virtual UIImage Image {
			get { return Runtime.GetNSObject<UIImage> (Messaging.SendIntPtr (this, "image")); }
			set { image = value; }
		}

		/// <summary>
		/// The unswizzled image: the one last given.
		/// </summary>
		internal UIImage DefaultImage ()
		{
			return image;
		}

		// Shows the image that the "image" method answers, stretched over the bounds.
		public override void Draw (CGRect rect) => Runtime.GetNSObject<UIImage> (Messaging.SendIntPtr (this, "image"))?.Draw (Bounds);

		public UIImage HighlightedImage { get; set; }

		public virtual UIImage[] AnimationImages {
			get { return animationImages; }
			set { animationImages = value; }
		}

		public double AnimationDuration { get; set; }

		public nint AnimationRepeatCount { get; set; }

		public bool Highlighted { get; set; }
	}

	[Register ("UITextField")]
	public class UITextField : UIControl
	{
		UIFont font;

		public UITextField ()
		{
		}

		protected internal UITextField (IntPtr handle) : base (handle)
		{
		}

		public string Text { get; set; }

		public NSAttributedString AttributedText { get; set; }

		public string Placeholder { get; set; }

		public UIFont Font {
			get { return font ?? (font = UIFont.SystemFontOfSize (17)); }
			set { font = value; }
		}

		public UIColor TextColor { get; set; }

		public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;

		public UITextBorderStyle BorderStyle { get; set; }

		public UITextFieldViewMode ClearButtonMode { get; set; }

		public bool AdjustsFontSizeToFitWidth { get; set; }

		public nfloat MinimumFontSize { get; set; }

		public bool ClearsOnBeginEditing { get; set; }

		public UITextAutocapitalizationType AutocapitalizationType { get; set; } = UITextAutocapitalizationType.Sentences;

		public UIImage Background { get; set; }

		public UIImage DisabledBackground { get; set; }
	}

	[Register ("UISwitch")]
	public class UISwitch : UIControl
	{
		public UISwitch () : base (new CGRect (0, 0, 51, 31))
		{
		}

		protected internal UISwitch (IntPtr handle) : base (handle)
		{
		}

		public bool On { get; set; }

		public UIColor OnTintColor { get; set; }

		public UIColor ThumbTintColor { get; set; }

		public UIImage OnImage { get; set; }

		public UIImage OffImage { get; set; }
	}

	[Register ("UISlider")]
	public class UISlider : UIControl
	{
		float value, minValue, maxValue = 1;

		public UISlider ()
		{
		}

		protected internal UISlider (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// The value stays within the bounds, as on the device: bounds set first keep a later value intact.
		/// </summary>
		public float Value {
			get { return value; }
			set { this.value = Math.Max (minValue, Math.Min (maxValue, value)); }
		}

		public float MinValue {
			get { return minValue; }
			set {
				minValue = value;
				if (maxValue < minValue)
					maxValue = minValue;
				Value = this.value;
			}
		}

		public float MaxValue {
			get { return maxValue; }
			set {
				maxValue = value;
				if (minValue > maxValue)
					minValue = maxValue;
				Value = this.value;
			}
		}

		public UIImage MinValueImage { get; set; }

		public UIImage MaxValueImage { get; set; }

		public bool Continuous { get; set; } = true;

		public UIColor MinimumTrackTintColor { get; set; }

		public UIColor MaximumTrackTintColor { get; set; }

		public UIColor ThumbTintColor { get; set; }
	}

	[Register ("UIStepper")]
	public class UIStepper : UIControl
	{
		double value, minimumValue, maximumValue = 100;

		public UIStepper () : base (new CGRect (0, 0, 94, 29))
		{
		}

		protected internal UIStepper (IntPtr handle) : base (handle)
		{
		}

		public double Value {
			get { return value; }
			set { this.value = Math.Max (minimumValue, Math.Min (maximumValue, value)); }
		}

		/// <summary>
		/// Any minimum is accepted here, even one at or above the maximum, and the value is then
		/// clamped into the bounds; UIKit's UIStepper instead raises an NSInvalidArgumentException
		/// when the minimum is not below the maximum. For example, with a maximum of 100, setting a
		/// minimum of 150 clamps the value to 100 here instead of throwing.
		/// </summary>
		public double MinimumValue {
			get { return minimumValue; }
			set {
				minimumValue = value;
				Value = this.value;
			}
		}

		/// <summary>
		/// Any maximum is accepted here, even one at or below the minimum, and the value is then
		/// clamped; UIKit's UIStepper raises an NSInvalidArgumentException when the maximum is not
		/// above the minimum.
		/// </summary>
		public double MaximumValue {
			get { return maximumValue; }
			set {
				maximumValue = value;
				Value = this.value;
			}
		}

		public double StepValue { get; set; } = 1;

		public bool Continuous { get; set; } = true;

		public bool AutoRepeat { get; set; } = true;

		public bool Wraps { get; set; }
	}

	/// <summary>
	/// One segment of a segmented control: a direct subview of the control holding the view that shows its title or image.
	/// </summary>
	[Register ("UISegment")]
	internal class UISegment : UIImageView
	{
		internal string Title;
		internal UIImage SegmentImage;
		internal nfloat Width;
		internal CGSize ContentOffset;
		internal UIView InfoView;

		internal void ShowContent ()
		{
			InfoView?.RemoveFromSuperview ();
			if (SegmentImage != null) {
				InfoView = new UIImageView { Image = SegmentImage };
			} else {
				InfoView = new UISegmentLabel { Text = Title, TextAlignment = UITextAlignment.Center };
			}
			AddSubview (InfoView);
		}

		internal void PlaceContent ()
		{
			if (InfoView == null)
				return;
			var bounds = Bounds;
			CGSize size;
			if (SegmentImage != null)
				size = SegmentImage.Size;
			else
				size = new CGSize ((nfloat) Math.Max (0, (double) bounds.Width - 8), bounds.Height);
			InfoView.Frame = new CGRect ((bounds.Width - size.Width) / 2 + ContentOffset.Width, (bounds.Height - size.Height) / 2 + ContentOffset.Height, size.Width, size.Height);
		}
	}

	[Register ("UISegmentLabel")]
	internal class UISegmentLabel : UILabel
	{
	}

	[Register ("UISegmentedControl")]
	public class UISegmentedControl : UIControl
	{
		readonly List<UISegment> segments = new List<UISegment> ();

		public UISegmentedControl ()
		{
		}

		protected internal UISegmentedControl (IntPtr handle) : base (handle)
		{
		}

		public nint SelectedSegment { get; set; } = -1;

		public UISegmentedControlStyle ControlStyle { get; set; }

		public bool Momentary { get; set; }

		public bool ApportionsSegmentWidthsByContent { get; set; }

		UISegment Insert (nint pos)
		{
			var segment = new UISegment ();
			var index = (int) Math.Max (0, Math.Min ((long) pos, segments.Count));
			segments.Insert (index, segment);
			InsertSubview (segment, index);
			return segment;
		}

		/// <summary>
		/// The animated flag is ignored in this stub, so the segment is inserted and laid out at
		/// once; UIKit animates the insertion when the flag is true.
		/// </summary>
		public void InsertSegment (string title, nint pos, bool animated)
		{
			var segment = Insert (pos);
			segment.Title = title;
			segment.ShowContent ();
			LayoutSegments ();
		}

		public void InsertSegment (UIImage image, nint pos, bool animated)
		{
			var segment = Insert (pos);
			segment.SegmentImage = image;
			segment.ShowContent ();
			LayoutSegments ();
		}

		UISegment Segment (nint index)
		{
			return index >= 0 && index < segments.Count ? segments [(int) index] : null;
		}

		public void SetWidth (nfloat width, nint segment)
		{
			var s = Segment (segment);
			if (s == null)
				return;
			s.Width = width;
			LayoutSegments ();
		}

		public void SetContentOffset (CGSize offset, nint segment)
		{
			var s = Segment (segment);
			if (s == null)
				return;
			s.ContentOffset = offset;
			s.PlaceContent ();
		}

		internal override void LayoutContent ()
		{
			LayoutSegments ();
		}

		/// <summary>
		/// Segments with a set width keep it; the others share the rest of the control's width equally.
		/// </summary>
		void LayoutSegments ()
		{
			if (segments.Count == 0)
				return;
			var bounds = Bounds;
			nfloat fixedWidth = 0;
			var automatic = 0;
			foreach (var s in segments) {
				if (s.Width > 0)
					fixedWidth += s.Width;
				else
					automatic++;
			}
			var shared = automatic == 0 ? 0 : (nfloat) Math.Max (0, (double) (bounds.Width - fixedWidth) / automatic);
			nfloat x = 0;
			foreach (var s in segments) {
				var width = s.Width > 0 ? s.Width : shared;
				s.Frame = new CGRect (x, 0, width, bounds.Height);
				s.PlaceContent ();
				x += width;
			}
		}

		/// <summary>
		/// The view showing a segment's title or image (inside the segment's own view); none for an index out of range.
		/// </summary>
		[Export ("infoViewForSegment:")]
		internal UIView InfoViewForSegment (int index)
		{
			return Segment (index)?.InfoView;
		}
	}

	[Register ("UIProgressView")]
	public class UIProgressView : UIView
	{
		float progress;

		public UIProgressView () : base (new CGRect (0, 0, 150, 2))
		{
		}

		protected internal UIProgressView (IntPtr handle) : base (handle)
		{
		}

		public UIProgressViewStyle Style { get; set; }

		public float Progress {
			get { return progress; }
			set { progress = Math.Max (0, Math.Min (1, value)); }
		}

		public UIColor ProgressTintColor { get; set; }

		public UIColor TrackTintColor { get; set; }

		public UIImage ProgressImage { get; set; }

		public UIImage TrackImage { get; set; }
	}

	[Register ("UIActivityIndicatorView")]
	public class UIActivityIndicatorView : UIView
	{
		bool hidesWhenStopped = true;
		UIActivityIndicatorViewStyle style;

		public UIActivityIndicatorView () : this (UIActivityIndicatorViewStyle.White)
		{
		}

		public UIActivityIndicatorView (UIActivityIndicatorViewStyle style) : base (DefaultFrame (style))
		{
			this.style = style;
			// Stopped and hiding when stopped, so hidden until started.
			Hidden = true;
		}

		protected internal UIActivityIndicatorView (IntPtr handle) : base (handle)
		{
			Hidden = true;
		}

		static CGRect DefaultFrame (UIActivityIndicatorViewStyle style)
		{
			var side = style == UIActivityIndicatorViewStyle.WhiteLarge || style == UIActivityIndicatorViewStyle.Large ? 37 : 20;
			return new CGRect (0, 0, side, side);
		}

		public UIActivityIndicatorViewStyle ActivityIndicatorViewStyle {
			get { return style; }
			set { style = value; }
		}

		public UIColor Color { get; set; }

		public bool HidesWhenStopped {
			get { return hidesWhenStopped; }
			set {
				hidesWhenStopped = value;
				if (!IsAnimating)
					Hidden = value;
			}
		}

		public bool IsAnimating { get; private set; }

		public void StartAnimating ()
		{
			IsAnimating = true;
			Hidden = false;
		}

	}

	[Register ("UIPageControl")]
	public class UIPageControl : UIControl
	{
		public UIPageControl ()
		{
		}

		protected internal UIPageControl (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// The page is stored as given in this stub, even when it is negative or past the last
		/// page; UIKit pins it into the range from 0 to one less than the number of pages.
		/// </summary>
		public nint CurrentPage { get; set; }

		public nint Pages { get; set; }

		public bool HidesForSinglePage { get; set; }

		public bool DefersCurrentPageDisplay { get; set; }

		public UIColor PageIndicatorTintColor { get; set; }

		public UIColor CurrentPageIndicatorTintColor { get; set; }
	}

	[Register ("UIDatePicker")]
	public class UIDatePicker : UIControl
	{
		NSDate date;

		public UIDatePicker () : base (new CGRect (0, 0, 320, 216))
		{
		}

		protected internal UIDatePicker (IntPtr handle) : base (handle)
		{
		}

		public UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;

		/// <summary>
		/// Now, until a date is given.
		/// </summary>
		public NSDate Date {
			// The default date is taken at the first read in this stub, so a picker read later
			// than it was made shows a later time; UIKit's picker defaults to the date when the
			// picker was created.
			get {
				if (date == null)
					date = NSDate.FromTimeIntervalSinceReferenceDate ((DateTime.UtcNow - new DateTime (2001, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				return date;
			}
			set { date = value; }
		}

		public NSDate MinimumDate { get; set; }

		public NSDate MaximumDate { get; set; }

		public NSLocale Locale { get; set; }

		public NSTimeZone TimeZone { get; set; }

		public nint MinuteInterval { get; set; } = 1;

		public double CountDownDuration { get; set; }
	}

	[Register ("UIPickerView")]
	public class UIPickerView : UIView
	{
		readonly Dictionary<nint, nint> selectedRows = new Dictionary<nint, nint> ();

		public UIPickerView () : base (new CGRect (0, 0, 320, 216))
		{
		}

		protected internal UIPickerView (IntPtr handle) : base (handle)
		{
		}

		public UIPickerViewModel Model { get; set; }

		public bool ShowSelectionIndicator { get; set; }

		/// <summary>
		/// The row is only recorded per component in this stub, and the picker neither scrolls nor
		/// redraws; UIKit's picker moves the wheel of that component to the row, animating when
		/// asked.
		/// </summary>
		public void Select (nint row, nint component, bool animated)
		{
			selectedRows [component] = row;
		}
	}

	[Register ("UIPickerViewModel")]
	public class UIPickerViewModel : NSObject
	{
		public UIPickerViewModel ()
		{
		}

		protected internal UIPickerViewModel (IntPtr handle) : base (handle)
		{
		}

		public virtual nint GetComponentCount (UIPickerView pickerView)
		{
			return 0;
		}

		public virtual nint GetRowsInComponent (UIPickerView pickerView, nint component)
		{
			return 0;
		}

		public virtual string GetTitle (UIPickerView pickerView, nint row, nint component)
		{
			return null;
		}
	}
}
