// Stand-in for UIKit's enumerations (the iOS platform cannot run here): Apple's raw values, Xamarin's member names.
using System;

namespace UIKit
{
	public delegate void UICompletionHandler (bool finished);

	public enum NSLayoutAttribute : long
	{
		NoAttribute = 0, Left = 1, Right = 2, Top = 3, Bottom = 4, Leading = 5, Trailing = 6, Width = 7, Height = 8,
		CenterX = 9, CenterY = 10, Baseline = 11, LastBaseline = 11, FirstBaseline = 12,
		LeftMargin = 13, RightMargin = 14, TopMargin = 15, BottomMargin = 16, LeadingMargin = 17, TrailingMargin = 18,
		CenterXWithinMargins = 19, CenterYWithinMargins = 20,
	}

	public enum NSLayoutRelation : long { LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1 }

	public enum NSWritingDirection : long { Natural = -1, LeftToRight = 0, RightToLeft = 1 }

	public enum UIActivityIndicatorViewStyle : long { WhiteLarge = 0, White = 1, Gray = 2, Medium = 100, Large = 101 }

	public enum UIBarButtonItemStyle : long { Plain = 0, Bordered = 1, Done = 2 }

	public enum UIBarButtonSystemItem : long
	{
		Done = 0, Cancel = 1, Edit = 2, Save = 3, Add = 4, FlexibleSpace = 5, FixedSpace = 6, Compose = 7, Reply = 8, Action = 9,
		Organize = 10, Bookmarks = 11, Search = 12, Refresh = 13, Stop = 14, Camera = 15, Trash = 16, Play = 17, Pause = 18,
		Rewind = 19, FastForward = 20, Undo = 21, Redo = 22, PageCurl = 23, Close = 24,
	}

	public enum UIBarStyle : long { Default = 0, Black = 1, BlackOpaque = 1, BlackTranslucent = 2 }

	public enum UIBaselineAdjustment : long { AlignBaselines = 0, AlignCenters = 1, None = 2 }

	public enum UIBlurEffectStyle : long
	{
		ExtraLight = 0, Light = 1, Dark = 2, ExtraDark = 3, Regular = 4, Prominent = 5,
		SystemUltraThinMaterial = 6, SystemThinMaterial = 7, SystemMaterial = 8, SystemThickMaterial = 9, SystemChromeMaterial = 10,
		SystemUltraThinMaterialLight = 11, SystemThinMaterialLight = 12, SystemMaterialLight = 13, SystemThickMaterialLight = 14, SystemChromeMaterialLight = 15,
		SystemUltraThinMaterialDark = 16, SystemThinMaterialDark = 17, SystemMaterialDark = 18, SystemThickMaterialDark = 19, SystemChromeMaterialDark = 20,
	}

	public enum UIButtonType : long { Custom = 0, RoundedRect = 1, System = 1, DetailDisclosure = 2, InfoLight = 3, InfoDark = 4, ContactAdd = 5, Plain = 6, Close = 7 }

	public enum UICollectionElementKindSection : int { Header = 0, Footer = 1 }

	public enum UICollectionViewScrollDirection : long { Vertical = 0, Horizontal = 1 }

	public enum UIControlContentHorizontalAlignment : long { Center = 0, Left = 1, Right = 2, Fill = 3, Leading = 4, Trailing = 5 }

	public enum UIControlContentVerticalAlignment : long { Center = 0, Top = 1, Bottom = 2, Fill = 3 }

	[Flags]
	public enum UIControlState : ulong { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4, Focused = 8, Application = 0x00FF0000, Reserved = 0xFF000000 }

	[Flags]
	public enum UIDataDetectorType : ulong
	{
		None = 0, PhoneNumber = 1, Link = 2, Address = 4, CalendarEvent = 8, ShipmentTrackingNumber = 16, FlightNumber = 32,
		LookupSuggestion = 64, All = ulong.MaxValue,
	}

	public enum UIDatePickerMode : long { Time = 0, Date = 1, DateAndTime = 2, CountDownTimer = 3 }

	public enum UIDeviceOrientation : long { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public enum UIInterfaceOrientation : long { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 4, LandscapeRight = 3 }

	public enum UILayoutConstraintAxis : long { Horizontal = 0, Vertical = 1 }

	public enum UILineBreakMode : long { WordWrap = 0, CharacterWrap = 1, Clip = 2, HeadTruncation = 3, TailTruncation = 4, MiddleTruncation = 5 }

	public enum UIModalPresentationStyle : long
	{
		Automatic = -2, None = -1, FullScreen = 0, PageSheet = 1, FormSheet = 2, CurrentContext = 3, Custom = 4,
		OverFullScreen = 5, OverCurrentContext = 6, Popover = 7, BlurOverFullScreen = 8,
	}

	public enum UIModalTransitionStyle : long { CoverVertical = 0, FlipHorizontal = 1, CrossDissolve = 2, PartialCurl = 3 }

	public enum UIPageViewControllerNavigationDirection : long { Forward = 0, Reverse = 1 }

	public enum UIPageViewControllerNavigationOrientation : long { Horizontal = 0, Vertical = 1 }

	public enum UIPageViewControllerSpineLocation : long { None = 0, Min = 1, Mid = 2, Max = 3 }

	public enum UIPageViewControllerTransitionStyle : long { PageCurl = 0, Scroll = 1 }

	public enum UIProgressViewStyle : long { Default = 0, Bar = 1 }

	[Flags]
	public enum UIRectEdge : ulong { None = 0, Top = 1, Left = 2, Bottom = 4, Right = 8, All = 15 }

	public enum UIScrollViewIndicatorStyle : long { Default = 0, Black = 1, White = 2 }

	public enum UIScrollViewKeyboardDismissMode : long { None = 0, OnDrag = 1, Interactive = 2 }

	public enum UISearchBarStyle : ulong { Default = 0, Prominent = 1, Minimal = 2 }

	public enum UISegmentedControlStyle : long { Plain = 0, Bordered = 1, Bar = 2, Bezeled = 3 }

	public enum UISemanticContentAttribute : long { Unspecified = 0, Playback = 1, Spatial = 2, ForceLeftToRight = 3, ForceRightToLeft = 4 }

	public enum UISplitViewControllerDisplayMode : long { Automatic = 0, PrimaryHidden = 1, AllVisible = 2, PrimaryOverlay = 3 }

	public enum UIStackViewAlignment : long { Fill = 0, Leading = 1, Top = 1, FirstBaseline = 2, Center = 3, Trailing = 4, Bottom = 4, LastBaseline = 5 }

	public enum UIStackViewDistribution : long { Fill = 0, FillEqually = 1, FillProportionally = 2, EqualSpacing = 3, EqualCentering = 4 }

	public enum UIStatusBarStyle : long { Default = 0, LightContent = 1, BlackTranslucent = 1, BlackOpaque = 2, DarkContent = 3 }

	[Flags]
	public enum UISwipeGestureRecognizerDirection : ulong { Right = 1, Left = 2, Up = 4, Down = 8 }

	public enum UITabBarItemPositioning : long { Automatic = 0, Fill = 1, Centered = 2 }

	public enum UITabBarSystemItem : long
	{
		More = 0, Favorites = 1, Featured = 2, TopRated = 3, Recents = 4, Contacts = 5, History = 6, Bookmarks = 7, Search = 8,
		Downloads = 9, MostRecent = 10, MostViewed = 11,
	}

	public enum UITableViewCellAccessory : long { None = 0, DisclosureIndicator = 1, DetailDisclosureButton = 2, Checkmark = 3, DetailButton = 4 }

	public enum UITableViewCellSelectionStyle : long { None = 0, Blue = 1, Gray = 2, Default = 3 }

	public enum UITableViewCellSeparatorStyle : long { None = 0, SingleLine = 1, Default = 1, SingleLineEtched = 2, DoubleLineEtched = 2 }

	public enum UITableViewCellStyle : long { Default = 0, Value1 = 1, Value2 = 2, Subtitle = 3 }

	public enum UITableViewStyle : long { Plain = 0, Grouped = 1, InsetGrouped = 2 }

	public enum UITextAlignment : long { Left = 0, Center = 1, Right = 2, Justified = 3, Natural = 4 }

	public enum UITextAutocapitalizationType : long { None = 0, Words = 1, Sentences = 2, AllCharacters = 3 }

	public enum UITextBorderStyle : long { None = 0, Line = 1, Bezel = 2, RoundedRect = 3 }

	public enum UITextFieldViewMode : long { Never = 0, WhileEditing = 1, UnlessEditing = 2, Always = 3 }

	[Flags]
	public enum UIViewAutoresizing : ulong
	{
		None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16,
		FlexibleBottomMargin = 32, FlexibleMargins = 45, FlexibleDimensions = 18, All = 63,
	}

	public enum UIViewContentMode : long
	{
		ScaleToFill = 0, ScaleAspectFit = 1, ScaleAspectFill = 2, Redraw = 3, Center = 4, Top = 5, Bottom = 6, Left = 7, Right = 8,
		TopLeft = 9, TopRight = 10, BottomLeft = 11, BottomRight = 12,
	}
}
