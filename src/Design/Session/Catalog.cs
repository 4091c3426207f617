using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// An entry of the IDE's toolbox: a class and the XML its drag inserts into a document.
	/// </summary>
	[Serializable]
	public class CatalogItem
	{
		public string Class { get; set; }
		public string Name { get; set; }
		public bool IconDragImage { get; set; }
		public Snippet Snippet { get; set; }
	}

	/// <summary>
	/// Document XML held as text (XElements do not serialize); each use gets fresh elements.
	/// </summary>
	[Serializable]
	public class Snippet
	{
		readonly string [] xml;

		public Snippet (XElement [] elements)
		{
			xml = elements.Select (e => e.ToString (SaveOptions.DisableFormatting)).ToArray ();
		}

		public XElement [] CreateFragmentElements ()
		{
			return xml.Select (x => XElement.Parse (x)).ToArray ();
		}
	}

	/// <summary>
	/// The toolbox of Interface Builder's objects for the Xcode version and device family in use:
	/// MainCatalog has the views (inserted as themselves) and controllers (inserted as a scene),
	/// UtilityCatalog the plain objects and gesture recognizers.
	/// </summary>
	public class Catalog
	{
		// "Class element width height" for views, "Class element" for controllers.
		static readonly string [] main = {
			"UIView view 240 128", "UILabel label 42 21", "UIButton button 46 30", "UISegmentedControl segmentedControl 121 28",
			"UITextField textField 97 30", "UISlider slider 118 31", "UISwitch switch 51 31", "UIActivityIndicatorView activityIndicatorView 20 20",
			"UIProgressView progressView 150 2", "UIPageControl pageControl 39 37", "UIStepper stepper 94 29", "UIStackView stackView 120 30",
			"UITableView tableView 240 128", "UITableViewCell tableViewCell 320 44", "UIImageView imageView 240 128",
			"UICollectionView collectionView 240 128", "UICollectionViewCell collectionViewCell 50 50", "UITextView textView 240 128",
			"UIScrollView scrollView 240 128", "UIDatePicker datePicker 320 216", "UIPickerView pickerView 320 216",
			"UIVisualEffectView visualEffectView 240 128", "MKMapView mapView 240 128", "GLKView glkView 240 128",
			"SCNView sceneKitView 240 128", "UIWebView webView 240 128", "UINavigationBar navigationBar 320 44",
			"UIToolbar toolbar 320 44", "UITabBar tabBar 320 49", "UISearchBar searchBar 320 44",
			"UIViewController viewController", "UINavigationController navigationController", "UITableViewController tableViewController",
			"UICollectionViewController collectionViewController", "UITabBarController tabBarController",
			"UISplitViewController splitViewController", "UIPageViewController pageViewController",
			"GLKViewController glkViewController", "AVPlayerViewController avPlayerViewController",
		};
		static readonly string [] utility = {
			"NSObject customObject", "UITapGestureRecognizer tapGestureRecognizer", "UIPinchGestureRecognizer pinchGestureRecognizer",
			"UIRotationGestureRecognizer rotationGestureRecognizer", "UISwipeGestureRecognizer swipeGestureRecognizer",
			"UIPanGestureRecognizer panGestureRecognizer", "UIScreenEdgePanGestureRecognizer screenEdgePanGestureRecognizer",
			"UILongPressGestureRecognizer pongPressGestureRecognizer",
		};
		static readonly HashSet<string> notOnTV = new HashSet<string> {
			"UISlider", "UISwitch", "UIStepper", "UIDatePicker", "UIPickerView", "UIWebView", "UIToolbar", "UIPageControl",
		};
		static readonly Dictionary<string, int> firstXcode = new Dictionary<string, int> {
			{ "UIStackView", 7 }, { "UIVisualEffectView", 6 }, { "AVPlayerViewController", 6 },
		};

		readonly Dictionary<string, CatalogItem> items;

		Catalog (IEnumerable<CatalogItem> items)
		{
			this.items = items.ToDictionary (i => i.Class);
		}

		public static Catalog MainCatalog { get; private set; }
		public static Catalog UtilityCatalog { get; private set; }

		static Catalog ()
		{
			SelectXcodeVersion (new Version (8, 0), DeviceFamily.iPhone);
		}

		/// <summary>
		/// The item of a class by its managed name (e.g. "UIButton"); null when there is none.
		/// </summary>
		public CatalogItem GetItemForClass (string className)
		{
			CatalogItem item;
			return className != null && items.TryGetValue (className, out item) ? item : null;
		}

		/// <summary>
		/// Fills both catalogs with what the given Xcode offers for the device family: no UIKit
		/// objects for the watch, none of those tvOS lacks for the TV.
		/// </summary>
		public static void SelectXcodeVersion (Version xcodeVersion, DeviceFamily family)
		{
			Func<string, bool> offered = entry => {
				var cls = entry.Split (' ') [0];
				int first;
				return family != DeviceFamily.Watch && !(family == DeviceFamily.TV && notOnTV.Contains (cls)) &&
					(!firstXcode.TryGetValue (cls, out first) || xcodeVersion.Major >= first);
			};
			MainCatalog = new Catalog (main.Where (offered).Select (e => CreateItem (e, true)));
			UtilityCatalog = new Catalog (utility.Where (offered).Select (e => CreateItem (e, false)));
		}

		static CatalogItem CreateItem (string entry, bool scene)
		{
			var parts = entry.Split (' ');
			XElement element;
			if (parts.Length == 4) {
				element = new XElement (parts [1], new XAttribute ("contentMode", "scaleToFill"), new XAttribute ("id", "snippet-view"),
					new XElement ("rect", new XAttribute ("key", "frame"), new XAttribute ("x", "0.0"), new XAttribute ("y", "0.0"),
						new XAttribute ("width", parts [2]), new XAttribute ("height", parts [3])));
			} else if (scene) {
				var controller = new XElement (parts [1], new XAttribute ("id", "snippet-controller"), new XAttribute ("sceneMemberID", "viewController"));
				if (parts [1] == "viewController")
					controller.Add (new XElement ("view", new XAttribute ("key", "view"), new XAttribute ("contentMode", "scaleToFill"), new XAttribute ("id", "snippet-view")));
				element = new XElement ("scene", new XAttribute ("sceneID", "snippet-scene"), new XElement ("objects", controller));
			} else {
				element = new XElement (parts [1], new XAttribute ("id", "snippet-object"));
			}
			// "UIActivityIndicatorView" is shown as "Activity Indicator View"
			var name = Regex.Replace (Regex.Replace (parts [0], "^(UI|NS|MK|AV)", ""), "(?<=[a-z])(?=[A-Z])", " ");
			return new CatalogItem { Class = parts [0], Name = name, Snippet = new Snippet (new [] { element }) };
		}
	}
}
