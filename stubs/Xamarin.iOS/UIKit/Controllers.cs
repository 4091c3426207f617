// Stand-in for UIKit's view controllers (the iOS platform cannot run here): containers that place their children's views.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public interface IUILayoutSupport : INativeObject, IDisposable
	{
		nfloat Length { get; }
	}

	/// <summary>
	/// A controller's top or bottom layout guide: its length is what the status bar and the enclosing bars cover.
	/// </summary>
	[Register ("_UILayoutGuide")]
	internal class UILayoutGuide : NSObject, IUILayoutSupport
	{
		readonly UIViewController controller;
		readonly bool top;

		internal UILayoutGuide (UIViewController controller, bool top)
		{
			this.controller = controller;
			this.top = top;
		}

		public nfloat Length {
			get { return controller.LayoutGuideLength (top); }
		}
	}

	[Register ("UIViewController")]
	public class UIViewController : UIResponder
	{
		UIView view;
		bool loadingView;
		UIViewController parent;
		readonly List<UIViewController> children = new List<UIViewController> ();
		UINavigationItem navigationItem;
		UITabBarItem tabBarItem;
		UIBarButtonItem[] toolbarItems;
		UILayoutGuide topLayoutGuide, bottomLayoutGuide;
		string title;

		public UIViewController ()
		{
		}

		protected internal UIViewController (IntPtr handle) : base (handle)
		{
		}

		#region View

		/// <summary>
		/// Reading the view of a controller that has none sends loadView (through the method table, so a
		/// swizzled loadView runs), then ViewDidLoad.
		/// </summary>
		public virtual UIView View {
			get {
				if (view == null && !loadingView) {
					loadingView = true;
					try {
						Messaging.SendVoid (this, "loadView");
					} finally {
						loadingView = false;
					}
					if (view != null)
						ViewDidLoad ();
				}
				return view;
			}
			set { view = value; }
		}

		public bool IsViewLoaded {
			get { return view != null; }
		}

		/// <summary>
		/// The unswizzled loadView.
		/// </summary>
		internal void DefaultLoadView ()
		{
			LoadView ();
		}

		public virtual void LoadView ()
		{
			View = CreateDefaultView ();
		}

		/// <summary>
		/// A plain view of the screen's size; containers make their own.
		/// </summary>
		internal virtual UIView CreateDefaultView ()
		{
			return new UIView (UIScreen.MainScreen.Bounds);
		}

		public virtual void ViewDidLoad ()
		{
		}

		/// <summary>
		/// Containers place their children's views and their bars in their view.
		/// </summary>
		internal virtual void LayoutContainer (UIView container)
		{
		}

		internal void RefreshContainer ()
		{
			if (view != null)
				LayoutContainer (view);
		}

		internal UIView CreateContainerView ()
		{
			var container = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			LayoutContainer (container);
			return container;
		}

		/// <summary>
		/// Shows the given child's view in the container with the given frame, below the container's bars.
		/// </summary>
		internal static void Show (UIView container, UIViewController child, CGRect frame, UIView below)
		{
			var childView = child.View;
			if (childView == null)
				return;
			if (childView.Superview != container) {
				if (below != null && below.Superview == container)
					container.InsertSubviewBelow (childView, below);
				else
					container.AddSubview (childView);
			}
			childView.Frame = frame;
		}

		internal static void Hide (UIView container, UIViewController child)
		{
			if (child.IsViewLoaded && child.view.Superview == container)
				child.view.RemoveFromSuperview ();
		}

		#endregion

		#region Hierarchy

		public UIViewController[] ChildViewControllers {
			get { return children.ToArray (); }
		}

		internal List<UIViewController> Children {
			get { return children; }
		}

		public virtual void AddChildViewController (UIViewController childController)
		{
			if (childController == null || childController.parent == this)
				return;
			childController.RemoveFromParentViewController ();
			// UIKit's addChildViewController also sends willMoveToParentViewController to the
			// child; this stub sends no message to the child.
			children.Add (childController);
			childController.parent = this;
		}

		public virtual void RemoveFromParentViewController ()
		{
			var oldParent = parent;
			if (oldParent == null)
				return;
			oldParent.children.Remove (this);
			parent = null;
			// The stub takes the child's view out of the old parent's view itself and sends no
			// didMoveToParentViewController. UIKit's removeFromParentViewController does send that
			// message with null, but leaves the view in place for the caller to remove.
			if (oldParent.IsViewLoaded)
				Hide (oldParent.view, this);
		}

		T Ancestor<T> () where T : UIViewController
		{
			for (var p = parent; p != null; p = p.parent) {
				if (p is T)
					return (T) p;
			}
			return null;
		}

		public UINavigationController NavigationController {
			get { return Ancestor<UINavigationController> (); }
		}

		public UITabBarController TabBarController {
			get { return Ancestor<UITabBarController> (); }
		}

		#endregion

		#region Items

		public virtual string Title {
			get { return title; }
			set {
				title = value;
				if (navigationItem != null)
					navigationItem.Title = value;
				if (tabBarItem != null)
					tabBarItem.Title = value;
			}
		}

		public UINavigationItem NavigationItem {
			get {
				if (navigationItem == null)
					navigationItem = new UINavigationItem (title);
				return navigationItem;
			}
		}

		public UITabBarItem TabBarItem {
			get {
				if (tabBarItem == null)
					tabBarItem = new UITabBarItem { Title = title };
				return tabBarItem;
			}
			set {
				tabBarItem = value;
				(parent as UITabBarController)?.RefreshTabBar ();
			}
		}

		public UIBarButtonItem[] ToolbarItems {
			get { return toolbarItems; }
			set {
				toolbarItems = value;
				var navigationController = parent as UINavigationController;
				if (navigationController != null && navigationController.TopViewController == this)
					navigationController.RefreshBars ();
			}
		}

		#endregion

		#region Layout guides

		public IUILayoutSupport TopLayoutGuide {
			get {
				if (topLayoutGuide == null)
					topLayoutGuide = new UILayoutGuide (this, true);
				return topLayoutGuide;
			}
		}

		public IUILayoutSupport BottomLayoutGuide {
			get {
				if (bottomLayoutGuide == null)
					bottomLayoutGuide = new UILayoutGuide (this, false);
				return bottomLayoutGuide;
			}
		}

		/// <summary>
		/// Top: the status bar, plus a visible navigation bar. Bottom: a tab bar, else a visible toolbar.
		/// </summary>
		internal nfloat LayoutGuideLength (bool top)
		{
			var navigationController = this as UINavigationController ?? NavigationController;
			if (top) {
				var length = UIApplication.SharedApplication.StatusBarFrame.Height;
				if (navigationController != null && !navigationController.NavigationBarHidden)
					length += navigationController.NavigationBar.Frame.Height;
				return length;
			}
			var tabBarController = this as UITabBarController ?? TabBarController;
			if (tabBarController != null && !tabBarController.TabBar.Hidden)
				return tabBarController.TabBar.Frame.Height;
			if (navigationController != null && !navigationController.ToolbarHidden)
				return navigationController.Toolbar.Frame.Height;
			return 0;
		}

		#endregion

		#region Presentation properties

		public UIRectEdge EdgesForExtendedLayout { get; set; } = UIRectEdge.All;

		public bool ExtendedLayoutIncludesOpaqueBars { get; set; }

		public bool AutomaticallyAdjustsScrollViewInsets { get; set; } = true;

		public bool HidesBottomBarWhenPushed { get; set; }

		public bool DefinesPresentationContext { get; set; }

		public bool ProvidesPresentationContextTransitionStyle { get; set; }

		public UIModalTransitionStyle ModalTransitionStyle { get; set; }

		public UIModalPresentationStyle ModalPresentationStyle { get; set; }

		public CGSize PreferredContentSize { get; set; }

		public CGSize ContentSizeForViewInPopover { get; set; }

		#endregion
	}

	/// <summary>
	/// The view of a container controller: it asks its controller to place the children when its size changes.
	/// </summary>
	[Register ("UILayoutContainerView")]
	internal class UILayoutContainerView : UIView
	{
		readonly UIViewController owner;

		internal UILayoutContainerView (UIViewController owner, CGRect frame) : base (frame)
		{
			this.owner = owner;
		}

		internal override void LayoutContent ()
		{
			owner.LayoutContainer (this);
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			owner.LayoutContainer (this);
		}
	}

	[Register ("UINavigationController")]
	public class UINavigationController : UIViewController
	{
		const float BarHeight = 44;

		readonly UINavigationBar navigationBar = new UINavigationBar ();
		readonly UIToolbar toolbar = new UIToolbar ();
		bool navigationBarHidden, toolbarHidden = true;

		public UINavigationController ()
		{
		}

		public UINavigationController (UIViewController rootViewController)
		{
			PushViewController (rootViewController, false);
		}

		protected internal UINavigationController (IntPtr handle) : base (handle)
		{
		}

		public UINavigationBar NavigationBar {
			get { return navigationBar; }
		}

		public UIToolbar Toolbar {
			get { return toolbar; }
		}

		public bool NavigationBarHidden {
			get { return navigationBarHidden; }
			set {
				navigationBarHidden = value;
				RefreshContainer ();
			}
		}

		public bool ToolbarHidden {
			get { return toolbarHidden; }
			set {
				toolbarHidden = value;
				RefreshContainer ();
			}
		}

		internal UIViewController TopViewController {
			get { return Children.LastOrDefault (); }
		}

		public virtual void PushViewController (UIViewController viewController, bool animated)
		{
			if (viewController == null)
				throw new ArgumentNullException (nameof (viewController));
			// The animated flag is ignored: the pushed controller becomes the top one and is
			// placed at once, with no transition.
			AddChildViewController (viewController);
		}

		public override void AddChildViewController (UIViewController childController)
		{
			base.AddChildViewController (childController);
			RefreshBars ();
		}

		/// <summary>
		/// The bar shows every controller's navigation item (the top one last) and the toolbar the top controller's items.
		/// </summary>
		internal void RefreshBars ()
		{
			navigationBar.SetItems (Children.Select (c => c.NavigationItem).ToArray (), false);
			toolbar.SetItems (TopViewController?.ToolbarItems ?? new UIBarButtonItem [0], false);
			RefreshContainer ();
		}

		internal override UIView CreateDefaultView ()
		{
			return CreateContainerView ();
		}

		internal override void LayoutContainer (UIView container)
		{
			var bounds = container.Bounds;
			var top = TopViewController;
			foreach (var child in Children) {
				if (child != top)
					Hide (container, child);
			}
			if (navigationBar.Superview != container)
				container.AddSubview (navigationBar);
			if (toolbar.Superview != container)
				container.AddSubview (toolbar);
			navigationBar.Hidden = navigationBarHidden;
			toolbar.Hidden = toolbarHidden;
			navigationBar.Frame = new CGRect (0, StatusBarOffset, bounds.Width, BarHeight);
			toolbar.Frame = new CGRect (0, bounds.Height - BarHeight, bounds.Width, BarHeight);
			if (top != null)
				Show (container, top, bounds, navigationBar);
		}

		static nfloat StatusBarOffset {
			get { return UIApplication.SharedApplication.StatusBarFrame.Height; }
		}
	}

	[Register ("UITabBarController")]
	public class UITabBarController : UIViewController
	{
		const float BarHeight = 49;

		readonly UITabBar tabBar = new UITabBar ();

		public UITabBarController ()
		{
		}

		protected internal UITabBarController (IntPtr handle) : base (handle)
		{
		}

		public UITabBar TabBar {
			get { return tabBar; }
		}

		/// <summary>
		/// A child added to a tab bar controller becomes one more tab.
		/// </summary>
		public override void AddChildViewController (UIViewController childController)
		{
			base.AddChildViewController (childController);
			RefreshTabBar ();
		}

		/// <summary>
		/// The first tab is shown.
		/// </summary>
		UIViewController SelectedViewController {
			// Nothing in this stub changes the selection, so the first child always stays on
			// screen. UIKit lets the user or the code select any tab.
			get { return Children.FirstOrDefault (); }
		}

		internal void RefreshTabBar ()
		{
			var items = Children.Select (c => c.TabBarItem).ToArray ();
			tabBar.SetItems (items, false);
			var selected = SelectedViewController;
			tabBar.SelectedItem = selected?.TabBarItem;
			RefreshContainer ();
		}

		internal override UIView CreateDefaultView ()
		{
			return CreateContainerView ();
		}

		internal override void LayoutContainer (UIView container)
		{
			var bounds = container.Bounds;
			var selected = SelectedViewController;
			foreach (var child in Children) {
				if (child != selected)
					Hide (container, child);
			}
			if (tabBar.Superview != container)
				container.AddSubview (tabBar);
			tabBar.Frame = new CGRect (0, bounds.Height - BarHeight, bounds.Width, BarHeight);
			if (selected != null)
				Show (container, selected, bounds, tabBar);
		}
	}

	[Register ("UISplitViewController")]
	public class UISplitViewController : UIViewController
	{
		const float PrimaryWidth = 320;

		UISplitViewControllerDisplayMode preferredDisplayMode;

		public UISplitViewController ()
		{
		}

		protected internal UISplitViewController (IntPtr handle) : base (handle)
		{
		}

		public UIViewController[] ViewControllers {
			get { return ChildViewControllers; }
			set {
				foreach (var child in Children.ToArray ())
					child.RemoveFromParentViewController ();
				if (value != null) {
					foreach (var child in value)
						AddChildViewController (child);
				}
				RefreshContainer ();
			}
		}

		public UISplitViewControllerDisplayMode PreferredDisplayMode {
			get { return preferredDisplayMode; }
			set {
				preferredDisplayMode = value;
				RefreshContainer ();
			}
		}

		public bool PresentsWithGesture { get; set; } = true;

		internal override UIView CreateDefaultView ()
		{
			return CreateContainerView ();
		}

		internal override void LayoutContainer (UIView container)
		{
			var bounds = container.Bounds;
			var primary = Children.Count > 0 ? Children [0] : null;
			var secondary = Children.Count > 1 ? Children [1] : null;
			var mode = preferredDisplayMode != UISplitViewControllerDisplayMode.Automatic ? preferredDisplayMode
				: bounds.Width >= 2 * PrimaryWidth ? UISplitViewControllerDisplayMode.AllVisible : UISplitViewControllerDisplayMode.PrimaryHidden;
			var primaryFrame = new CGRect (0, 0, (nfloat) Math.Min (PrimaryWidth, (double) bounds.Width), bounds.Height);
			if (secondary == null) {
				if (primary != null)
					Show (container, primary, bounds, null);
				return;
			}
			switch (mode) {
			case UISplitViewControllerDisplayMode.AllVisible:
				Show (container, secondary, new CGRect (primaryFrame.Width + 1, 0, bounds.Width - primaryFrame.Width - 1, bounds.Height), null);
				Show (container, primary, primaryFrame, null);
				break;
			case UISplitViewControllerDisplayMode.PrimaryOverlay:
				Show (container, secondary, bounds, null);
				Show (container, primary, primaryFrame, null);
				container.BringSubviewToFront (primary.View);
				break;
			default:
				if (primary != null)
					Hide (container, primary);
				Show (container, secondary, bounds, null);
				break;
			}
		}
	}

	[Register ("UIPageViewController")]
	public class UIPageViewController : UIViewController
	{
		UIPageViewControllerSpineLocation spineLocation;
		UIPageViewControllerNavigationOrientation navigationOrientation;

		public UIPageViewController (UIPageViewControllerTransitionStyle style, UIPageViewControllerNavigationOrientation navigationOrientation, UIPageViewControllerSpineLocation spineLocation)
		{
			this.navigationOrientation = navigationOrientation;
			// Only the page curl has a spine; a scrolling controller has none.
			this.spineLocation = style == UIPageViewControllerTransitionStyle.PageCurl ? spineLocation : UIPageViewControllerSpineLocation.None;
		}

		protected internal UIPageViewController (IntPtr handle) : base (handle)
		{
			spineLocation = UIPageViewControllerSpineLocation.Min;
		}

		public UIPageViewControllerSpineLocation SpineLocation {
			get { return spineLocation; }
		}

		public bool DoubleSided { get; set; }

		public UIPageViewControllerDelegate Delegate { get; set; }

		/// <summary>
		/// Shows the given pages: two for a spine in the middle, one otherwise (as on the device, another count is refused).
		/// </summary>
		public void SetViewControllers (UIViewController[] viewControllers, UIPageViewControllerNavigationDirection direction, bool animated, UICompletionHandler completionHandler)
		{
			// DoubleSided is not counted. UIKit also asks for two controllers, a front and a back
			// page, for a double-sided page curl with the spine at the minimum or maximum edge.
			var expected = spineLocation == UIPageViewControllerSpineLocation.Mid ? 2 : 1;
			if (viewControllers == null || viewControllers.Length != expected)
				throw new ArgumentException (string.Format ("The number of view controllers provided ({0}) doesn't match the number required ({1}) for the requested spine location.", viewControllers?.Length ?? 0, expected));
			foreach (var child in Children.ToArray ())
				child.RemoveFromParentViewController ();
			foreach (var child in viewControllers)
				AddChildViewController (child);
			RefreshContainer ();
			completionHandler?.Invoke (true);
		}

		internal override UIView CreateDefaultView ()
		{
			return CreateContainerView ();
		}

		internal override void LayoutContainer (UIView container)
		{
			var bounds = container.Bounds;
			var pages = Children;
			if (pages.Count == 1) {
				Show (container, pages [0], bounds, null);
			} else if (pages.Count == 2) {
				var horizontal = navigationOrientation == UIPageViewControllerNavigationOrientation.Horizontal;
				var half = horizontal ? new CGSize (bounds.Width / 2, bounds.Height) : new CGSize (bounds.Width, bounds.Height / 2);
				Show (container, pages [0], new CGRect (CGPoint.Empty, half), null);
				Show (container, pages [1], new CGRect (horizontal ? new CGPoint (half.Width, 0) : new CGPoint (0, half.Height), half), null);
			}
		}
	}

	[Register ("UIPageViewControllerDelegate")]
	public class UIPageViewControllerDelegate : NSObject
	{
		public UIPageViewControllerDelegate ()
		{
		}

		protected internal UIPageViewControllerDelegate (IntPtr handle) : base (handle)
		{
		}

		public virtual UIPageViewControllerSpineLocation GetSpineLocation (UIPageViewController pageViewController, UIInterfaceOrientation orientation)
		{
			return pageViewController.SpineLocation;
		}
	}

	[Register ("UITableViewController")]
	public class UITableViewController : UIViewController
	{
		public UITableViewController ()
		{
		}

		protected internal UITableViewController (IntPtr handle) : base (handle)
		{
		}

		public bool ClearsSelectionOnViewWillAppear { get; set; } = true;

		internal override UIView CreateDefaultView ()
		{
			return new UITableView (UIScreen.MainScreen.Bounds, UITableViewStyle.Plain);
		}
	}

	[Register ("UICollectionViewController")]
	public class UICollectionViewController : UIViewController
	{
		readonly UICollectionViewLayout layout;

		public UICollectionViewController (UICollectionViewLayout layout)
		{
			this.layout = layout;
		}

		protected internal UICollectionViewController (IntPtr handle) : base (handle)
		{
		}

		public bool ClearsSelectionOnViewWillAppear { get; set; } = true;

		internal override UIView CreateDefaultView ()
		{
			return new UICollectionView (UIScreen.MainScreen.Bounds, layout ?? new UICollectionViewFlowLayout ());
		}
	}

	[Register ("UISearchController")]
	public class UISearchController : UIViewController
	{
		public UISearchController ()
		{
		}

		protected internal UISearchController (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UISearchDisplayController")]
	public class UISearchDisplayController : NSObject
	{
		public UISearchDisplayController ()
		{
		}

		protected internal UISearchDisplayController (IntPtr handle) : base (handle)
		{
		}
	}
}
