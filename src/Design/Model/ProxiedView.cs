using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// The model of a view (and of the view-like items: bar items, navigation items, table
	/// sections, segments...).
	/// </summary>
	[Serializable]
	public class ProxiedView : ProxiedUiKitObject
	{
		static readonly ProxiedView[] NoSubviews = new ProxiedView [0];

		ProxiedView[] subviews = NoSubviews;
		float placeholderIntrinsicWidth = float.NaN;
		float placeholderIntrinsicHeight = float.NaN;

		public ProxiedView ()
		{
			Constraints = new List<Constraint> ();
		}

		/// <summary>
		/// The child views in document order (never null).
		/// </summary>
		public ProxiedView[] Subviews {
			get { return subviews; }
		}

		/// <summary>
		/// Replaces the child views; each becomes a child of this view. Null entries are dropped.
		/// </summary>
		public void SetSubviews (ProxiedView[] views)
		{
			subviews = views == null ? NoSubviews : views.Where (v => v != null).ToArray ();
			foreach (var view in subviews)
				view.Parent = this;
		}

		/// <summary>
		/// The constraints of the view's &lt;constraints&gt; element (their ParentView is this view).
		/// </summary>
		public List<Constraint> Constraints { get; set; }

		/// <summary>
		/// The frame the constraints give, stored in the constraint update phase for views that some
		/// constraint affects.
		/// </summary>
		public RectangleF ConstrainedFrame { get; set; }

		public RectangleF BaselineFrame { get; set; }

		/// <summary>
		/// What to add to Frame to get back to the frame of the document (insets, content offsets).
		/// </summary>
		public RectangleF DocumentFrameDelta { get; set; }

		public SizeF IntrinsicSize { get; set; }

		public ConstraintTypeFlags[] MissingConstraintTypes { get; set; }

		/// <summary>
		/// The placeholder intrinsic size of the document: -1 on an axis means "infinite" (no
		/// intrinsic metric), NaN that the document gives none for that axis.
		/// </summary>
		public SizeF PlaceholderIntrinsicSize {
			get { return new SizeF (placeholderIntrinsicWidth, placeholderIntrinsicHeight); }
			set {
				placeholderIntrinsicWidth = value.Width;
				placeholderIntrinsicHeight = value.Height;
			}
		}

		public bool HasPlaceholderIntrinsicWidth {
			get { return !float.IsNaN (placeholderIntrinsicWidth); }
		}

		public bool HasPlaceholderIntrinsicHeight {
			get { return !float.IsNaN (placeholderIntrinsicHeight); }
		}

		/// <summary>
		/// The translatesAutoresizingMaskIntoConstraints of the document: the element's attribute,
		/// else true (UIKit's default).
		/// </summary>
		public bool TranslatesAutoresizingMaskIntoConstraints {
			get { return Element.AttributeOrDefault ("translatesAutoresizingMaskIntoConstraints", true); }
		}

		/// <summary>
		/// Set when the layout engine reported a conflict between this view's autoresizing mask and
		/// its constraints.
		/// </summary>
		public bool AutoresizingMaskConflictWithConstraints { get; set; }

		/// <summary>
		/// Whether the renderer may pin the view to its document frame with temporary constraints.
		/// False for views that UIKit places itself (cells, sections, bar items, controller bars)
		/// and for the content view of a table cell.
		/// </summary>
		public virtual bool CanConstrain {
			get { return !(Parent is ProxiedTableViewCell); }
		}

		/// <summary>
		/// Temporary NSLayoutConstraint[] that pin the view's size while rendering.
		/// </summary>
		[field: NonSerialized]
		public object TemporaryConstraints { get; set; }

		/// <summary>
		/// Temporary NSLayoutConstraint[] that pin the view's position in its superview while rendering.
		/// </summary>
		[field: NonSerialized]
		public object TemporarySuperviewConstraints { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (Subviews, Constraints, base.Children); }
		}

		/// <summary>
		/// The &lt;variation key="..."&gt; child of the element for the given size class, or null.
		/// </summary>
		public XElement GetVariation (SizeClass sizeClass)
		{
			if (Element == null || sizeClass == null)
				return null;
			foreach (var variation in Element.Elements ("variation")) {
				SizeClass key;
				if (SizeClass.TryParse ((string) variation.Attribute ("key"), out key) && key == sizeClass)
					return variation;
			}
			return null;
		}

		/// <summary>
		/// The constraints that affect this view: its own (those whose first item is the view itself
		/// or omitted, or whose second item is the view) and those of its ancestor views that name it.
		/// </summary>
		public IEnumerable<Constraint> GetSupportingConstraints ()
		{
			var result = new List<Constraint> ();
			ModelObject owner = this;
			while (owner is ProxiedView) {
				var ownerView = (ProxiedView) owner;
				if (ownerView.Constraints != null) {
					foreach (var constraint in ownerView.Constraints) {
						if (constraint != null && constraint.Affects (ownerView, this))
							result.Add (constraint);
					}
				}
				owner = owner.Parent;
			}
			return result;
		}

		/// <summary>
		/// When the native view's frame differs from the document's, writes it into the element's
		/// &lt;rect key="frame"/&gt; (the variation's, when the current size class has one) and into
		/// Frame, and returns true. A top-level view keeps its document origin.
		/// </summary>
		public bool UpdateFrameFromConstraints ()
		{
			var view = ProxiedObject as UIView;
			if (view == null || Element == null || !CanConstrain)
				return false;

			var target = Element;
			var sizeClass = CurrentSizeClass;
			if (sizeClass != null && sizeClass != SizeClass.Any)
				target = GetVariation (sizeClass) ?? Element;

			// The frame the document gives now: the variation's, else the element's, else the model's.
			var rect = target.ElementByKey ("frame");
			var current = (rect != null ? target : Element).GetRect ("frame") ?? Frame;

			var frame = view.Frame.ToRectangleF ();
			if (!(Parent is ProxiedView))
				frame.Location = current.Location;

			if (SameFrame (frame, current))
				return false;

			if (rect == null) {
				rect = new XElement ("rect", new XAttribute ("key", "frame"));
				target.AddFirst (rect);
			}
			rect.SetAttributeValue ("x", FormatCoordinate (frame.X));
			rect.SetAttributeValue ("y", FormatCoordinate (frame.Y));
			rect.SetAttributeValue ("width", FormatCoordinate (frame.Width));
			rect.SetAttributeValue ("height", FormatCoordinate (frame.Height));
			SetFrame (frame);
			return true;
		}

		/// <summary>
		/// Whether the parser may set translatesAutoresizingMaskIntoConstraints on the native view:
		/// not on the root view of a controller, the content view of a table cell, cells, bar items
		/// or bars owned by a controller, which UIKit lays out itself.
		/// </summary>
		public static bool CanSetTranslatesAutoresizingMaskIntoConstraints (ModelObject parentModel, ProxiedView model)
		{
			if (model == null)
				return false;

			var parent = parentModel ?? model.Parent;
			if (parent is ProxiedViewController || parent is ProxiedTableViewCell)
				return false;

			if (model is ProxiedTableViewCell || model is ProxiedCollectionViewCell || model is ProxiedCollectionReusableView)
				return false;
			if (model is ProxiedBarItem || model is ProxiedNavigationItem || model is ProxiedTableViewSection || model is Segment)
				return false;

			var bar = model as ProxiedBar;
			return bar == null || !bar.IsOwnedByController;
		}

		static bool SameFrame (RectangleF a, RectangleF b)
		{
			const float tolerance = 0.001f;
			return Math.Abs (a.X - b.X) < tolerance && Math.Abs (a.Y - b.Y) < tolerance &&
				Math.Abs (a.Width - b.Width) < tolerance && Math.Abs (a.Height - b.Height) < tolerance;
		}

		/// <summary>
		/// Numbers as the document writes them: invariant culture, zero as "0.0".
		/// </summary>
		static string FormatCoordinate (float value)
		{
			return value == 0 ? "0.0" : value.ToDesignerString ();
		}
	}
}
