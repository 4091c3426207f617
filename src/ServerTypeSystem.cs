/*
 * Translates Interface Builder-style XML names into CLR types, PropertyInfo objects, enum values
 * and UIFont instances, and translates CLR property names back into XML. The static constructor
 * builds every lookup table once. The CLR-to-XML property table is derived by swapping the
 * XML-to-CLR entries, so both directions always agree. Property lookups in both directions walk
 * the base type chain, so an entry declared for UIControl also applies to UISlider or UIButton.
 * Names with no entry fall back to XmlEnumMapper's casing rules or to a case-insensitive name
 * match. XmlPropertyToClrProperty keeps every answer in cachedResults, including misses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;
using UIKit;
using ObjCRuntime;
using TouchUnit.Bindings;

namespace MonoTouch.Design
{
	/// <summary>
	/// Maps Xml type information to compiled CLR Type and property information.
	/// </summary>
	public static class ServerTypeSystem
	{
		/// <summary>
		/// Keys are bare text style names such as "Body", without the "UICTFontTextStyle" prefix.
		/// The map is empty on iOS below 7, so every lookup then falls back in FromXmlFontStyle.
		/// </summary>
		static readonly Dictionary<string, UIFont> UIFontStyleMap;
		/// <summary>
		/// Key is (type, CLR property name) and value is the XML name. It is filled only by the
		/// static constructor's reversal of XmlToClrPropMap.
		/// </summary>
		static readonly Dictionary<Tuple<Type, string>, string> ClrToXmlPropMap;
		static readonly Dictionary<Tuple<Type, string>, string> XmlToClrPropMap;
		static readonly Dictionary<string, Type> XmlToClrTypeMap;
		static readonly Dictionary<string, Type> XmlWatchKitToClrTypeMap;

		/// <summary>
		/// Keyed on the exact type passed to XmlPropertyToClrProperty, not on the ancestor where a
		/// mapping was found. It stores null for names that resolve to no property, so repeated
		/// misses skip reflection too.
		/// </summary>
		static Dictionary<Tuple<Type, string>, PropertyInfo> cachedResults = new Dictionary<Tuple<Type, string>, PropertyInfo>();

		static ServerTypeSystem ()
		{
			// UIFontStyleMap is built from ServerParser's platform flags, so those flags must
			// already hold their final values when this type is first touched.
			UIFontStyleMap = CreateUIFontStyleMap ();
			ClrToXmlPropMap = new Dictionary<Tuple<Type, string>, string> ();
			// XmlToClrPropMap must exist before the loop below reverses it.
			XmlToClrPropMap = CreateXmlToClrPropMap();
			// For example, (UILabel, "numberOfLines") → "Lines" becomes (UILabel, "Lines") →
			// "numberOfLines". Add throws on a duplicate key, so two XML names on one type must
			// not map to the same CLR name, or type initialization fails.
			foreach (var item in XmlToClrPropMap)
				ClrToXmlPropMap.Add (Tuple.Create (item.Key.Item1, item.Value), item.Key.Item2);
			XmlToClrTypeMap = CreateXmlToClrTypeMap ();
			XmlWatchKitToClrTypeMap = CreateWatchKitXmlToClrTypeMap ();
		}

		/// <summary>
		/// Returns a new array on each get, sorted with the default string comparer. On iOS below 7
		/// the array is empty.
		/// </summary>
		public static string[] UIFontStyles { 
			get {
				return UIFontStyleMap.Keys.OrderBy (s => s).ToArray ();
			}
		}

		/// <summary>
		/// On iOS 7 and 8 the map gets the six base styles. Off iOS, or on iOS 9 and later, it also
		/// gets Title1–3 and Callout, for ten in all.
		/// </summary>
		static Dictionary<string, UIFont> CreateUIFontStyleMap ()
		{
			var map = new Dictionary<string, UIFont> ();

			// https://developer.apple.com/library/ios/documentation/UserExperience/Conceptual/MobileHIG/Fonts.html#//apple_ref/doc/uid/TP40006556-CH15-SW2
			if (ServerParser.IsIOS && !ServerParser.AtLeastiOS7)
				return map; // TextStyles in iOS 6 and lower is only used for sizing (not font styles) in the nibs.

			map ["Body"] = UIFont.PreferredBody;
			map ["Caption1"] = UIFont.PreferredCaption1;
			map ["Caption2"] = UIFont.PreferredCaption2;
			map ["Footnote"] = UIFont.PreferredFootnote;
			map ["Headline"] = UIFont.PreferredHeadline;
			map ["Subhead"] = UIFont.PreferredSubheadline;

			// Not supported on iOS 8 and lower
			if (!ServerParser.IsIOS || ServerParser.AtLeastiOS9) {
				map ["Title1"] = UIFont.PreferredTitle1;
				map ["Title2"] = UIFont.PreferredTitle2;
				map ["Title3"] = UIFont.PreferredTitle3;
				map ["Callout"] = UIFont.PreferredCallout;
			}

			return map;
		}

		/// <summary>
		/// Looks up a native string constant by its symbol name in the given library handle. When
		/// found, it is stored under the name with "UIFontTextStyle" replaced, so
		/// "UIFontTextStyleBody" becomes "UICTFontTextStyleBody". A null result adds nothing. A
		/// repeated style name throws from Add.
		/// </summary>
		static void TryAdd (Dictionary<string, NSString> dictionary, IntPtr uikit, string textStyle)
		{
			var value = Dlfcn.GetStringConstant (uikit, textStyle);
			if (value != null)
				dictionary.Add (textStyle.Replace ("UIFontTextStyle", "UICTFontTextStyle"), value);
		}

		/// <summary>
		/// Creates the xml to clr type map for watchkit.
		/// </summary>
		static Dictionary<string, Type> CreateWatchKitXmlToClrTypeMap ()
		{
			// Only these four element names resolve when isWatchKit is true, and all four resolve
			// to UIViewController.
			var map = new Dictionary<string, Type>();
			map.Add("controller", typeof(UIViewController));
			map.Add("controllerPlaceholder", typeof(UIViewController));
			map.Add("glanceController", typeof(UIViewController));
			map.Add("notificationController", typeof(UIViewController));
			return map;
		}

		/// <summary>
		/// Creates the xml to clr type map.
		/// </summary>
		static Dictionary<string, Type> CreateXmlToClrTypeMap()
		{
			// Several XML names share one CLR type: "font" and "fontDescription", "inset" and
			// "edgeInsets", "extendedEdge" and "rectEdge", and "string" and "mutableString". Keys
			// must stay unique, because a duplicate Add throws during type initialization and
			// makes the whole class unusable.
			var map = new Dictionary<string, Type> ();
			map.Add ("adBannerView", typeof (iAd.ADBannerView));
			map.Add ("dataDetectorType", typeof (UIDataDetectorType));
			map.Add ("datePicker", typeof (UIDatePicker));
			map.Add ("mapView", typeof (MapKit.MKMapView));
			map.Add ("pickerView", typeof (UIPickerView));
			map.Add ("pinchGestureRecognizer", typeof (UIPinchGestureRecognizer));
			map.Add ("rotationGestureRecognizer", typeof (UIRotationGestureRecognizer));
			map.Add ("screenEdgePanGestureRecognizer", typeof (UIScreenEdgePanGestureRecognizer));
			map.Add ("searchDisplayController", typeof (UISearchDisplayController));
			map.Add ("slider", typeof (UISlider));
			map.Add ("stepper", typeof (UIStepper));
			map.Add ("switch", typeof (UISwitch));
			map.Add ("toolbar", typeof (UIToolbar));
			map.Add ("webView", typeof (UIWebView));
			map.Add ("activityIndicatorView", typeof(UIActivityIndicatorView));
			map.Add ("attributedString", typeof(NSMutableAttributedString));
			map.Add ("avPlayerViewController", typeof(AVKit.AVPlayerViewController));
			map.Add ("autoresizingMask", typeof(UIViewAutoresizing));
			map.Add ("barButtonItem", typeof(UIBarButtonItem));
			map.Add ("blurEffect", typeof(UIBlurEffect));
			map.Add ("button", typeof(UIButton));
			map.Add ("color", typeof(UIColor));
			map.Add ("collectionReusableView", typeof (UICollectionReusableView));
			map.Add ("collectionView", typeof (UICollectionView));
			map.Add ("collectionViewCell", typeof (UICollectionViewCell));
			map.Add ("collectionViewController", typeof (UICollectionViewController));
			map.Add ("collectionViewLayout", typeof (UICollectionViewLayout));
			map.Add ("collectionViewFlowLayout", typeof (UICollectionViewFlowLayout));
			map.Add ("constraint", typeof(NSLayoutConstraint));
			map.Add ("containerView", typeof(UIView));
			map.Add ("control", typeof(UIControl));
			map.Add ("customObject", typeof(NSObject));
			map.Add ("date", typeof(NSDate));
			map.Add ("dependencies", typeof(Dependencies));
			map.Add ("deployment", typeof(Deployment));
			map.Add ("development", typeof(Development));
			map.Add ("extendedEdge", typeof(UIRectEdge));
			map.Add ("rectEdge", typeof(UIRectEdge));
			map.Add ("font", typeof(UIFont));
			map.Add ("fontDescription", typeof(UIFont));
			map.Add ("glkView", typeof(GLKit.GLKView));
			map.Add ("glkViewController", typeof(GLKit.GLKViewController));
			map.Add ("imageView", typeof(UIImageView));
			map.Add ("inset", typeof(UIEdgeInsets));
			map.Add ("edgeInsets", typeof(UIEdgeInsets));
			map.Add ("integer", typeof(int));
			map.Add ("label", typeof(UILabel));
			map.Add ("locale", typeof(NSLocale));
			map.Add ("mutableData", typeof(NSData));
			map.Add ("mutableString", typeof(string));
			map.Add ("navigationBar", typeof(UINavigationBar));
			map.Add ("navigationController", typeof(UINavigationController));
			map.Add ("navigationItem", typeof(UINavigationItem));
			map.Add ("offsetWrapper", typeof(UIOffset));
			map.Add ("pageControl", typeof(UIPageControl));
			map.Add ("panGestureRecognizer", typeof(UIPanGestureRecognizer));
			map.Add ("paragraphStyle", typeof(NSMutableParagraphStyle));
			map.Add ("plugIn", typeof(Plugin));
			map.Add ("pageViewController", typeof(UIPageViewController));
			map.Add ("progressView", typeof(UIProgressView));
			map.Add ("point", typeof(System.Drawing.PointF));
			map.Add ("pongPressGestureRecognizer", typeof(UILongPressGestureRecognizer));
			map.Add ("real", typeof(float));
			map.Add ("rect", typeof(System.Drawing.RectangleF));
			map.Add ("sceneKitView", typeof(SceneKit.SCNView));
			map.Add ("scrollView", typeof(UIScrollView));
			map.Add ("searchBar", typeof(UISearchBar));
			map.Add ("segmentedControl", typeof(UISegmentedControl));
			map.Add ("size", typeof(System.Drawing.SizeF));
			map.Add ("splitViewController", typeof(UISplitViewController));
			map.Add ("splitViewDetailSimulatedSizeMetrics", typeof(SimulatedSplitViewDetailSizeMetrics));
			map.Add ("splitViewMasterSimulatedSizeMetrics", typeof(SimulatedSplitViewMasterSizeMetrics));
			map.Add ("stackView", typeof(UIStackView));
			map.Add ("state", typeof(State));
			map.Add ("string", typeof(string));
			map.Add ("swipeGestureRecognizer", typeof(UISwipeGestureRecognizer));
			map.Add ("tabBar", typeof(UITabBar));
			map.Add ("tabBarController", typeof(UITabBarController));
			map.Add ("tabBarItem", typeof(UITabBarItem));
			map.Add ("tableView", typeof(UITableView));
			map.Add ("tableViewCell", typeof(UITableViewCell));
			map.Add ("tableViewController", typeof(UITableViewController));
			map.Add ("tableViewSection", typeof(ProxiedTableViewSection));
			map.Add ("tapGestureRecognizer", typeof(UITapGestureRecognizer));
			map.Add ("textAttributes", typeof(UIStringAttributes));
			map.Add ("textField", typeof(UITextField));
			map.Add ("textTab", typeof(NSTextTab));
			map.Add ("toolbarItems", typeof(ToolbarItems));
			map.Add ("textView", typeof(UITextView));
			map.Add ("timeZone", typeof(NSTimeZone));
			map.Add ("view", typeof(UIView));
			map.Add ("viewController", typeof(UIViewController));
			map.Add ("viewControllerLayoutGuide", typeof(IUILayoutSupport));
			map.Add ("viewControllerPlaceholder", typeof(UIViewController));
			map.Add ("visualEffectView", typeof(UIVisualEffectView));
			map.Add ("window", typeof(UIWindow));
			return map;
		}

		static Dictionary<Tuple<Type, string>, string> CreateXmlToClrPropMap ()
		{
			// Only XML names that differ from their CLR property name by more than letter case
			// need an entry. Every other name resolves through the case-insensitive match in
			// XmlPropertyToClrProperty.
			var map = new Dictionary<Tuple<Type, string>, string> ();
			// UISlider
			map.Add (Tuple.Create (typeof (UISlider), "minimumValueImage"), "MinValueImage");
			map.Add (Tuple.Create (typeof (UISlider), "maximumValueImage"), "MaxValueImage");

			// UIDatePicker
			map.Add (Tuple.Create (typeof (UIDatePicker), "datePickerMode"), "Mode");

			// UIActivityIndicatorView
			map.Add (Tuple.Create (typeof (UIActivityIndicatorView), "style"), "ActivityIndicatorViewStyle");

			// UIButton
			map.Add (Tuple.Create (typeof (UIButton), "fontDescription"), "Font");

			// UIControl
			map.Add (Tuple.Create (typeof (UIControl), "contentHorizontalAlignment"), "HorizontalAlignment");
			map.Add (Tuple.Create (typeof (UIControl), "contentVerticalAlignment"), "VerticalAlignment");

			// UILabel
			map.Add (Tuple.Create (typeof (UILabel), "adjustsFontSizeToFit"), "AdjustsFontSizeToFitWidth");
			map.Add (Tuple.Create (typeof (UILabel), "numberOfLines"), "Lines");
			map.Add (Tuple.Create (typeof (UILabel), "fontDescription"), "Font");
			map.Add (Tuple.Create (typeof (UILabel), "highlightedColor"), "HighlightedTextColor");

			// UIPageControl
			map.Add (Tuple.Create (typeof (UIPageControl), "numberOfPages"), "Pages");

			// UIProgressView
			map.Add (Tuple.Create (typeof (UIProgressView), "progressViewStyle"), "Style");

			// UISegmentedControl
			map.Add (Tuple.Create (typeof (UISegmentedControl), "segmentControlStyle"), "ControlStyle");
			map.Add (Tuple.Create (typeof (UISegmentedControl), "selectedSegmentIndex"), "SelectedSegment");

			// UITableViewCell
			map.Add (Tuple.Create (typeof (UITableViewCell), "accessoryType"), "Accessory");
			map.Add (Tuple.Create (typeof (UITableViewCell), "editingAccessoryType"), "EditingAccessory");

			// UITextField
			map.Add (Tuple.Create (typeof (UITextField), "adjustsFontSizeToFit"), "AdjustsFontSizeToFitWidth");
			map.Add (Tuple.Create (typeof (UITextField), "fontDescription"), "Font");
			
			// UIView
			map.Add (Tuple.Create (typeof (UIView), "autoresizesSubviews"), "AutosizesSubviews");
			map.Add (Tuple.Create (typeof (UIView), "clipsSubviews"), "ClipsToBounds");

			return map;
		}

		public static string ClrPropertyToXmlProperty (PropertyInfo property)
		{
			// The lookup starts at the declaring type, so an inherited property is matched against
			// entries for the class that declares it and that class's ancestors.
			return ClrPropertyToXmlProperty (property.DeclaringType, property.Name);
		}

		/// <summary>
		/// Translate a clr name to an xml name. This is primarily used for setting
		/// properties in the Properties Pad.
		/// </summary>
		public static string ClrPropertyToXmlProperty (Type type, string clrPropertyName)
		{
			// The most derived match wins. For example, (UISlider, "HorizontalAlignment") has no
			// UISlider entry, so the walk reaches UIControl and returns
			// "contentHorizontalAlignment".
			while (type != null) {
				string result;
				if (ClrToXmlPropMap.TryGetValue (Tuple.Create (type, clrPropertyName), out result))
					return result;
				type = type.BaseType;
			}
			// Reached when no type in the chain has an entry. The name is converted by
			// XmlEnumMapper's casing rule instead.
			return XmlEnumMapper.ToXmlCasing (clrPropertyName);
		}

		/// <summary>
		/// Translate an XML property name into a CLR PropertyInfo object.
		/// Some properties don't follow the pascal convention so need
		/// to be handled as special cases.
		/// </summary>
		public static PropertyInfo XmlPropertyToClrProperty (this Type type, string xmlProperty)
		{
			string propertyName = null;
			PropertyInfo cachedProp;

			// A cached null is returned as well, so an unknown name is reflected over only once
			// per type.
			if (cachedResults.TryGetValue (Tuple.Create (type, xmlProperty), out cachedProp))
				return cachedProp;

			// Stops at the first ancestor with an entry. If none matches, propertyName is null
			// after the loop.
			for (var t = type; t != null; t = t.BaseType) {
				if (XmlToClrPropMap.TryGetValue (Tuple.Create (t, xmlProperty), out propertyName))
					break;
				propertyName = null;
			}
			
			// Without a mapping, the XML name itself is used. The case-insensitive match below
			// lets "text" find "Text".
			if (propertyName == null)
				propertyName = xmlProperty;
			
			// GetProperties returns the public properties, inherited ones included. FirstOrDefault
			// takes the first case-insensitive name match in reflection's order, and yields null
			// when nothing matches.
			var prop = type.GetProperties ().FirstOrDefault (p => p.Name.Equals (propertyName, StringComparison.OrdinalIgnoreCase));
			// Only reached after a cache miss, so this Add does not meet an existing key.
			cachedResults.Add (Tuple.Create (type, xmlProperty), prop);
			
			return prop;
		}

		/// <summary>
		/// Translate an XML type name into a CLR Type object. If the xml type
		/// cannot be found output the error and return false.
		/// </summary>
		public static bool XmlTypeToClrType (this string xmlType, out Type type, bool isWatchKit)
		{
			// "nil" counts as success with a null type, so callers must handle a null type even
			// when the result is true.
			if (xmlType == "nil") {
				type = null;
				return true;
			} else {
				// In WatchKit mode only the WatchKit map is searched, with no fallback to the
				// general map. On a miss, type is null and false is returned, and nothing is
				// logged here.
				if (isWatchKit)
					return XmlWatchKitToClrTypeMap.TryGetValue (xmlType, out type);
				return XmlToClrTypeMap.TryGetValue (xmlType, out type);
			}
		}

		/// <summary>
		/// Convert an xml enum value to its CLR equivalent by trimming
		/// whitespace and converting from camel cased to pascal cased.
		/// </summary>
		public static object XmlToEnum (this Type enumType, string value)
		{
			// The name conversion and parsing are done entirely by XmlEnumMapper. The code below
			// only adjusts the result.
			var result = XmlEnumMapper.XmlToEnum (enumType, value);

			// iOS 9 nib and ib changed some of the default values for iOS 7 and newer apps - make it backwards compatible
			if (NativeExtensions.ApplicationUsesLegacyUI)
			{
				// With legacy UI, LightContent and BlackOpaque swap places. Every other
				// UIStatusBarStyle value, and every other enum type, passes through unchanged.
				if (result is UIStatusBarStyle)
				{
					if ((UIStatusBarStyle) result == UIStatusBarStyle.LightContent) {
						result = UIStatusBarStyle.BlackOpaque;
					} else if ((UIStatusBarStyle) result == UIStatusBarStyle.BlackOpaque) {
						result = UIStatusBarStyle.LightContent;
					}
				}
			}

			return result;
		}

		public static T XmlToEnum<T> (this string value)
		{
			// The boxed value returned for typeof(T) is cast back to T, so T should be the enum
			// type being parsed.
			return (T)XmlToEnum (typeof (T), value);
		}

        public static string EnumToXml(Enum value)
        {
            return XmlEnumMapper.EnumToXml(value);
        }

		/// <summary>
		/// Convert an xml text style (ie. iOS 7) to a UIFont instance.
		/// </summary>
		public static UIFont FromXmlFontStyle (string xmlFontStyle)
		{
			// iOS 7 remove the "UICTFontTextStyle" from the xml data
			var key = xmlFontStyle.Replace ("UICTFontTextStyle", string.Empty);

			UIFont font = null;
			// An unknown style, or any style when the map is empty, is logged and replaced by
			// PreferredBody. The caller therefore always receives a font.
			if (!UIFontStyleMap.TryGetValue (key, out font)) {
				LoggingService.LogError ("Font property 'style' has unsupported value of '{0}'. Ignoring this.", xmlFontStyle);
				return UIFont.PreferredBody;
			}
			return font;
		}
	}
}
