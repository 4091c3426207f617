// Stand-in for UIKit's bars and bar items (the iOS platform cannot run here): bars place one view per item, left to right.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	static class BarMetrics
	{
		internal const float Margin = 4, NavigationMargin = 8, Spacing = 8, IconWidth = 44;

		/// <summary>
		/// Width of a text in a font, as the string drawing measures it (a rough estimate when it measures nothing).
		/// </summary>
		internal static nfloat TextWidth (string text, UIFont font)
		{
			if (string.IsNullOrEmpty (text))
				return 0;
			nfloat width = 0;
			if (font != null) {
				using (var s = new NSString (text))
					width = UIStringDrawing.StringSize (s, font).Width;
			}
			if (width <= 0)
				width = text.Length * (font != null ? font.PointSize : 17) * 0.55f;
			return (nfloat) Math.Ceiling ((double) width);
		}

		/// <summary>
		/// Takes the bar's former items off it and puts the given ones (without nulls) on it; returns them.
		/// </summary>
		internal static T[] Attach<T> (UIView bar, T[] previous, T[] items) where T : UIBarItem
		{
			foreach (var item in previous) {
				if (item.Bar == bar)
					item.Bar = null;
			}
			var attached = (items ?? new T [0]).Where (i => i != null).ToArray ();
			foreach (var item in attached)
				item.Bar = bar;
			return attached;
		}

		/// <summary>
		/// Keeps the given item views as the bar's last subviews, in item order, and takes out the views of former items.
		/// </summary>
		internal static void Install (UIView bar, List<UIView> itemViews, List<UIView> previous)
		{
			foreach (var view in previous) {
				if (!itemViews.Contains (view) && view.Superview == bar)
					view.RemoveFromSuperview ();
			}
			foreach (var view in itemViews)
				bar.AddSubview (view);
			previous.Clear ();
			previous.AddRange (itemViews);
		}
	}

	[Register ("UIBarItem")]
	public class UIBarItem : NSObject
	{
		string title;
		UIImage image;

		public UIBarItem ()
		{
		}

		protected internal UIBarItem (IntPtr handle) : base (handle)
		{
		}

		public virtual string Title {
			get { return title; }
			set {
				title = value;
				Changed ();
			}
		}

		public virtual UIImage Image {
			get { return image; }
			set {
				image = value;
				Changed ();
			}
		}

		public UIImage LandscapeImagePhone { get; set; }

		public bool Enabled { get; set; } = true;

		public nint Tag { get; set; }

		public UIEdgeInsets ImageInsets { get; set; }

		/// <summary>
		/// The bar showing the item, told when the item changes so that it places its views again.
		/// </summary>
		internal UIView Bar { get; set; }

		internal void Changed ()
		{
			Bar?.LayoutContent ();
		}

		/// <summary>
		/// The view that stands for the item in its bar, if it is shown in one.
		/// </summary>
		internal virtual UIView ItemView {
			get { return null; }
		}

		[Export ("view")]
		internal UIView ExportedView ()
		{
			return ItemView;
		}
	}

	// The views of items without a custom view, and of a navigation item's title: their text and images are not drawn here.
	[Register ("UIToolbarButton")]
	internal class UIToolbarButton : UIView
	{
	}

	[Register ("UINavigationButton")]
	internal class UINavigationButton : UIView
	{
	}

	[Register ("UITabBarButton")]
	internal class UITabBarButton : UIView
	{
	}

	[Register ("UINavigationItemView")]
	internal class UINavigationItemView : UIView
	{
	}

	[Register ("UIBarButtonItem")]
	public class UIBarButtonItem : UIBarItem
	{
		UIView customView, buttonView;
		nfloat width;
		UIBarButtonSystemItem? systemItem;

		public UIBarButtonItem ()
		{
		}

		public UIBarButtonItem (UIBarButtonSystemItem systemItem)
		{
			this.systemItem = systemItem;
		}

		protected internal UIBarButtonItem (IntPtr handle) : base (handle)
		{
		}

		public UIView CustomView {
			get { return customView; }
			set {
				customView = value;
				Changed ();
			}
		}

		public nfloat Width {
			get { return width; }
			set {
				width = value;
				Changed ();
			}
		}

		public UIBarButtonItemStyle Style { get; set; }

		public UIColor TintColor { get; set; }

		internal bool IsFlexibleSpace {
			get { return systemItem == UIBarButtonSystemItem.FlexibleSpace; }
		}

		internal bool IsSpace {
			get { return systemItem == UIBarButtonSystemItem.FlexibleSpace || systemItem == UIBarButtonSystemItem.FixedSpace; }
		}

		internal override UIView ItemView {
			get { return customView ?? buttonView; }
		}

		/// <summary>
		/// The view a bar shows for the item: the custom view, else a button (spaces have none).
		/// </summary>
		internal UIView ViewForBar (bool navigationBar)
		{
			if (customView != null)
				return customView;
			if (IsSpace)
				return null;
			if (buttonView == null)
				buttonView = navigationBar ? (UIView) new UINavigationButton () : new UIToolbarButton ();
			return buttonView;
		}

		/// <summary>
		/// A set width wins, then the custom view's; buttons fit their title or image.
		/// </summary>
		internal nfloat PreferredWidth {
			get {
				if (width > 0)
					return width;
				if (customView != null)
					return customView.Frame.Width;
				if (IsSpace)
					return 0;
				if (Image != null)
					return (nfloat) Math.Max (BarMetrics.IconWidth, (double) Image.Size.Width + 16);
				var text = Title ?? SystemTitle;
				if (text == null)
					return BarMetrics.IconWidth;
				var font = Style == UIBarButtonItemStyle.Done ? UIFont.BoldSystemFontOfSize (17) : UIFont.SystemFontOfSize (17);
				return (nfloat) Math.Max (BarMetrics.IconWidth, (double) BarMetrics.TextWidth (text, font) + 16);
			}
		}

		string SystemTitle {
			get {
				switch (systemItem) {
				case UIBarButtonSystemItem.Done: return "Done";
				case UIBarButtonSystemItem.Cancel: return "Cancel";
				case UIBarButtonSystemItem.Edit: return "Edit";
				case UIBarButtonSystemItem.Save: return "Save";
				case UIBarButtonSystemItem.Undo: return "Undo";
				case UIBarButtonSystemItem.Redo: return "Redo";
				default: return null;
				}
			}
		}
	}

	[Register ("UITabBarItem")]
	public class UITabBarItem : UIBarItem
	{
		static readonly string[] SystemTitles = {
			"More", "Favorites", "Featured", "Top Rated", "Recents", "Contacts", "History", "Bookmarks", "Search", "Downloads", "Most Recent", "Most Viewed",
		};

		internal UITabBarButton button;

		public UITabBarItem ()
		{
		}

		public UITabBarItem (UITabBarSystemItem systemItem, nint tag)
		{
			Tag = tag;
			var index = (int) systemItem;
			if (index >= 0 && index < SystemTitles.Length)
				Title = SystemTitles [index];
		}

		protected internal UITabBarItem (IntPtr handle) : base (handle)
		{
		}

		public UIImage SelectedImage { get; set; }

		public string BadgeValue { get; set; }

		internal override UIView ItemView {
			get { return button; }
		}
	}

	[Register ("UINavigationItem")]
	public class UINavigationItem : NSObject
	{
		string title;
		UIView titleView;
		UINavigationItemView titleLabelView;
		UIBarButtonItem[] leftItems = new UIBarButtonItem [0], rightItems = new UIBarButtonItem [0];

		public UINavigationItem ()
		{
		}

		public UINavigationItem (string title)
		{
			this.title = title;
		}

		protected internal UINavigationItem (IntPtr handle) : base (handle)
		{
		}

		internal UINavigationBar Bar { get; set; }

		void Changed ()
		{
			Bar?.LayoutItems ();
		}

		public string Title {
			get { return title; }
			set {
				title = value;
				Changed ();
			}
		}

		public string Prompt { get; set; }

		public UIView TitleView {
			get { return titleView; }
			set {
				titleView = value;
				Changed ();
			}
		}

		public bool HidesBackButton { get; set; }

		public bool LeftItemsSupplementBackButton { get; set; }

		public UIBarButtonItem BackBarButtonItem { get; set; }

		/// <summary>
		/// This property is read-only here, whereas Xamarin.iOS also has a setter. With no items
		/// set it gives an empty array, where Xamarin.iOS gives null. The items change only through
		/// SetLeftBarButtonItems and SetRightBarButtonItems.
		/// </summary>
		public UIBarButtonItem[] LeftBarButtonItems {
			get { return leftItems; }
		}

		public UIBarButtonItem[] RightBarButtonItems {
			get { return rightItems; }
		}

		/// <summary>
		/// The animated flag is ignored here and in every SetItems of these bars: the new items are
		/// laid out at once, whereas UIKit can animate the change.
		/// </summary>
		public void SetLeftBarButtonItems (UIBarButtonItem[] items, bool animated)
		{
			leftItems = (items ?? new UIBarButtonItem [0]).Where (i => i != null).ToArray ();
			Changed ();
		}

		public void SetRightBarButtonItems (UIBarButtonItem[] items, bool animated)
		{
			rightItems = (items ?? new UIBarButtonItem [0]).Where (i => i != null).ToArray ();
			Changed ();
		}

		/// <summary>
		/// The view showing the title in the bar: the title view, else a view for the title text.
		/// </summary>
		internal UIView DisplayedTitleView {
			get {
				if (titleView != null)
					return titleView;
				if (titleLabelView == null)
					titleLabelView = new UINavigationItemView ();
				return titleLabelView;
			}
		}

		[Export ("_titleView")]
		internal UIView ExportedTitleView ()
		{
			return DisplayedTitleView;
		}
	}

	[Register ("UINavigationBar")]
	public class UINavigationBar : UIView
	{
		readonly List<UINavigationItem> items = new List<UINavigationItem> ();
		readonly List<UIView> itemViews = new List<UIView> ();

		public UINavigationBar ()
		{
		}

		protected internal UINavigationBar (IntPtr handle) : base (handle)
		{
		}

		public UIBarStyle BarStyle { get; set; }

		public bool Translucent { get; set; } = true;

		public UIColor BarTintColor { get; set; }

		/// <summary>
		/// This setting is only stored: LayoutItems keeps the title in the bar's single row,
		/// whereas UIKit shows a large title below it.
		/// </summary>
		public bool PrefersLargeTitles { get; set; }

		/// <summary>
		/// These attributes are only stored: LayoutItems measures the title in the bold 17-point
		/// system font whatever font they name, unlike UIKit.
		/// </summary>
		public UIStringAttributes TitleTextAttributes { get; set; }

		/// <summary>
		/// TopItem is internal here, while UIKit's TopItem is public.
		/// </summary>
		internal UINavigationItem TopItem {
			get { return items.LastOrDefault (); }
		}

		public void SetItems (UINavigationItem[] items, bool animated)
		{
			foreach (var item in this.items) {
				if (item.Bar == this)
					item.Bar = null;
			}
			this.items.Clear ();
			if (items != null)
				this.items.AddRange (items.Where (i => i != null));
			foreach (var item in this.items)
				item.Bar = this;
			LayoutItems ();
		}

		internal override void LayoutContent ()
		{
			LayoutItems ();
		}

		/// <summary>
		/// Shows the top item: its left items from the left edge, its right items from the right edge and its
		/// title centred between them.
		/// </summary>
		internal void LayoutItems ()
		{
			var bounds = Bounds;
			var top = TopItem;
			var views = new List<UIView> ();
			var frames = new List<CGRect> ();
			if (top != null) {
				nfloat left = BarMetrics.NavigationMargin;
				foreach (var item in top.LeftBarButtonItems) {
					var width = item.PreferredWidth;
					Place (item.ViewForBar (true), new CGRect (left, 0, width, bounds.Height), views, frames);
					item.Bar = this;
					left += width + BarMetrics.Spacing;
				}
				nfloat right = bounds.Width - BarMetrics.NavigationMargin;
				foreach (var item in top.RightBarButtonItems) {
					var width = item.PreferredWidth;
					right -= width;
					Place (item.ViewForBar (true), new CGRect (right, 0, width, bounds.Height), views, frames);
					item.Bar = this;
					right -= BarMetrics.Spacing;
				}
				var titleView = top.DisplayedTitleView;
				var custom = top.TitleView != null;
				var titleWidth = custom ? titleView.Frame.Width : BarMetrics.TextWidth (top.Title, UIFont.BoldSystemFontOfSize (17));
				var titleHeight = custom && titleView.Frame.Height > 0 ? titleView.Frame.Height : bounds.Height;
				var x = (bounds.Width - titleWidth) / 2;
				x = (nfloat) Math.Max ((double) left, Math.Min ((double) x, (double) (right - titleWidth)));
				Place (titleView, new CGRect (x, (bounds.Height - titleHeight) / 2, titleWidth, titleHeight), views, frames);
			}
			BarMetrics.Install (this, views, itemViews);
			for (int i = 0; i < views.Count; i++)
				views [i].Frame = frames [i];
		}

		static void Place (UIView view, CGRect frame, List<UIView> views, List<CGRect> frames)
		{
			if (view == null)
				return;
			views.Add (view);
			frames.Add (frame);
		}
	}

	[Register ("UIToolbar")]
	public class UIToolbar : UIView
	{
		UIBarButtonItem[] items = new UIBarButtonItem [0];
		readonly List<UIView> itemViews = new List<UIView> ();

		public UIToolbar ()
		{
		}

		protected internal UIToolbar (IntPtr handle) : base (handle)
		{
		}

		public UIBarStyle BarStyle { get; set; }

		public bool Translucent { get; set; } = true;

		public UIColor BarTintColor { get; set; }

		public void SetItems (UIBarButtonItem[] items, bool animated)
		{
			this.items = BarMetrics.Attach (this, this.items, items);
			LayoutItems ();
		}

		internal override void LayoutContent ()
		{
			LayoutItems ();
		}

		/// <summary>
		/// Items go left to right, 8 points apart within 4-point margins; flexible spaces share what the others leave.
		/// </summary>
		internal void LayoutItems ()
		{
			var bounds = Bounds;
			var flexible = items.Count (i => i.IsFlexibleSpace);
			nfloat used = BarMetrics.Margin * 2 + BarMetrics.Spacing * Math.Max (0, items.Length - 1);
			foreach (var item in items) {
				if (!item.IsFlexibleSpace)
					used += item.PreferredWidth;
			}
			var flexibleWidth = flexible == 0 ? 0 : (nfloat) Math.Max (0, (double) (bounds.Width - used) / flexible);
			var views = new List<UIView> ();
			var frames = new List<CGRect> ();
			nfloat x = BarMetrics.Margin;
			foreach (var item in items) {
				var width = item.IsFlexibleSpace ? flexibleWidth : item.PreferredWidth;
				var view = item.ViewForBar (false);
				if (view != null) {
					var height = item.CustomView != null && item.CustomView.Frame.Height > 0 ? item.CustomView.Frame.Height : bounds.Height;
					views.Add (view);
					frames.Add (new CGRect (x, (bounds.Height - height) / 2, width, height));
				}
				x += width + BarMetrics.Spacing;
			}
			BarMetrics.Install (this, views, itemViews);
			for (int i = 0; i < views.Count; i++)
				views [i].Frame = frames [i];
		}

		[Export ("_frameOfBarButtonItem:")]
		internal CGRect FrameOfBarButtonItem (UIBarButtonItem item)
		{
			var view = item?.ItemView;
			return view != null && view.Superview == this ? view.Frame : CGRect.Empty;
		}
	}

	[Register ("UITabBar")]
	public class UITabBar : UIView
	{
		UITabBarItem[] items = new UITabBarItem [0];
		readonly List<UIView> itemViews = new List<UIView> ();

		public UITabBar ()
		{
		}

		protected internal UITabBar (IntPtr handle) : base (handle)
		{
		}

		public UIBarStyle BarStyle { get; set; }

		public bool Translucent { get; set; } = true;

		public UIColor BarTintColor { get; set; }

		public UIColor SelectedImageTintColor { get; set; }

		public UIColor UnselectedItemTintColor { get; set; }

		public UITabBarItemPositioning ItemPositioning { get; set; }

		public UITabBarItem SelectedItem { get; set; }

		public void SetItems (UITabBarItem[] items, bool animated)
		{
			this.items = BarMetrics.Attach (this, this.items, items);
			if (SelectedItem != null && !this.items.Contains (SelectedItem))
				SelectedItem = null;
			LayoutItems ();
		}

		internal override void LayoutContent ()
		{
			LayoutItems ();
		}

		/// <summary>
		/// The items share the bar's width equally.
		/// </summary>
		internal void LayoutItems ()
		{
			var bounds = Bounds;
			var views = new List<UIView> ();
			// ItemPositioning is stored but not used: the items always split the bar's whole width
			// equally, whereas UIKit can centre them at a fixed item width.
			var width = items.Length == 0 ? 0 : bounds.Width / items.Length;
			for (int i = 0; i < items.Length; i++) {
				var item = items [i];
				if (item.button == null)
					item.button = new UITabBarButton ();
				views.Add (item.button);
			}
			BarMetrics.Install (this, views, itemViews);
			for (int i = 0; i < views.Count; i++)
				views [i].Frame = new CGRect (width * i, 1, width, (nfloat) Math.Max (0, (double) bounds.Height - 1));
		}
	}

	[Register ("UISearchBar")]
	public class UISearchBar : UIView
	{
		public UISearchBar ()
		{
		}

		protected internal UISearchBar (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// These settings are only stored: no text field, scope bar or buttons are created as
		/// subviews, unlike UIKit's search bar.
		/// </summary>
		public string Text { get; set; }

		public string Placeholder { get; set; }

		public string Prompt { get; set; }

		public UIBarStyle BarStyle { get; set; }

		public UISearchBarStyle SearchBarStyle { get; set; }

		public bool Translucent { get; set; } = true;

		public UIColor BarTintColor { get; set; }

		public bool ShowsCancelButton { get; set; }

		public bool ShowsBookmarkButton { get; set; }

		public bool ShowsSearchResultsButton { get; set; }

		public bool ShowsScopeBar { get; set; }

		public string[] ScopeButtonTitles { get; set; }
	}
}
