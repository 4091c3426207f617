/*
 * Builds UIKit and Foundation objects from storyboard XML elements. Each public static method
 * takes a ParseContext, reads attributes and child elements of context.AsXElement, and returns a
 * configured native object, falling back to fixed defaults when attributes are missing.
 * Controllers get placeholder views that carry a title and hint text. Nested elements such as
 * frames and collection layouts are parsed by calling back into context.Parser.ParseCore with a
 * child ParseContext. Constraint creation resolves its items by id through context.Cache, so those
 * items must already be in the cache when the constraint is built. The extension class picks
 * between a view's constrained frame and its plain frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design
{
	static class TypeInstantiators
	{
		/// <summary>
		/// Uses a blur effect only when a blurEffect child exists and has a non-empty style. In
		/// every other case it returns a view with no effect.
		/// </summary>
		public static UIVisualEffectView CreateVisualEffectView (ParseContext context)
		{
			var blurEffect = context.AsXElement.Element ("blurEffect");
			if (blurEffect != null) {
				string style = blurEffect.AttributeOrDefault ("style");
				if (!string.IsNullOrEmpty (style)) {
					var blur = UIBlurEffect.FromStyle (XmlEnumMapper.XmlToEnum<UIBlurEffectStyle> (style));
					return new UIVisualEffectView (blur);
				}
			}
			return new UIVisualEffectView ();
		}

		public static UINavigationController CreateNavigationController (ParseContext context)
		{
			// The root controller's view is a placeholder, so the navigation controller is never
			// built without a root.
			return new UINavigationController (new UIViewController { View = new PlaceholderView ("Navigation Controller", "Ctrl+drag from here to set root view controller.", PlaceholderStyle.ViewController, null, null) });
		}

		/// <summary>
		/// Each of the three attributes is checked for presence first, so a missing one keeps its
		/// default of PageCurl, Horizontal or Min.
		/// </summary>
		public static UIPageViewController CreatePageViewController (ParseContext context)
		{
			var transitionStyle = UIPageViewControllerTransitionStyle.PageCurl;
			if (context.AsXElement.Attribute ("transitionStyle") != null) {
				transitionStyle = context.AsXElement.AttributeOrDefault ("transitionStyle").XmlToEnum<UIPageViewControllerTransitionStyle> ();
			}
			var navigationOrientation = UIPageViewControllerNavigationOrientation.Horizontal;
			if (context.AsXElement.Attribute ("navigationOrientation") != null) {
				navigationOrientation = context.AsXElement.AttributeOrDefault ("navigationOrientation").XmlToEnum<UIPageViewControllerNavigationOrientation> ();
			}
			var spineLocation = UIPageViewControllerSpineLocation.Min;
			if (context.AsXElement.Attribute ("spineLocation") != null) {
				spineLocation = context.AsXElement.AttributeOrDefault ("spineLocation").XmlToEnum<UIPageViewControllerSpineLocation> ();
			}
			var result = new UIPageViewController (transitionStyle, navigationOrientation, spineLocation);
			// The number of controllers passed to SetViewControllers must match the spine: Mid
			// shows two pages side by side. For example, spineLocation "mid" gives an array of 2,
			// while min or max gives 1.
			var viewControllerCount = result.SpineLocation == UIPageViewControllerSpineLocation.Mid ? 2 : 1;
			var viewControllers = new UIViewController[viewControllerCount];
			for (var i = 0; i < viewControllers.Length; i++) {
				viewControllers [i] = new UIViewController { View = new PlaceholderView ("Page View Controller", PlaceholderStyle.ViewController, null, null) };
			}
			result.SetViewControllers (viewControllers, UIPageViewControllerNavigationDirection.Forward, false, null);
			// The static Delegates list keeps a managed reference to each delegate it is given.
			// Entries are only ever added.
			var pageViewControllerDelegate = new PageViewControllerDelegate ();
			result.Delegate = pageViewControllerDelegate;
			Delegates.Add (pageViewControllerDelegate);
			// Reading View makes the controller load its view before it is returned.
			GC.KeepAlive (result.View);
			return result;
		}

		public static UISplitViewController CreateSplitViewController (ParseContext context)
		{
			// Two placeholder children stand in for the master and detail controllers.
			var result = new UISplitViewController {
				ViewControllers = new UIViewController[] {
					new PlaceholderViewController ("Split View Controller", "Ctrl+drag from here to set master/detail.", PlaceholderStyle.ViewController, null, null),
					new PlaceholderViewController ("Split View Controller", "Ctrl+drag from here to set master/detail.", PlaceholderStyle.ViewController, null, null)
				}
			};
			// PreferredDisplayMode is only assigned when the parser reports iOS 8 or later.
			// PrimaryHidden leaves only the detail side visible.
			if (ServerParser.AtLeastiOS8)
				result.PreferredDisplayMode = UISplitViewControllerDisplayMode.PrimaryHidden;
			return result;
		}

		public static UITabBarController CreateTabBarController (ParseContext context)
		{
			var view = new PlaceholderView ("Tab Bar Controller", "Ctrl+drag from here to add a tab.", PlaceholderStyle.ViewController, null, null);
			var result = new UITabBarController ();
			// Inserting the placeholder below TabBar keeps the tab bar drawn on top of it.
			result.View.InsertSubviewBelow (view, result.TabBar);
			return result;
		}

		public static UICollectionViewController CreateCollectionViewController (ParseContext context)
		{
			// The layout is looked up under the view child. If either the view or its
			// collectionViewLayout element is missing, a default flow layout is used.
			var viewElem = context.AsXElement.ElementByKey ("view");
			var layoutElem = viewElem == null ? null : viewElem.ElementByKey ("collectionViewLayout");
			var layout = layoutElem == null ? new UICollectionViewFlowLayout () : (UICollectionViewLayout)context.Parser.ParseCore (new ParseContext (context, layoutElem, null, null));
			return new UICollectionViewController (layout);
		}

		public static UICollectionView CreateCollectionView (ParseContext context)
		{
			var frameElem = context.AsXElement.ElementByKey ("frame");
			var layoutElem = context.AsXElement.ElementByKey ("collectionViewLayout");
			// A missing frame gives an empty rectangle. A present frame is parsed as RectangleF
			// and converted to CGRect below.
			var frame = frameElem == null ? RectangleF.Empty : (RectangleF)context.Parser.ParseCore (new ParseContext (context, frameElem, null, null));
			var layout = layoutElem == null ? new UICollectionViewFlowLayout () : (UICollectionViewLayout)context.Parser.ParseCore (new ParseContext (context, layoutElem, null, null));
			var result = new UICollectionView ((CGRect)frame, layout) {
				DataSource = new DesignCollectionViewSource (context),
			};
			// The flow-layout delegate is attached only when the layout is a
			// UICollectionViewFlowLayout, either parsed or defaulted.
			if (layout is UICollectionViewFlowLayout) {
				result.WeakDelegate = new DesignCollectionViewDelegateFlowLayout (context);
			}
			return result;
		}

		public static UICollectionViewFlowLayout CreateCollectionViewFlowLayout (ParseContext context)
		{
			// A missing sectionInset is replaced by an empty element, so all four inset attributes
			// fall back to 0. minY, minX, maxY and maxX map to top, left, bottom and right.
			var insetElem = context.AsXElement.ElementByKey ("sectionInset") ?? new XElement ("inset");
			return new UICollectionViewFlowLayout {
				HeaderReferenceSize = (CGSize)(context.AsXElement.GetSize ("headerReferenceSize") ?? new SizeF ()),
				FooterReferenceSize = (CGSize)(context.AsXElement.GetSize ("footerReferenceSize") ?? new SizeF ()),
				ItemSize = (CGSize)(context.AsXElement.GetSize ("itemSize") ?? new SizeF ()),
				SectionInset = new UIEdgeInsets (insetElem.AttributeOrDefault ("minY", 0.0f), insetElem.AttributeOrDefault ("minX", 0.0f), insetElem.AttributeOrDefault ("maxY", 0.0f), insetElem.AttributeOrDefault ("maxX", 0.0f)),
				MinimumInteritemSpacing = context.AsXElement.AttributeOrDefault ("minimumInteritemSpacing", 0.0f),
				MinimumLineSpacing = context.AsXElement.AttributeOrDefault ("minimumLineSpacing", 0.0f),
				ScrollDirection = context.AsXElement.AttributeOrDefault ("scrollDirection", "vertical").XmlToEnum<UICollectionViewScrollDirection> (),
			};
		}

		public static UIBarButtonItem CreateBarButtonItem (ParseContext context)
		{
			// Without systemItem this returns a plain item. FlexibleSpace and FixedSpace get a
			// custom view of their own class, and every other system item keeps a null CustomView.
			var systemItemAttribute = context.AsXElement.Attribute ("systemItem");
			if (systemItemAttribute == null)
				return new UIBarButtonItem ();
			UIView customView = null;
			var systemItem = systemItemAttribute.Value.XmlToEnum<UIBarButtonSystemItem> ();
			if (systemItem == UIBarButtonSystemItem.FlexibleSpace)
				customView = new FlexibleSpaceView ();
			if (systemItem == UIBarButtonSystemItem.FixedSpace)
				customView = new FixedSpaceView ();
			return new UIBarButtonItem (systemItem) { CustomView = customView };
		}

		public static UITableViewCell CreateTableViewCell (ParseContext context)
		{
			UITableViewCell result;
			var elem = context.AsXElement;
			var styleAttribute = elem.Attribute ("style");
			// The style is nullable so that a missing attribute can be told apart from any parsed
			// value. Without a style, the cell comes from a native helper with an empty frame and
			// the reuse identifier.
			var style = styleAttribute != null ? (UITableViewCellStyle?)styleAttribute.Value.XmlToEnum<UITableViewCellStyle> () : null;
			if (style.HasValue) {
				result = new UITableViewCell (style.Value, elem.AttributeOrDefault ("reuseIdentifier"));
			} else {
				result = NativeExtensions.UITableViewCellWithFrameReuseIdentifier ((CGRect)RectangleF.Empty, elem.AttributeOrDefault ("reuseIdentifier"));
			}
			return result;
		}

		public static UITableView CreateTableView (ParseContext context)
		{
			var elem = context.AsXElement;
			UITableView result;
			// With no style attribute, the default constructor is used. Otherwise the parsed style
			// is applied with an empty frame.
			var styleAttribute = elem.Attribute ("style");
			if (styleAttribute == null)
				result = new UITableView ();
			else
				result = new UITableView ((CGRect)RectangleF.Empty, styleAttribute.Value.XmlToEnum<UITableViewStyle> ());
			// The footer placeholder's subtitle depends on dataMode. "prototypes" and "static"
			// each get their own text, and any other value or a missing attribute gets none.
			var dataModeAttribute = elem.Attribute ("dataMode");
			if (dataModeAttribute != null &&
				dataModeAttribute.Value == "prototypes") {
				result.TableFooterView = new PlaceholderView ("Table View", "Prototype Content", PlaceholderStyle.TableView, null, null);
			} else if (dataModeAttribute != null &&
				dataModeAttribute.Value == "static") {
				result.TableFooterView = new PlaceholderView ("Table View", "Static Content", PlaceholderStyle.TableView, null, null);
			} else {
				result.TableFooterView = new PlaceholderView ("Table View", PlaceholderStyle.TableView, null, null);
			}
			return result;
		}

		public static UIActivityIndicatorView CreateActivityView (ParseContext context)
		{
			// Both flags are false so the indicator stays visible even while it is not animating.
			return new UIActivityIndicatorView { HidesWhenStopped = false, Hidden = false };
		}

		public static UITextField CreateTextField (ParseContext context)
		{
			var result = new UITextField ();
			result.AutocapitalizationType = UITextAutocapitalizationType.None;
			result.AdjustsFontSizeToFitWidth = true;
			return result;
		}

		public static UILabel CreateLabel (ParseContext context)
		{
			return new UILabel { BackgroundColor = UIColor.Clear };
		}

		public static UIImageView CreateImageView (ParseContext context)
		{
			return new DesignerImageView ();
		}

		public static UIScrollView CreateScrollView (ParseContext context)
		{			
			return new DesignerScrollView ();
		}

		public static UISlider CreateSlider (ParseContext context)
		{
			var element = context.AsXElement;
			var result = new UISlider ();

			var value = element.AttributeOrDefault ("value");
			var minValue = element.AttributeOrDefault ("minValue");
			var maxValue = element.AttributeOrDefault ("maxValue");

			// The maximum is set first, then the minimum, then the value, so the value is clamped
			// against the final range. For example, with maxValue 10 and value 5, setting the
			// value first would clamp it to UISlider's default maximum of 1.
			if (maxValue != null)
				result.MaxValue = maxValue.ToDesignerFloat ();
			if (minValue != null)
				result.MinValue = minValue.ToDesignerFloat ();
			if (value != null)
				result.Value = value.ToDesignerFloat ();
			return result;
		}

		public static UIButton CreateButton (ParseContext context)
		{
			var element = context.AsXElement;
			var buttonType = element.Attribute ("buttonType");
			if (buttonType != null) {
				// Without buttonType, a plain UIButton is returned.
				return UIButton.FromType (buttonType.Value.XmlToEnum<UIButtonType> ());
			} else {
				return new UIButton ();
			}
		}

		public static UITabBarItem CreateTabBarItem (ParseContext context)
		{
			var element = context.AsXElement;
			var systemItem = element.Attribute ("systemItem");
			if (systemItem != null) {
				// A system tab item is created with tag 0.
				return new UITabBarItem (systemItem.Value.XmlToEnum<UITabBarSystemItem> (), 0);
			} else {
				return new UITabBarItem ();
			}
		}

		public static NSTextTab CreateTextTab (ParseContext context)
		{
			// The alignment attribute is mapped to UITextAlignment. The location defaults to 0,
			// and the tab is created with an empty options dictionary.
			var alignment = XmlEnumMapper.XmlToEnum<UITextAlignment> (context.AsXElement.AttributeOrDefault ("alignment"));
			var location = context.AsXElement.AttributeOrDefault ("location", 0.0f);
			return new NSTextTab (alignment, location, new NSDictionary ());
		}

		/// <summary>
		/// Returns the controller's existing spine location for every orientation, so an
		/// orientation change does not alter it.
		/// </summary>
		public class PageViewControllerDelegate : UIPageViewControllerDelegate
		{
			public override UIPageViewControllerSpineLocation GetSpineLocation (UIPageViewController pageViewController, UIInterfaceOrientation orientation)
			{
				return pageViewController.SpineLocation;
			}
		}

		public static UIPickerView CreatePickerView (ParseContext context)
		{
			var result = new UIPickerView ();
			result.Model = new DefaultPickerViewModel ();
			// The attribute is written only when the selection indicator is shown.
			result.ShowSelectionIndicator = context.AsXElement.Attribute ("showsSelectionIndicator") != null;
			// Selects row 2 of component 0 without animation, which is the middle of the five
			// default rows.
			result.Select (2, 0, false);
			return result;
		}

		private class DefaultPickerViewModel : UIPickerViewModel
		{
			/// <summary>
			/// Row titles for the single component. The row count is the length of this array.
			/// </summary>
			private static readonly string[] defaultValues = { "Cambridge", "Boston", "Dublin", "San Francisco", "Belfort" };

			public override nint GetComponentCount (UIPickerView picker)
			{
				return 1;
			}

			public override nint GetRowsInComponent (UIPickerView picker, nint component)
			{
				return defaultValues.Length;
			}

			public override string GetTitle (UIPickerView picker, nint row, nint component)
			{
				// row is converted to long to index the array. Any row from 0 to 4 is in range.
				return defaultValues [(long)row];
			}
		}

		public static UIPageControl CreatePageControl (ParseContext context)
		{
			var element = context.AsXElement;
			// A missing numberOfPages gives 3 pages, and a missing currentPage gives 0.
			return new UIPageControl {
				Pages = element.AttributeOrDefault ("numberOfPages", 3),
				CurrentPage = element.AttributeOrDefault ("currentPage", 0),
			};
		}

		public static UIView CreateView(ParseContext context)
		{
			// A containerView element gets a centred placeholder. Every other view element gets a
			// plain UIView.
			if (context.LocalName == "containerView") {
				return new PlaceholderView ("Container View", PlaceholderStyle.CenterView, null, null);
			}
			return new UIView ();
		}

		public static UIEdgeInsets CreateEdgeInset (ParseContext context)
		{
			// Missing attributes become 0, using the same minY/minX/maxY/maxX to
			// top/left/bottom/right mapping as the section inset.
			return new UIEdgeInsets (context.AsXElement.AttributeOrDefault ("minY", 0.0f), context.AsXElement.AttributeOrDefault ("minX", 0.0f), context.AsXElement.AttributeOrDefault ("maxY", 0.0f), context.AsXElement.AttributeOrDefault ("maxX", 0.0f));
		}

		public static NSData CreateMutableData (ParseContext context)
		{
			return CreateMutableData (context.AsXElement);
		}

		/// <summary>
		/// The element's text content becomes the bytes of the NSData.
		/// </summary>
		private static NSData CreateMutableData (XElement element)
		{
			return NSData.FromString (element.Value );
		}


		public static NSDate CreateDate (ParseContext context)
		{
			var element = context.AsXElement;
			var attribute = element.Attribute ("timeIntervalSinceReferenceDate");
			// The attribute is required: when it is missing, attribute is null and reading Value
			// throws. The invariant culture parses the decimal point the same way under every
			// locale.
			var time = double.Parse (attribute.Value, CultureInfo.InvariantCulture.NumberFormat);
			return NSDate.FromTimeIntervalSinceReferenceDate (time);
		}

		public static NSLocale CreateLocale (ParseContext context)
		{
			var element = context.AsXElement;
			var attribute = element.Attribute ("localeIdentifier");
			// Throws when localeIdentifier is missing, because attribute is then null.
			return new NSLocale (attribute.Value);
		}

		public static NSTimeZone CreateTimeZone (ParseContext context)
		{
			var element = context.AsXElement;
			// The text of the first child element supplies the time zone data. First throws when
			// there are no child elements.
			var dataElement = element.Elements ().First ();
			var nameAttribute = element.Attribute ("name");

			return new NSTimeZone (nameAttribute.Value, CreateMutableData (dataElement));
		}

		/// <summary>
		/// Keeps every page view controller delegate created by CreatePageViewController.
		/// </summary>
		private static List<PageViewControllerDelegate> Delegates = new List<PageViewControllerDelegate> ();

		/// <summary>
		/// The owning view controller comes from either a Scene parent or a LayoutGuides parent
		/// under a ProxiedViewController. Any other parent throws NotSupportedException.
		/// </summary>
		public static IUILayoutSupport CreateLayoutGuide (ParseContext context)
		{
			UIViewController viewController;
			if (context.ParentModel is Scene) {
				var scene = (Scene)context.ParentModel;
				viewController = (UIViewController)scene.ViewController.ProxiedObject;
			} else if (context.ParentModel is LayoutGuides && context.ParentModel.Parent is ProxiedViewController) {
				viewController = (UIViewController)((ProxiedViewController)context.ParentModel.Parent).ProxiedObject;
			} else {
				throw new NotSupportedException ();
			}
			var type = context.AsXElement.AttributeOrDefault ("type");
			return NativeExtensions.CreateLayoutGuide (viewController, type);
		}

		public static NSLayoutConstraint CreateConstraint (ParseContext context)
		{
			var elem = context.AsXElement;
			// The size class is null when the context has no storyboard. The constant attribute is
			// read for that size class and defaults to "0".
			var sizeClass = context.Storyboard?.CurrentSizeClass;
			var id1 = elem.AttributeOrDefault ("firstItem");
			// secondItem defaults to an empty string. When the cache has no entry for that key,
			// item2 stays null and the constraint has only one item.
			var id2 = elem.AttributeOrDefault ("secondItem", string.Empty);
			var constant = elem.AttributeOrDefault ("constant", sizeClass, "0").ToDesignerFloat ();
			var multiplier = elem.AttributeOrDefault ("multiplier", "1").ToDesignerFloat ();
			var att1 = elem.AttributeOrDefault ("firstAttribute", "NoAttribute").ToDesignerEnum<NSLayoutAttribute> ();
			var att2 = elem.AttributeOrDefault ("secondAttribute", "NoAttribute").ToDesignerEnum<NSLayoutAttribute> ();
			var rel = elem.AttributeOrDefault ("relation", "Equal").ToDesignerEnum<NSLayoutRelation> ();
			// The priority defaults to 1000, the multiplier to 1, the relation to Equal, and both
			// attributes to NoAttribute.
			var priority = elem.AttributeOrDefault ("priority", "1000").ToDesignerFloat ();
			// A constraint without firstItem is tied to the element two levels up, the view owning
			// the constraints list, through its id attribute.
			if (id1 == null && elem.Parent != null && (elem.Parent.Parent != null)) {
				id1 = (string)elem.Parent.Parent.Attribute ("id");
			}

			object item1, item2;
			context.Cache.TryGetValue (id1, out item1);
			context.Cache.TryGetValue (id2, out item2);

			// Returns null instead of a constraint when the first item is unresolved or either
			// item is a layout guide.
			if (item1 == null || item1 is IUILayoutSupport || item2 is IUILayoutSupport)
				return null;

			var result = NSLayoutConstraint.Create ((INativeObject)item1, att1, rel, (INativeObject)item2, att2, multiplier, constant);
			result.Priority = priority;
			return result;
		}
	}

	public static class ServerProxiedViewExtensions 
	{
		/// <summary>
		/// In the constraint update phase, the frame is stored as ConstrainedFrame only for views
		/// that constraints affect, and it is dropped for all other views. Outside that phase, the
		/// frame is applied directly.
		/// </summary>
		public static void SetFrame(this ProxiedView view, RectangleF frame, bool startConstraintUpdatePhase) {
			if (startConstraintUpdatePhase) {
				if (Constraint.HasConstraintsAffecting (view))
					view.ConstrainedFrame = frame;
			} else {
				view.SetFrame (frame);
			}
		}

		/// <summary>
		/// Mirrors SetFrame: the constrained frame is returned only during the update phase and
		/// only for views that constraints affect.
		/// </summary>
		public static RectangleF GetFrame (this ProxiedView view, bool startConstraintUpdatePhase)
		{
			if (startConstraintUpdatePhase && Constraint.HasConstraintsAffecting (view))
				return view.ConstrainedFrame;
			else
				return view.Frame;
		}
	}
	/// <summary>
	/// An empty UIView subclass, so root placeholder views have a type of their own.
	/// </summary>
	class RootPlaceholderView : UIView
	{
	}
	class RootPlaceholderViewController : UIViewController
	{
		/// <summary>
		/// Gives the controller a RootPlaceholderView as its view.
		/// </summary>
		public RootPlaceholderViewController ()
		{
			View = new RootPlaceholderView ();
		}
	}
}
