// Stand-in for UIKit's collection views and the flow layout (the iOS platform cannot run here): cells flow in lines, as given.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public static class UICollectionElementKindSectionKey
	{
		static NSString header, footer;

		public static NSString Header {
			get { return header ?? (header = new NSString ("UICollectionElementKindSectionHeader")); }
		}

		public static NSString Footer {
			get { return footer ?? (footer = new NSString ("UICollectionElementKindSectionFooter")); }
		}

		internal static NSString ForSection (UICollectionElementKindSection kind)
		{
			return kind == UICollectionElementKindSection.Header ? Header : Footer;
		}
	}

	[Register ("UICollectionViewLayoutAttributes")]
	public class UICollectionViewLayoutAttributes : NSObject
	{
		public UICollectionViewLayoutAttributes ()
		{
		}

		protected internal UICollectionViewLayoutAttributes (IntPtr handle) : base (handle)
		{
		}

		public CGRect Frame { get; set; }
	}

	[Register ("UICollectionViewLayout")]
	public class UICollectionViewLayout : NSObject
	{
		public UICollectionViewLayout ()
		{
		}

		protected internal UICollectionViewLayout (IntPtr handle) : base (handle)
		{
		}

		public UICollectionView CollectionView { get; internal set; }

		public virtual void PrepareLayout ()
		{
		}

		public virtual CGSize CollectionViewContentSize {
			get { return CGSize.Empty; }
		}

		public virtual UICollectionViewLayoutAttributes LayoutAttributesForItem (NSIndexPath indexPath)
		{
			return null;
		}

		public virtual UICollectionViewLayoutAttributes LayoutAttributesForSupplementaryView (NSString kind, NSIndexPath indexPath)
		{
			return null;
		}
	}

	[Register ("UICollectionViewFlowLayout")]
	public class UICollectionViewFlowLayout : UICollectionViewLayout
	{
		/// <summary>
		/// The frames of one section, computed from the collection view's content.
		/// </summary>
		sealed class Section
		{
			internal CGRect Header, Footer;
			internal readonly List<CGRect> Items = new List<CGRect> ();
		}

		readonly List<Section> sections = new List<Section> ();
		CGSize contentSize;

		public UICollectionViewFlowLayout ()
		{
		}

		protected internal UICollectionViewFlowLayout (IntPtr handle) : base (handle)
		{
		}

		public CGSize ItemSize { get; set; } = new CGSize (50, 50);

		/// <summary>
		/// Stored only: nothing in this layout reads it, so cells never size themselves. In UIKit a
		/// nonzero estimated item size turns on self-sizing cells.
		/// </summary>
		public CGSize EstimatedItemSize { get; set; }

		public nfloat MinimumLineSpacing { get; set; } = 10;

		public nfloat MinimumInteritemSpacing { get; set; } = 10;

		public CGSize HeaderReferenceSize { get; set; }

		public CGSize FooterReferenceSize { get; set; }

		public UIEdgeInsets SectionInset { get; set; }

		public UICollectionViewScrollDirection ScrollDirection { get; set; }

		public override CGSize CollectionViewContentSize {
			get {
				PrepareLayout ();
				return contentSize;
			}
		}

		/// <summary>
		/// Each section: its header across the view, then its items in lines (rows when scrolling vertically,
		/// columns when horizontally) within the section inset, then its footer.
		/// </summary>
		public override void PrepareLayout ()
		{
			sections.Clear ();
			contentSize = CGSize.Empty;
			var view = CollectionView;
			if (view == null)
				return;
			var vertical = ScrollDirection == UICollectionViewScrollDirection.Vertical;
			var bounds = view.Bounds;
			// Along: the scrolling direction; across: the direction lines fill.
			var acrossExtent = vertical ? bounds.Width : bounds.Height;
			var inset = SectionInset;
			var insetAcrossStart = vertical ? inset.Left : inset.Top;
			var insetAcrossEnd = vertical ? inset.Right : inset.Bottom;
			var insetAlongStart = vertical ? inset.Top : inset.Left;
			var insetAlongEnd = vertical ? inset.Bottom : inset.Right;
			var flowDelegate = view.WeakDelegate as UICollectionViewDelegateFlowLayout;
			nfloat along = 0;
			var sectionCount = view.NumberOfSections ();
			for (nint s = 0; s < sectionCount; s++) {
				var section = new Section ();
				var headerAlong = vertical ? HeaderReferenceSize.Height : HeaderReferenceSize.Width;
				section.Header = Rect (vertical, along, 0, headerAlong, acrossExtent);
				along += headerAlong + insetAlongStart;
				nfloat across = insetAcrossStart, lineAlong = 0;
				var lineHasItems = false;
				var items = view.NumberOfItemsInSection (s);
				for (nint i = 0; i < items; i++) {
					var indexPath = NSIndexPath.FromItemSection (i, s);
					var size = flowDelegate != null ? flowDelegate.GetSizeForItem (view, this, indexPath) : ItemSize;
					var itemAlong = vertical ? size.Height : size.Width;
					var itemAcross = vertical ? size.Width : size.Height;
					if (lineHasItems && across + itemAcross > acrossExtent - insetAcrossEnd) {
						along += lineAlong + MinimumLineSpacing;
						across = insetAcrossStart;
						lineAlong = 0;
					}
					section.Items.Add (Rect (vertical, along, across, itemAlong, itemAcross));
					// Each item starts exactly the minimum interitem spacing after the previous
					// one, so all leftover space collects at the end of the line. UIKit's flow
					// layout instead spreads that space between the items of a full line.
					across += itemAcross + MinimumInteritemSpacing;
					lineAlong = (nfloat) Math.Max ((double) lineAlong, (double) itemAlong);
					lineHasItems = true;
				}
				along += lineAlong + insetAlongEnd;
				var footerAlong = vertical ? FooterReferenceSize.Height : FooterReferenceSize.Width;
				section.Footer = Rect (vertical, along, 0, footerAlong, acrossExtent);
				along += footerAlong;
				sections.Add (section);
			}
			contentSize = vertical ? new CGSize (bounds.Width, along) : new CGSize (along, bounds.Height);
		}

		static CGRect Rect (bool vertical, nfloat along, nfloat across, nfloat alongSize, nfloat acrossSize)
		{
			return vertical ? new CGRect (across, along, acrossSize, alongSize) : new CGRect (along, across, alongSize, acrossSize);
		}

		public override UICollectionViewLayoutAttributes LayoutAttributesForItem (NSIndexPath indexPath)
		{
			PrepareLayout ();
			var frame = CGRect.Empty;
			if (indexPath != null && indexPath.Section >= 0 && indexPath.Section < sections.Count) {
				var items = sections [indexPath.Section].Items;
				if (indexPath.Item >= 0 && indexPath.Item < items.Count)
					frame = items [indexPath.Item];
			}
			return new UICollectionViewLayoutAttributes { Frame = frame };
		}

		public override UICollectionViewLayoutAttributes LayoutAttributesForSupplementaryView (NSString kind, NSIndexPath indexPath)
		{
			PrepareLayout ();
			var frame = CGRect.Empty;
			if (indexPath != null && indexPath.Section >= 0 && indexPath.Section < sections.Count) {
				var section = sections [indexPath.Section];
				frame = kind == UICollectionElementKindSectionKey.Header ? section.Header : kind == UICollectionElementKindSectionKey.Footer ? section.Footer : CGRect.Empty;
			}
			return new UICollectionViewLayoutAttributes { Frame = frame };
		}
	}

	public abstract class UICollectionViewDataSource : NSObject
	{
		public UICollectionViewDataSource ()
		{
		}

		protected internal UICollectionViewDataSource (IntPtr handle) : base (handle)
		{
		}

		public virtual nint NumberOfSections (UICollectionView collectionView)
		{
			return 1;
		}

		public abstract nint GetItemsCount (UICollectionView collectionView, nint section);

		public abstract UICollectionViewCell GetCell (UICollectionView collectionView, NSIndexPath indexPath);

		public virtual UICollectionReusableView GetViewForSupplementaryElement (UICollectionView collectionView, NSString elementKind, NSIndexPath indexPath)
		{
			return null;
		}
	}

	public class UICollectionViewDelegate : NSObject
	{
		public UICollectionViewDelegate ()
		{
		}

		protected internal UICollectionViewDelegate (IntPtr handle) : base (handle)
		{
		}
	}

	public class UICollectionViewDelegateFlowLayout : UICollectionViewDelegate
	{
		public UICollectionViewDelegateFlowLayout ()
		{
		}

		protected internal UICollectionViewDelegateFlowLayout (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Without an answer of its own the delegate gives the flow layout's item size.
		/// </summary>
		public virtual CGSize GetSizeForItem (UICollectionView collectionView, UICollectionViewLayout layout, NSIndexPath indexPath)
		{
			return (layout as UICollectionViewFlowLayout)?.ItemSize ?? CGSize.Empty;
		}
	}

	[Register ("UICollectionReusableView")]
	public class UICollectionReusableView : UIView
	{
		public UICollectionReusableView ()
		{
		}

		protected internal UICollectionReusableView (IntPtr handle) : base (handle)
		{
		}

		public NSString ReuseIdentifier { get; internal set; }

		/// <summary>
		/// The queue a dequeued view goes back to when a reload frees it.
		/// </summary>
		internal string ReuseKey { get; set; }
	}

	[Register ("UICollectionViewCell")]
	public class UICollectionViewCell : UICollectionReusableView
	{
		UIView contentView;

		public UICollectionViewCell ()
		{
			CreateContentView ();
		}

		protected internal UICollectionViewCell (IntPtr handle) : base (handle)
		{
			CreateContentView ();
		}

		void CreateContentView ()
		{
			contentView = new UIView (Bounds);
			AddSubview (contentView);
		}

		public UIView ContentView {
			get { return contentView; }
		}

		/// <summary>
		/// BackgroundView and SelectedBackgroundView are only stored here; the cell never adds
		/// either as a subview. UIKit places a cell's background view behind its content view.
		/// </summary>
		public UIView BackgroundView { get; set; }

		public UIView SelectedBackgroundView { get; set; }

		internal override void LayoutContent ()
		{
			if (contentView != null)
				contentView.Frame = Bounds;
		}
	}

	[Register ("UICollectionView")]
	public class UICollectionView : UIScrollView
	{
		readonly Dictionary<string, Type> cellClasses = new Dictionary<string, Type> ();
		readonly Dictionary<string, Type> supplementaryClasses = new Dictionary<string, Type> ();
		readonly Dictionary<string, Queue<UICollectionReusableView>> reusable = new Dictionary<string, Queue<UICollectionReusableView>> ();
		readonly List<Tuple<UICollectionReusableView, Func<UICollectionViewLayoutAttributes>>> shown = new List<Tuple<UICollectionReusableView, Func<UICollectionViewLayoutAttributes>>> ();
		UICollectionViewLayout layout;
		UICollectionViewDataSource dataSource;
		/// <summary>
		/// Held as a strong reference here, unlike UIKit, where the collection view keeps its
		/// delegate weakly.
		/// </summary>
		NSObject weakDelegate;
		UIView backgroundView;
		bool loaded;

		public UICollectionView (CGRect frame, UICollectionViewLayout layout) : base (frame)
		{
			CollectionViewLayout = layout;
		}

		protected internal UICollectionView (IntPtr handle) : base (handle)
		{
			CollectionViewLayout = new UICollectionViewFlowLayout ();
		}

		public UICollectionViewLayout CollectionViewLayout {
			get { return layout; }
			set {
				if (value == null)
					throw new ArgumentNullException (nameof (value));
				if (layout != null && layout.CollectionView == this)
					layout.CollectionView = null;
				layout = value;
				layout.CollectionView = this;
				SetNeedsLayout ();
			}
		}

		public UICollectionViewDataSource DataSource {
			get { return dataSource; }
			set {
				dataSource = value;
				loaded = false;
				SetNeedsLayout ();
			}
		}

		public NSObject WeakDelegate {
			get { return weakDelegate; }
			set {
				weakDelegate = value;
				SetNeedsLayout ();
			}
		}

		public UIView BackgroundView {
			get { return backgroundView; }
			set {
				if (backgroundView != null && backgroundView.Superview == this)
					backgroundView.RemoveFromSuperview ();
				backgroundView = value;
				if (value != null) {
					InsertSubview (value, 0);
					value.Frame = Bounds;
				}
			}
		}

		static string Key (NSString kind, NSString reuseIdentifier)
		{
			return kind + "\n" + reuseIdentifier;
		}

		public void RegisterClassForCell (Type cellType, NSString reuseIdentifier)
		{
			if (reuseIdentifier == null)
				throw new ArgumentNullException (nameof (reuseIdentifier));
			cellClasses [reuseIdentifier.ToString ()] = cellType;
		}

		public void RegisterClassForSupplementaryView (Type cellType, NSString kind, NSString reuseIdentifier)
		{
			if (kind == null || reuseIdentifier == null)
				throw new ArgumentNullException (kind == null ? nameof (kind) : nameof (reuseIdentifier));
			supplementaryClasses [Key (kind, reuseIdentifier)] = cellType;
		}

		public void RegisterClassForSupplementaryView (Type cellType, UICollectionElementKindSection section, NSString reuseIdentifier)
		{
			RegisterClassForSupplementaryView (cellType, UICollectionElementKindSectionKey.ForSection (section), reuseIdentifier);
		}

		/// <summary>
		/// A view freed by an earlier reload, else a new one of the class registered for the identifier (as on the
		/// device, an identifier never registered is an error).
		/// </summary>
		public UICollectionReusableView DequeueReusableCell (NSString reuseIdentifier, NSIndexPath indexPath)
		{
			Type type;
			if (reuseIdentifier == null || !cellClasses.TryGetValue (reuseIdentifier.ToString (), out type))
				throw new InvalidOperationException (string.Format ("Unable to dequeue a cell with identifier {0} - a class must be registered for the identifier.", reuseIdentifier));
			return Dequeue ("\n" + reuseIdentifier, type, reuseIdentifier, indexPath);
		}

		public UICollectionReusableView DequeueReusableSupplementaryView (NSString kind, NSString reuseIdentifier, NSIndexPath indexPath)
		{
			Type type;
			var key = Key (kind, reuseIdentifier);
			if (kind == null || reuseIdentifier == null || !supplementaryClasses.TryGetValue (key, out type))
				throw new InvalidOperationException (string.Format ("Unable to dequeue a view of kind {0} with identifier {1} - a class must be registered for the kind and identifier.", kind, reuseIdentifier));
			return Dequeue (key, type, reuseIdentifier, indexPath);
		}

		public UICollectionReusableView DequeueReusableSupplementaryView (UICollectionElementKindSection kind, NSString reuseIdentifier, NSIndexPath indexPath)
		{
			return DequeueReusableSupplementaryView (UICollectionElementKindSectionKey.ForSection (kind), reuseIdentifier, indexPath);
		}

		UICollectionReusableView Dequeue (string key, Type type, NSString reuseIdentifier, NSIndexPath indexPath)
		{
			Queue<UICollectionReusableView> queue;
			UICollectionReusableView view;
			if (reusable.TryGetValue (key, out queue) && queue.Count > 0) {
				view = queue.Dequeue ();
			} else {
				view = (UICollectionReusableView) Instantiate (type);
				view.ReuseKey = key;
			}
			view.ReuseIdentifier = reuseIdentifier;
			return view;
		}

		/// <summary>
		/// A registered class with a parameterless constructor is made with it; one with only the handle constructor
		/// (a user class) is allocated by the runtime and wrapped.
		/// </summary>
		static NSObject Instantiate (Type type)
		{
			var ctor = type.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
				return (NSObject) ctor.Invoke (null);
			var handle = Messaging.SendClassIntPtr (type, "alloc", IntPtr.Zero);
			return (NSObject) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { handle }, null);
		}

		public nint NumberOfSections ()
		{
			return dataSource == null ? 0 : dataSource.NumberOfSections (this);
		}

		public nint NumberOfItemsInSection (nint section)
		{
			return dataSource == null ? 0 : dataSource.GetItemsCount (this, section);
		}

		public UICollectionViewLayoutAttributes GetLayoutAttributesForItem (NSIndexPath indexPath)
		{
			return layout.LayoutAttributesForItem (indexPath);
		}

		public UICollectionViewLayoutAttributes GetLayoutAttributesForSupplementaryElement (NSString elementKind, NSIndexPath indexPath)
		{
			return layout.LayoutAttributesForSupplementaryView (elementKind, indexPath);
		}

		/// <summary>
		/// At the first layout after the data changed, asks the data source for every cell and every header and
		/// footer the layout gives a size; then places them all where the layout says.
		/// </summary>
		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			if (backgroundView != null)
				backgroundView.Frame = Bounds;
			if (!loaded)
				LoadContent ();
			foreach (var view in shown)
				view.Item1.Frame = view.Item2 ().Frame;
			ContentSize = layout.CollectionViewContentSize;
		}

		void LoadContent ()
		{
			loaded = true;
			foreach (var view in shown) {
				if (view.Item1.Superview == this)
					view.Item1.RemoveFromSuperview ();
				Queue<UICollectionReusableView> queue;
				var key = view.Item1.ReuseKey;
				if (key == null)
					continue;
				if (!reusable.TryGetValue (key, out queue))
					reusable [key] = queue = new Queue<UICollectionReusableView> ();
				queue.Enqueue (view.Item1);
			}
			shown.Clear ();
			if (dataSource == null)
				return;
			layout.PrepareLayout ();
			var sections = NumberOfSections ();
			for (nint s = 0; s < sections; s++) {
				var sectionPath = NSIndexPath.FromItemSection (0, s);
				AddSupplementary (UICollectionElementKindSectionKey.Header, sectionPath);
				var items = NumberOfItemsInSection (s);
				// Every item of every section is requested and added as a subview, not only those
				// in the visible rectangle as UIKit does. Views go back to the reuse queues only
				// on a reload, never while scrolling.
				for (nint i = 0; i < items; i++) {
					var indexPath = NSIndexPath.FromItemSection (i, s);
					var cell = dataSource.GetCell (this, indexPath);
					if (cell != null)
						Show (cell, () => layout.LayoutAttributesForItem (indexPath));
				}
				AddSupplementary (UICollectionElementKindSectionKey.Footer, sectionPath);
			}
		}

		void AddSupplementary (NSString kind, NSIndexPath indexPath)
		{
			var attributes = layout.LayoutAttributesForSupplementaryView (kind, indexPath);
			if (attributes == null || attributes.Frame.Width <= 0 || attributes.Frame.Height <= 0)
				return;
			var view = dataSource.GetViewForSupplementaryElement (this, kind, indexPath);
			if (view != null)
				Show (view, () => layout.LayoutAttributesForSupplementaryView (kind, indexPath));
		}

		void Show (UICollectionReusableView view, Func<UICollectionViewLayoutAttributes> attributes)
		{
			shown.Add (Tuple.Create (view, attributes));
			if (view.Superview != this)
				AddSubview (view);
		}
	}
}
