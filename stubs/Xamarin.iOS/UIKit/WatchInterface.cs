// Stand-in for the watch interface building of SockPuppetGizmo (the iOS platform cannot run here): item plists become stacked views.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public partial class UIView
	{
		/// <summary>
		/// SPGenerateViewHierarchyFromPlist: the views of the watch interface whose root item plist is rootControllerId
		/// (else the plist's "root"): a dictionary from each item plist to its view, and ROOT_VIEW to the scroll view
		/// holding them.
		/// </summary>
		internal static NSDictionary GenerateViewHierarchyFromPlist (NSDictionary plist, string fileName, long deviceVariant, NSObject rootControllerId)
		{
			var root = rootControllerId as NSDictionary ?? (plist == null ? null : plist ["root"] as NSDictionary);
			return root == null ? null : WatchInterface.Build (root, deviceVariant);
		}
	}

	/// <summary>
	/// Lays the items out as a watch does: the interface and vertical groups stack their items top to bottom, horizontal
	/// groups (the default) side by side, 4 points apart. A width or height up to 1 is a fraction of the container, a larger
	/// one points; without one an item fits its content (buttons, groups and tables take the container's width).
	/// </summary>
	static class WatchInterface
	{
		const float Spacing = 4, StatusBarHeight = 19;

		internal static NSDictionary Build (NSDictionary root, long deviceVariant)
		{
			var screen = deviceVariant == 1 ? new CGSize (156, 195) : new CGSize (136, 170);
			var hierarchy = new NSMutableDictionary ();
			var scroll = new UIScrollView (new CGRect (CGPoint.Empty, screen)) {
				BackgroundColor = Color (root, "backgroundColor") ?? UIColor.Black,
				ShowsHorizontalScrollIndicator = false,
				ShowsVerticalScrollIndicator = false,
				ContentInset = new UIEdgeInsets (StatusBarHeight, 0, 0, 0),
			};
			var height = Stack (scroll, Items (root), screen.Width, screen.Height - StatusBarHeight, true, hierarchy);
			scroll.ContentSize = new CGSize (screen.Width, height);
			scroll.ContentOffset = new CGPoint (0, -StatusBarHeight);
			hierarchy ["ROOT_VIEW"] = scroll;
			return hierarchy;
		}

		static IEnumerable<NSDictionary> Items (NSDictionary plist)
		{
			var items = plist ["items"] as NSArray;
			for (nuint i = 0; items != null && i < items.Count; i++) {
				var item = items.GetItem<NSDictionary> (i);
				if (item != null)
					yield return item;
			}
		}

		static string Text (NSDictionary plist, string key)
		{
			return plist [key]?.ToString ();
		}

		static UIColor Color (NSDictionary plist, string key)
		{
			return plist [key] as UIColor;
		}

		/// <summary>
		/// A size attribute: a fraction of the container up to 1, points above; null when absent.
		/// </summary>
		static nfloat? Length (NSDictionary plist, string key, nfloat container)
		{
			double value;
			if (!double.TryParse (Text (plist, key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) || value <= 0)
				return null;
			double adjustment;
			double.TryParse (Text (plist, key + "Adjustment"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out adjustment);
			return (nfloat) ((value <= 1 ? value * (double) container : value) + adjustment);
		}

		/// <summary>
		/// Places the items in the container, in a column or a row; returns the extent along the stacking direction.
		/// </summary>
		static nfloat Stack (UIView container, IEnumerable<NSDictionary> items, nfloat width, nfloat height, bool vertical, NSMutableDictionary hierarchy)
		{
			var views = new List<Tuple<UIView, NSDictionary, CGSize>> ();
			foreach (var item in items) {
				var view = Make (item, width, height, hierarchy);
				views.Add (Tuple.Create (view, item, view.Frame.Size));
			}
			nfloat position = 0, extent = 0;
			foreach (var entry in views) {
				var size = entry.Item3;
				var alignment = Text (entry.Item2, vertical ? "alignment" : "verticalAlignment");
				var room = (vertical ? width : height) - (vertical ? size.Width : size.Height);
				nfloat offset = alignment == "center" ? room / 2 : alignment == "right" || alignment == "bottom" ? room : 0;
				entry.Item1.Frame = vertical ? new CGRect (offset, position, size.Width, size.Height) : new CGRect (position, offset, size.Width, size.Height);
				container.AddSubview (entry.Item1);
				position += (vertical ? size.Height : size.Width) + Spacing;
				extent = position - Spacing;
			}
			return extent;
		}

		/// <summary>
		/// The view of one item, sized; image-like items are image views so that placeholders can be drawn in them.
		/// </summary>
		static UIView Make (NSDictionary item, nfloat containerWidth, nfloat containerHeight, NSMutableDictionary hierarchy)
		{
			var kind = Text (item, "class");
			var font = item ["font"] as UIFont ?? UIFont.SystemFontOfSize (16);
			var width = Length (item, "width", containerWidth);
			var height = Length (item, "height", containerHeight);
			UIView view;
			nfloat fitWidth = containerWidth, fitHeight = 40;
			switch (kind) {
			case "label":
			case "date":
			case "timer":
				var text = Text (item, "text") ?? string.Empty;
				view = new UILabel { Text = text, Font = font, TextColor = Color (item, "textColor") ?? UIColor.White };
				using (var measured = new NSString (text.Length == 0 ? " " : text)) {
					var size = UIStringDrawing.StringSize (measured, font, new CGSize (width ?? containerWidth, 0));
					fitWidth = (nfloat) Math.Min ((double) containerWidth, (double) size.Width);
					fitHeight = size.Height;
				}
				break;
			case "button":
				var button = new UIButton { BackgroundColor = Color (item, "backgroundColor") ?? UIColor.FromRGB (0.13f, 0.13f, 0.14f) };
				button.SetTitle (Text (item, "title"), UIControlState.Normal);
				view = button;
				fitHeight = 38;
				break;
			case "separator":
				view = new UIView { BackgroundColor = Color (item, "color") ?? UIColor.DarkGray };
				fitHeight = 1;
				break;
			case "switch":
			case "slider":
				view = new UIView ();
				fitHeight = kind == "switch" ? 31 : 38;
				break;
			case "map":
			case "movie":
			case "activityRing":
				view = new UIImageView ();
				fitHeight = 100;
				break;
			case "table":
				view = new UIView ();
				fitHeight = Stack (view, Items (item), width ?? containerWidth, containerHeight, true, hierarchy);
				break;
			case "tableRow":
				view = new UIImageView ();
				var group = item ["rootItem"] as NSDictionary;
				if (group != null) {
					var groupView = Make (group, width ?? containerWidth, containerHeight, hierarchy);
					groupView.Frame = new CGRect (CGPoint.Empty, groupView.Frame.Size);
					view.AddSubview (groupView);
					fitHeight = groupView.Frame.Height;
				}
				break;
			case "group":
				view = new UIImageView { BackgroundColor = Color (item, "backgroundColor") ?? Color (item, "color") };
				var vertical = Text (item, "layout") == "vertical";
				var extent = Stack (view, Items (item), width ?? containerWidth, height ?? containerHeight, vertical, hierarchy);
				if (extent > 0)
					fitHeight = vertical ? extent : MaxHeight (view);
				break;
			default:
				var image = item ["image"] as UIImage;
				view = new UIImageView { Image = image };
				if (image != null) {
					fitWidth = (nfloat) Math.Min ((double) containerWidth, (double) image.Size.Width);
					fitHeight = image.Size.Height;
				}
				break;
			}
			var background = item ["backgroundImage"] as UIImage;
			if (background != null && view is UIImageView && ((UIImageView) view).Image == null)
				((UIImageView) view).Image = background;
			nfloat radius;
			if (nfloat.TryParse (Text (item, "radius"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out radius))
				view.Layer.CornerRadius = radius;
			view.Frame = new CGRect (0, 0, width ?? fitWidth, height ?? fitHeight);
			hierarchy [item] = view;
			return view;
		}

		static nfloat MaxHeight (UIView view)
		{
			nfloat max = 0;
			foreach (var subview in view.Subviews)
				max = (nfloat) Math.Max ((double) max, (double) subview.Frame.Height);
			return max;
		}
	}
}
