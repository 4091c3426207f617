// Stand-in for UIKit's UIResponder and UIView (the iOS platform cannot run here): plain behaviour, frames stay where they are put.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("UIResponder")]
	public class UIResponder : NSObject
	{
		public UIResponder ()
		{
		}

		protected internal UIResponder (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIView")]
	public partial class UIView : UIResponder
	{
		CGRect frame;
		CGPoint boundsOrigin;
		UIView superview;
		readonly List<UIView> subviews = new List<UIView> ();
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		CALayer layer;
		bool needsLayout = true;
		bool opaque = true;
		UIColor backgroundColor;
		float huggingHorizontal = 250, huggingVertical = 250, compressionHorizontal = 750, compressionVertical = 750;
		NSObject[] layoutVariables;

		public UIView ()
		{
			CreateLayer ();
		}

		public UIView (CGRect frame)
		{
			CreateLayer ();
			this.frame = frame;
		}

		protected internal UIView (IntPtr handle) : base (handle)
		{
			CreateLayer ();
		}

		void CreateLayer ()
		{
			layer = new CALayer (this);
		}

		public static nfloat NoIntrinsicMetric {
			get { return -1; }
		}

		public CALayer Layer {
			get { return layer; }
		}

		#region Geometry

		/// <summary>
		/// Frame and Bounds are not passed to Layer in this stub, unlike UIKit, where a view's
		/// geometry is its layer's.
		/// </summary>
		public virtual CGRect Frame {
			get { return frame; }
			set {
				var resized = frame.Width != value.Width || frame.Height != value.Height;
				frame = value;
				if (resized)
					SizeChanged ();
			}
		}

		public virtual CGRect Bounds {
			get { return new CGRect (boundsOrigin, frame.Size); }
			set {
				boundsOrigin = value.Location;
				// The size changes around the centre, as on the device.
				var center = Center;
				Frame = new CGRect (center.X - value.Width / 2, center.Y - value.Height / 2, value.Width, value.Height);
			}
		}

		public virtual CGPoint Center {
			get { return new CGPoint (frame.X + frame.Width / 2, frame.Y + frame.Height / 2); }
		}

		void SizeChanged ()
		{
			needsLayout = true;
			LayoutContent ();
		}

		/// <summary>
		/// Views that own their content (bars, tables, containers) place it again when their size changes.
		/// </summary>
		internal virtual void LayoutContent ()
		{
		}

		public CGRect AlignmentRectForFrame (CGRect frame)
		{
			return frame;
		}

		#endregion

		#region Hierarchy

		public UIView Superview {
			get { return superview; }
		}

		public UIView[] Subviews {
			get { return subviews.ToArray (); }
		}

		public void AddSubview (UIView view)
		{
			InsertSubview (view, subviews.Count + (view != null && view.superview == this ? -1 : 0));
		}

		public void AddSubviews (params UIView[] views)
		{
			if (views == null)
				return;
			foreach (var view in views)
				AddSubview (view);
		}

		public void InsertSubview (UIView view, nint atIndex)
		{
			// A null view is ignored, as the native call does.
			if (view == null)
				return;
			for (var ancestor = this; ancestor != null; ancestor = ancestor.superview) {
				if (ancestor == view)
					throw new InvalidOperationException ("Can't add a view to itself or to one of its subviews.");
			}
			if (view.superview != null)
				view.Detach (view.superview == this);
			var index = (int) Math.Max (0, Math.Min ((long) atIndex, subviews.Count));
			subviews.Insert (index, view);
			view.superview = this;
			view.needsLayout = true;
			needsLayout = true;
		}

		public void InsertSubviewBelow (UIView view, UIView siblingSubview)
		{
			var index = siblingSubview == null ? -1 : subviews.IndexOf (siblingSubview);
			if (index < 0) {
				AddSubview (view);
				return;
			}
			if (view != null && view.superview == this && subviews.IndexOf (view) < index)
				index--;
			InsertSubview (view, index);
		}

		public void BringSubviewToFront (UIView view)
		{
			if (view != null && view.superview == this)
				AddSubview (view);
		}

		public void RemoveFromSuperview ()
		{
			if (superview != null)
				Detach (false);
		}

		/// <summary>
		/// Takes the view out of its superview. Unless it is only moving within the same superview, the
		/// constraints that ancestors hold on it or on its subviews go with it, as on the device.
		/// </summary>
		void Detach (bool staysInSuperview)
		{
			var parent = superview;
			parent.subviews.Remove (this);
			superview = null;
			parent.needsLayout = true;
			if (staysInSuperview)
				return;
			var removed = new HashSet<IntPtr> (SelfAndDescendants ().Select (v => v.Handle));
			for (var ancestor = parent; ancestor != null; ancestor = ancestor.superview) {
				foreach (var c in ancestor.constraints.ToArray ()) {
					if (c.InvolvesAny (removed))
						ancestor.RemoveConstraint (c);
				}
			}
		}

		internal IEnumerable<UIView> SelfAndDescendants ()
		{
			yield return this;
			foreach (var subview in subviews.ToArray ()) {
				foreach (var v in subview.SelfAndDescendants ())
					yield return v;
			}
		}

		#endregion

		#region Appearance

		/// <summary>
		/// Hidden, Alpha, Opaque, BackgroundColor and ClipsToBounds stay on the view here; in UIKit
		/// they are the layer's hidden, opacity, opaque, backgroundColor and masksToBounds.
		/// </summary>
		public bool Hidden { get; set; }

		public nfloat Alpha { get; set; } = 1;

		public virtual bool Opaque {
			get { return opaque; }
			set { opaque = value; }
		}

		public virtual UIColor BackgroundColor {
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}

		/// <summary>
		/// Null until set in this stub, unlike UIKit, where an unset tint colour comes from the
		/// superview, or the system tint at the root.
		/// </summary>
		public virtual UIColor TintColor { get; set; }

		public bool ClipsToBounds { get; set; }

		public bool ClearsContextBeforeDrawing { get; set; } = true;

		public UIViewContentMode ContentMode { get; set; }

		public nint Tag { get; set; }

		public bool UserInteractionEnabled { get; set; } = true;

		public bool MultipleTouchEnabled { get; set; }

		public bool ExclusiveTouch { get; set; }

		public UISemanticContentAttribute SemanticContentAttribute { get; set; }

		public virtual void Draw (CGRect rect)
		{
		}

		#endregion

		#region Layout

		public bool AutosizesSubviews { get; set; } = true;

		public UIViewAutoresizing AutoresizingMask { get; set; }

		public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;

		public UIEdgeInsets LayoutMargins { get; set; } = new UIEdgeInsets (8, 8, 8, 8);

		public bool PreservesSuperviewLayoutMargins { get; set; }

		public bool InsetsLayoutMarginsFromSafeArea { get; set; } = true;

		public void SetNeedsLayout ()
		{
			needsLayout = true;
		}

		/// <summary>
		/// Runs LayoutSubviews on this view and its subviews where a layout is pending; plain views move nothing.
		/// </summary>
		public void LayoutIfNeeded ()
		{
			if (needsLayout) {
				needsLayout = false;
				LayoutSubviews ();
			}
			foreach (var subview in subviews.ToArray ())
				subview.LayoutIfNeeded ();
		}

		public virtual void LayoutSubviews ()
		{
		}

		public virtual CGSize IntrinsicContentSize {
			get { return Messaging.SendCGSize (this, "intrinsicContentSize"); }
		}

		/// <summary>
		/// The unswizzled intrinsicContentSize: no view of the stand-in has an intrinsic size.
		/// </summary>
		internal CGSize DefaultIntrinsicContentSize ()
		{
			return new CGSize (NoIntrinsicMetric, NoIntrinsicMetric);
		}

		public void InvalidateIntrinsicContentSize ()
		{
			needsLayout = true;
			if (superview != null)
				superview.needsLayout = true;
		}

		public void SetContentHuggingPriority (float priority, UILayoutConstraintAxis axis)
		{
			if (axis == UILayoutConstraintAxis.Horizontal)
				huggingHorizontal = priority;
			else
				huggingVertical = priority;
		}

		public void SetContentCompressionResistancePriority (float priority, UILayoutConstraintAxis axis)
		{
			if (axis == UILayoutConstraintAxis.Horizontal)
				compressionHorizontal = priority;
			else
				compressionVertical = priority;
		}

		public virtual UIView ViewForBaselineLayout {
			get { return this; }
		}

		public virtual UIView ViewForFirstBaselineLayout {
			get { return this; }
		}

		#endregion

		#region Constraints

		/// <summary>
		/// No check here that the constraint's items lie in this view's subtree, unlike UIKit,
		/// which throws when they do not.
		/// </summary>
		public void AddConstraint (NSLayoutConstraint constraint)
		{
			if (constraint == null || constraints.Contains (constraint))
				return;
			if (constraint.Host != null)
				constraint.Host.RemoveConstraint (constraint);
			NSLayoutConstraint.ReportConflict (this, constraint);
			constraints.Add (constraint);
			constraint.Host = this;
			needsLayout = true;
		}

		public void AddConstraints (NSLayoutConstraint[] constraints)
		{
			if (constraints == null)
				return;
			foreach (var c in constraints)
				AddConstraint (c);
		}

		public void RemoveConstraint (NSLayoutConstraint constraint)
		{
			if (constraint == null || !constraints.Remove (constraint))
				return;
			constraint.Host = null;
			needsLayout = true;
		}

		public void RemoveConstraints (NSLayoutConstraint[] constraints)
		{
			if (constraints == null)
				return;
			foreach (var c in constraints)
				RemoveConstraint (c);
		}

		internal IEnumerable<NSLayoutConstraint> ActiveConstraintsInHierarchy ()
		{
			var root = this;
			while (root.superview != null)
				root = root.superview;
			return root.SelfAndDescendants ().SelectMany (v => v.constraints.ToArray ());
		}

		/// <summary>
		/// The layout engine finds no ambiguous variable: the stand-in solves nothing, so nothing is left undetermined.
		/// </summary>
		[Export ("_layoutVariablesWithAmbiguousValue")]
		internal NSArray LayoutVariablesWithAmbiguousValue ()
		{
			return NSArray.FromNSObjects ();
		}

		[Export ("nsli_minXVariable")]
		internal NSObject MinXVariable ()
		{
			return LayoutVariable (0);
		}

		[Export ("nsli_minYVariable")]
		internal NSObject MinYVariable ()
		{
			return LayoutVariable (1);
		}

		[Export ("nsli_boundsWidthVariable")]
		internal NSObject BoundsWidthVariable ()
		{
			return LayoutVariable (2);
		}

		[Export ("nsli_boundsHeightVariable")]
		internal NSObject BoundsHeightVariable ()
		{
			return LayoutVariable (3);
		}

		NSObject LayoutVariable (int index)
		{
			if (layoutVariables == null)
				layoutVariables = new NSObject [] { new NSISVariable (), new NSISVariable (), new NSISVariable (), new NSISVariable () };
			return layoutVariables [index];
		}

		#endregion

	}

	/// <summary>
	/// A variable of the layout engine (one per edge or size of a view).
	/// </summary>
	[Register ("NSISVariable")]
	internal class NSISVariable : NSObject
	{
	}
}
