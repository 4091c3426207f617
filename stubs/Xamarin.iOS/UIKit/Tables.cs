// Stand-in for UIKit's table views and cells (the iOS platform cannot run here): ReloadData stacks the source's cells top to bottom.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public abstract class UITableViewSource : NSObject
	{
		public UITableViewSource ()
		{
		}

		protected internal UITableViewSource (IntPtr handle) : base (handle)
		{
		}

		public virtual nint NumberOfSections (UITableView tableView)
		{
			return 1;
		}

		public abstract nint RowsInSection (UITableView tableview, nint section);

		public abstract UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath);

		public virtual nfloat GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			return tableView.RowHeight;
		}

		public virtual string TitleForHeader (UITableView tableView, nint section)
		{
			return null;
		}

		public virtual string TitleForFooter (UITableView tableView, nint section)
		{
			return null;
		}
	}

	[Register ("UITableView")]
	public class UITableView : UIScrollView
	{
		/// <summary>
		/// What the last reload got from the source for one section, and where it was placed.
		/// </summary>
		sealed class Section
		{
			internal string HeaderTitle, FooterTitle;
			internal UITableViewHeaderFooterView HeaderView, FooterView;
			internal readonly List<UITableViewCell> Cells = new List<UITableViewCell> ();
			internal readonly List<nfloat> Heights = new List<nfloat> ();
			internal readonly List<CGRect> RowRects = new List<CGRect> ();
			internal CGRect Rect;
		}

		readonly UITableViewStyle style;
		readonly List<Section> sections = new List<Section> ();
		UITableViewSource source;
		UIView tableHeaderView, tableFooterView;
		bool loaded;

		public UITableView () : this (CGRect.Empty, UITableViewStyle.Plain)
		{
		}

		public UITableView (CGRect frame, UITableViewStyle style) : base (frame)
		{
			this.style = style;
			SetDefaults ();
		}

		protected internal UITableView (IntPtr handle) : base (handle)
		{
			SetDefaults ();
		}

		void SetDefaults ()
		{
			var grouped = style != UITableViewStyle.Plain;
			SectionHeaderHeight = grouped ? 18 : 28;
			SectionFooterHeight = grouped ? 18 : 28;
		}

		public UITableViewStyle Style {
			get { return style; }
		}

		public UITableViewSource Source {
			get { return source; }
			set {
				source = value;
				loaded = false;
			}
		}

		public nfloat RowHeight { get; set; } = 44;

		public nfloat SectionHeaderHeight { get; set; }

		public nfloat SectionFooterHeight { get; set; }

		public nfloat EstimatedRowHeight { get; set; }

		public UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;

		public UIColor SeparatorColor { get; set; }

		public UIEdgeInsets SeparatorInset { get; set; } = new UIEdgeInsets (0, 15, 0, 0);

		public bool AllowsSelection { get; set; } = true;

		public bool AllowsMultipleSelection { get; set; }

		public bool AllowsSelectionDuringEditing { get; set; }

		public UIView BackgroundView { get; set; }

		public UIView TableHeaderView {
			get { return tableHeaderView; }
			set {
				ReplaceSubview (tableHeaderView, value);
				tableHeaderView = value;
				PlaceContent ();
			}
		}

		public UIView TableFooterView {
			get { return tableFooterView; }
			set {
				ReplaceSubview (tableFooterView, value);
				tableFooterView = value;
				PlaceContent ();
			}
		}

		void ReplaceSubview (UIView old, UIView view)
		{
			if (old != null && old != view && old.Superview == this)
				old.RemoveFromSuperview ();
			if (view != null && view.Superview != this)
				AddSubview (view);
		}

		/// <summary>
		/// Asks the source for its sections, rows, cells, heights and titles, and lays them out.
		/// </summary>
		public void ReloadData ()
		{
			loaded = true;
			var old = sections.ToArray ();
			sections.Clear ();
			var count = source == null ? 0 : (int) source.NumberOfSections (this);
			for (int s = 0; s < count; s++) {
				var section = new Section {
					HeaderTitle = source.TitleForHeader (this, s),
					FooterTitle = source.TitleForFooter (this, s),
				};
				var rows = (int) source.RowsInSection (this, s);
				for (int r = 0; r < rows; r++) {
					var indexPath = NSIndexPath.FromItemSection (r, s);
					// The source is asked for every row's cell and height here, not only for the
					// rows on screen as UIKit does; a null cell is kept and left unplaced, whereas
					// UIKit throws when its data source gives a nil cell.
					section.Cells.Add (source.GetCell (this, indexPath));
					section.Heights.Add (source.GetHeightForRow (this, indexPath));
				}
				// Header and footer views are kept per section index across reloads.
				var previous = s < old.Length ? old [s] : null;
				section.HeaderView = TitleView (section.HeaderTitle, previous?.HeaderView);
				section.FooterView = TitleView (section.FooterTitle, previous?.FooterView);
				sections.Add (section);
			}
			var shown = new HashSet<UIView> (sections.SelectMany (s => s.Cells.Cast<UIView> ().Concat (new UIView [] { s.HeaderView, s.FooterView })).Where (v => v != null));
			foreach (var section in old) {
				foreach (var view in section.Cells.Cast<UIView> ().Concat (new UIView [] { section.HeaderView, section.FooterView })) {
					if (view != null && !shown.Contains (view) && view.Superview == this)
						view.RemoveFromSuperview ();
				}
			}
			foreach (var view in shown) {
				if (view.Superview != this)
					AddSubview (view);
			}
			PlaceContent ();
		}

		static UITableViewHeaderFooterView TitleView (string title, UITableViewHeaderFooterView previous)
		{
			if (title == null)
				return null;
			var view = previous ?? new UITableViewHeaderFooterView ();
			view.TextLabel.Text = title;
			return view;
		}

		nfloat HeaderHeight (Section section)
		{
			if (section.HeaderTitle != null)
				return (nfloat) Math.Max ((double) SectionHeaderHeight, style == UITableViewStyle.Plain ? 22 : 38);
			return style == UITableViewStyle.Plain ? 0 : SectionHeaderHeight;
		}

		nfloat FooterHeight (Section section)
		{
			if (section.FooterTitle != null)
				return (nfloat) Math.Max ((double) SectionFooterHeight, style == UITableViewStyle.Plain ? 22 : 38);
			return style == UITableViewStyle.Plain ? 0 : SectionFooterHeight;
		}

		internal override void LayoutContent ()
		{
			base.LayoutContent ();
			PlaceContent ();
		}

		/// <summary>
		/// A source never loaded is asked for its content at the first layout, as on the device.
		/// </summary>
		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			if (!loaded && source != null)
				ReloadData ();
		}

		/// <summary>
		/// Table header, then each section (header, rows, footer), then table footer, from the top at the table's width.
		/// </summary>
		void PlaceContent ()
		{
			var width = Bounds.Width;
			nfloat y = 0;
			if (tableHeaderView != null) {
				var frame = tableHeaderView.Frame;
				tableHeaderView.Frame = new CGRect (0, 0, width, frame.Height);
				y += frame.Height;
			}
			foreach (var section in sections) {
				var top = y;
				var headerHeight = HeaderHeight (section);
				if (section.HeaderView != null)
					section.HeaderView.Frame = new CGRect (0, y, width, headerHeight);
				y += headerHeight;
				section.RowRects.Clear ();
				for (int r = 0; r < section.Cells.Count; r++) {
					var rect = new CGRect (0, y, width, section.Heights [r]);
					section.RowRects.Add (rect);
					if (section.Cells [r] != null)
						section.Cells [r].Frame = rect;
					y += section.Heights [r];
				}
				var footerHeight = FooterHeight (section);
				if (section.FooterView != null)
					section.FooterView.Frame = new CGRect (0, y, width, footerHeight);
				y += footerHeight;
				section.Rect = new CGRect (0, top, width, y - top);
			}
			if (tableFooterView != null) {
				var frame = tableFooterView.Frame;
				tableFooterView.Frame = new CGRect (0, y, width, frame.Height);
				y += frame.Height;
			}
			ContentSize = new CGSize (width, y);
		}

		public CGRect RectForSection (nint section)
		{
			return section >= 0 && section < sections.Count ? sections [(int) section].Rect : CGRect.Empty;
		}

		public CGRect RectForRowAtIndexPath (NSIndexPath indexPath)
		{
			if (indexPath == null || indexPath.Section < 0 || indexPath.Section >= sections.Count)
				return CGRect.Empty;
			var rows = sections [indexPath.Section].RowRects;
			return indexPath.Row >= 0 && indexPath.Row < rows.Count ? rows [indexPath.Row] : CGRect.Empty;
		}

		public UITableViewHeaderFooterView GetHeaderView (nint section)
		{
			// The view is returned for any loaded section, wherever it lies; UIKit gives nil for a
			// section that is not on screen.
			return section >= 0 && section < sections.Count ? sections [(int) section].HeaderView : null;
		}

		public UITableViewHeaderFooterView GetFooterView (nint section)
		{
			return section >= 0 && section < sections.Count ? sections [(int) section].FooterView : null;
		}
	}

	[Register ("UITableViewCell")]
	public class UITableViewCell : UIView
	{
		UITableViewCellStyle style;
		UIView contentView;
		UILabel textLabel, detailTextLabel;
		UIImageView imageView;
		bool hidesAccessoryWhenEditing = true;

		public UITableViewCell () : this (UITableViewCellStyle.Default, (string) null)
		{
		}

		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier) : base (new CGRect (0, 0, 320, 44))
		{
			this.style = style;
			ReuseIdentifier = reuseIdentifier;
			CreateContentView ();
		}

		protected internal UITableViewCell (IntPtr handle) : base (handle)
		{
			CreateContentView ();
			Frame = new CGRect (0, 0, 320, 44);
		}

		void CreateContentView ()
		{
			contentView = new UITableViewCellContentView { Frame = Bounds };
			AddSubview (contentView);
		}

		/// <summary>
		/// initWithFrame:reuseIdentifier: on an allocated cell: the default style, at the given frame (the standard
		/// row when the frame is empty).
		/// </summary>
		[Export ("initWithFrame:reuseIdentifier:")]
		internal UITableViewCell InitWithFrameReuseIdentifier (CGRect frame, string reuseIdentifier)
		{
			style = UITableViewCellStyle.Default;
			ReuseIdentifier = reuseIdentifier;
			Frame = frame.Width > 0 && frame.Height > 0 ? frame : new CGRect (frame.X, frame.Y, 320, 44);
			return this;
		}

		[Export ("style")]
		internal int ExportedStyle ()
		{
			return (int) style;
		}

		[Export ("hidesAccessoryWhenEditing")]
		internal bool ExportedHidesAccessoryWhenEditing ()
		{
			return hidesAccessoryWhenEditing;
		}

		[Export ("setHidesAccessoryWhenEditing:")]
		internal void ExportedSetHidesAccessoryWhenEditing (bool value)
		{
			hidesAccessoryWhenEditing = value;
		}

		public string ReuseIdentifier { get; private set; }

		public UIView ContentView {
			get { return contentView; }
		}

		/// <summary>
		/// Every style has a text label; it is made on first use and shown in the content view.
		/// </summary>
		public UILabel TextLabel {
			get {
				if (textLabel == null)
					textLabel = AddLabel (new CGRect (15, 0, (nfloat) Math.Max (0, (double) Bounds.Width - 30), Bounds.Height));
				return textLabel;
			}
		}

		/// <summary>
		/// Only the value and subtitle styles have a detail label.
		/// </summary>
		public UILabel DetailTextLabel {
			get {
				if (detailTextLabel == null && style != UITableViewCellStyle.Default)
					detailTextLabel = AddLabel (new CGRect (Bounds.Width / 2, 0, (nfloat) Math.Max (0, (double) Bounds.Width / 2 - 15), Bounds.Height));
				return detailTextLabel;
			}
		}

		/// <summary>
		/// Every style but Value2 has an image view.
		/// </summary>
		public UIImageView ImageView {
			get {
				if (imageView == null && style != UITableViewCellStyle.Value2) {
					imageView = new UIImageView ();
					contentView.AddSubview (imageView);
				}
				return imageView;
			}
		}

		UILabel AddLabel (CGRect frame)
		{
			var label = new UILabel { Frame = frame };
			contentView.AddSubview (label);
			return label;
		}

		internal override void LayoutContent ()
		{
			// Only the content view follows the cell's size: the labels and image view keep their
			// first frames, and no accessory is drawn or given room, whereas UIKit lays these out
			// on each pass and narrows the content view for an accessory.
			if (contentView != null)
				contentView.Frame = Bounds;
		}

		public UITableViewCellAccessory Accessory { get; set; }

		public UITableViewCellAccessory EditingAccessory { get; set; }

		public UITableViewCellSelectionStyle SelectionStyle { get; set; } = UITableViewCellSelectionStyle.Blue;

		public nint IndentationLevel { get; set; }

		public nfloat IndentationWidth { get; set; } = 10;

		public bool ShouldIndentWhileEditing { get; set; } = true;

		public bool ShowsReorderControl { get; set; }

		public UIEdgeInsets SeparatorInset { get; set; } = new UIEdgeInsets (0, 15, 0, 0);

		public UIView BackgroundView { get; set; }

		public UIView SelectedBackgroundView { get; set; }
	}

	[Register ("UITableViewCellContentView")]
	internal class UITableViewCellContentView : UIView
	{
	}

	[Register ("UITableViewHeaderFooterView")]
	public class UITableViewHeaderFooterView : UIView
	{
		UILabel textLabel;
		readonly UIView contentView = new UIView ();

		public UITableViewHeaderFooterView ()
		{
			AddSubview (contentView);
		}

		protected internal UITableViewHeaderFooterView (IntPtr handle) : base (handle)
		{
			AddSubview (contentView);
		}

		public UILabel TextLabel {
			get {
				if (textLabel == null) {
					textLabel = new UILabel { Frame = new CGRect (15, 0, (nfloat) Math.Max (0, (double) Bounds.Width - 30), Bounds.Height) };
					contentView.AddSubview (textLabel);
				}
				return textLabel;
			}
		}

		internal override void LayoutContent ()
		{
			var bounds = Bounds;
			contentView.Frame = bounds;
			if (textLabel != null)
				textLabel.Frame = new CGRect (15, 0, (nfloat) Math.Max (0, (double) bounds.Width - 30), bounds.Height);
		}
	}
}
