using System;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using MonoTouch.Design.Proxies;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design.WatchKit
{
	/// <summary>
	/// Parses WatchKit storyboards. Interface items have no UIKit class of their own: the model of
	/// each controller's items is turned into an item plist (one dictionary per item, children
	/// under "items"), SPViewHierarchy.FromPlist makes the native view hierarchy from it, and each
	/// model gets the view made for its plist. Rendering is then UIKitParser's.
	/// </summary>
	/// <remarks>
	/// An item plist holds "class" (the element name: label, button, group, imageView, table,
	/// tableRow...), "id", each attribute as an NSString (the images of image and backgroundImage
	/// as UIImages when the session has them), each keyed child as a UIColor (color elements),
	/// a UIFont (font elements) or a dictionary of its attributes, "items" (an NSArray of child
	/// item plists) and, for a table row, "rootItem" (its group). The controller's plist has the
	/// same form and is passed under "root". The hierarchy returned maps each item plist to its
	/// view, and ROOT_VIEW to the scroll view the interface is laid out in.
	/// </remarks>
	public class WatchKitParser : UIKitParser
	{
		protected override ModelObject CreateModel (ParseContext context, object native)
		{
			switch (context.LocalName) {
			case "controller":
			case "controllerPlaceholder":
			case "glanceController":
			case "notificationController":
				return new ProxiedWKInterfaceController ();
			}
			if (context.Parent?.LocalName != "items" && context.ElementKey != "rootItem")
				return base.CreateModel (context, native);
			switch (context.LocalName) {
			case "group":
				return new ProxiedWKInterfaceGroup ();
			case "imageView":
			case "image":
				return new ProxiedWKInterfaceImage ();
			case "picker":
				return new ProxiedWKInterfacePicker ();
			case "activityRing":
				return new ProxiedWKInterfaceActivityRing ();
			case "tableRow":
				return new ProxiedWKInterfaceTableRow ();
			case "menu":
			case "menuItem":
				return null;
			default:
				return new ProxiedView ();
			}
		}

		/// <summary>
		/// The controller's items; its other attributes and elements (title, margins, menus,
		/// notification categories...) only go into the plist. Connections are left to the base.
		/// </summary>
		protected virtual bool ParseElement (ProxiedWKInterfaceController model, ParseContext context)
		{
			if (context.LocalName == "items" && context.AsXElement != null)
				model.SetSubviews (ParseChildren<ProxiedView> (context));
			return context.LocalName != "connections";
		}

		/// <summary>
		/// The items of groups and tables.
		/// </summary>
		protected override bool ParseElement (ProxiedView model, ParseContext context)
		{
			if (context.LocalName != "items" || context.AsXElement == null)
				return base.ParseElement (model, context);
			model.SetSubviews (ParseChildren<ProxiedView> (context));
			return true;
		}

		/// <summary>
		/// A table row's group is both its Group and its only subview.
		/// </summary>
		protected virtual bool ParseElement (ProxiedWKInterfaceTableRow model, ParseContext context)
		{
			if (context.ElementKey != "rootItem")
				return false;
			var group = ParseChild (context, context.AsXElement) as ProxiedWKInterfaceGroup;
			model.SetSubviews (new ProxiedView[] { group });
			model.Group = group;
			return true;
		}

		/// <summary>
		/// Once a controller is parsed, builds its interface and gives the controller and each
		/// item its native view.
		/// </summary>
		protected override void ParseElementsAndAttributes (ParseContext context, object result)
		{
			base.ParseElementsAndAttributes (context, result);
			var model = context.ModelObject as ProxiedWKInterfaceController;
			var controller = result as UIViewController;
			if (model == null || controller == null)
				return;

			var root = WKParseContext.Create (context, model);
			FillPlist (root, model.Element, model.Subviews);
			var hierarchy = SPViewHierarchy.FromPlist (NSDictionary.FromObjectAndKey (root.ItemPlist, SPViewHierarchy.RootKey), ControllerType (model.Element));
			if (hierarchy == null)
				throw new InvalidOperationException ("The watch interface of '" + model.Id + "' could not be built.");

			var rootView = hierarchy [SPViewHierarchy.RootViewKey] as UIView;
			model.NativeScrollView = rootView as UIScrollView;
			SwizzledViews [controller] = rootView;
			foreach (var entry in root.NativeViewMap) {
				var plist = Runtime.GetNSObject (entry.Key);
				if (entry.Value != model && plist != null)
					entry.Value.ProxiedObject = hierarchy [plist];
			}
		}

		static WKControllerType ControllerType (XElement element)
		{
			switch (element.Name.LocalName) {
			case "glanceController":
				return WKControllerType.Glance;
			case "notificationController":
				return WKControllerType.Notification;
			default:
				return WKControllerType.Base;
			}
		}

		/// <summary>
		/// Fills context.ItemPlist from the element and the plists of the item models.
		/// </summary>
		static void FillPlist (WKParseContext context, XElement element, ProxiedView[] items)
		{
			var plist = context.ItemPlist;
			plist ["class"] = new NSString (element.Name.LocalName);
			foreach (var attribute in element.Attributes ()) {
				var name = attribute.Name.LocalName;
				if (name == "image" || name == "backgroundImage")
					plist [name] = (NSObject) context.GetImage (attribute.Value) ?? new NSString (attribute.Value);
				else if (name != "key")
					plist [name] = new NSString (attribute.Value);
			}

			foreach (var child in element.Elements ()) {
				var key = child.AttributeOrDefault ("key");
				if (key == null || key == "rootItem")
					continue;
				try {
					if (child.Name.LocalName == "color")
						plist [key] = TypeParser.ParseColor (child);
					else if (child.Name.LocalName == "fontDescription" || child.Name.LocalName == "font")
						plist [key] = TypeParser.ParseFont (child);
					else
						plist [key] = FromAttributes (child);
				} catch (Exception ex) {
					LoggingService.LogError ("Could not read '{0}' of watch item {1}: {2}", key, element.GetId (), ex);
				}
			}

			var row = context.ModelObject as ProxiedWKInterfaceTableRow;
			if (row != null && row.Group != null)
				plist ["rootItem"] = ItemPlist (context, row.Group);
			else if (items.Length > 0)
				plist ["items"] = NSArray.FromNSObjects (items.Select (i => (NSObject) ItemPlist (context, i)).ToArray ());
		}

		static NSMutableDictionary ItemPlist (WKParseContext parent, ProxiedView item)
		{
			var context = WKParseContext.Create (parent, item);
			FillPlist (context, item.Element, item is ProxiedWKInterfaceTableRow ? new ProxiedView [0] : item.Subviews);
			return context.ItemPlist;
		}

		static NSDictionary FromAttributes (XElement element)
		{
			var dictionary = new NSMutableDictionary ();
			foreach (var attribute in element.Attributes ())
				dictionary [attribute.Name.LocalName] = new NSString (attribute.Value);
			return dictionary;
		}
	}
}
