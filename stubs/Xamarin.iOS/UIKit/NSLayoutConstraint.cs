// Stand-in for UIKit's NSLayoutConstraint (the iOS platform cannot run here): kept as given, one conflict rule, no solving.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("NSLayoutConstraint")]
	public class NSLayoutConstraint : NSObject
	{
		const float RequiredPriority = 1000;
		static NSObject engine;

		INativeObject firstItem, secondItem;
		float priority = RequiredPriority;

		public NSLayoutConstraint ()
		{
		}

		protected internal NSLayoutConstraint (IntPtr handle) : base (handle)
		{
		}

		public static NSLayoutConstraint Create (INativeObject view1, NSLayoutAttribute attribute1, NSLayoutRelation relation, INativeObject view2, NSLayoutAttribute attribute2, nfloat multiplier, nfloat constant)
		{
			if (view1 == null)
				throw new ArgumentNullException (nameof (view1));
			if (view2 == null && attribute2 != NSLayoutAttribute.NoAttribute)
				throw new ArgumentException ("A constraint with a second attribute needs a second item.", nameof (view2));
			return new NSLayoutConstraint {
				firstItem = view1,
				FirstAttribute = attribute1,
				Relation = relation,
				secondItem = view2,
				SecondAttribute = attribute2,
				Multiplier = multiplier,
				Constant = constant,
			};
		}

		/// <summary>
		/// The very object given to Create; an item that is only a native object (a layout-guide wrapper)
		/// is answered by the object owning its handle.
		/// </summary>
		public NSObject FirstItem {
			get { return AsNSObject (firstItem); }
		}

		public NSObject SecondItem {
			get { return AsNSObject (secondItem); }
		}

		static NSObject AsNSObject (INativeObject item)
		{
			return item == null ? null : item as NSObject ?? Runtime.GetNSObject (item.Handle);
		}

		public NSLayoutAttribute FirstAttribute { get; private set; }

		public NSLayoutAttribute SecondAttribute { get; private set; }

		public NSLayoutRelation Relation { get; private set; }

		public nfloat Multiplier { get; private set; }

		public nfloat Constant { get; set; }

		public float Priority {
			get { return priority; }
			set { priority = value; }
		}

		/// <summary>
		/// The view the constraint is installed on; a constraint is active while it has one.
		/// </summary>
		internal UIView Host { get; set; }

		internal bool InvolvesAny (HashSet<IntPtr> handles)
		{
			return (firstItem != null && handles.Contains (firstItem.Handle)) || (secondItem != null && handles.Contains (secondItem.Handle));
		}

		static bool SameItem (INativeObject a, INativeObject b)
		{
			if (ReferenceEquals (a, b))
				return true;
			return a != null && b != null && a.Handle == b.Handle;
		}

		/// <summary>
		/// Two required equalities that fix the same attribute of the same item (against nothing, or the same
		/// attribute of the same second item, with the same multiplier) to different constants exclude each other.
		/// </summary>
		bool ExcludesMutually (NSLayoutConstraint other)
		{
			if (priority < RequiredPriority || other.priority < RequiredPriority)
				return false;
			if (Relation != NSLayoutRelation.Equal || other.Relation != NSLayoutRelation.Equal)
				return false;
			if (FirstAttribute != other.FirstAttribute || !SameItem (firstItem, other.firstItem))
				return false;
			if (SecondAttribute != other.SecondAttribute || !SameItem (secondItem, other.secondItem))
				return false;
			if (Multiplier != other.Multiplier)
				return false;
			return Math.Abs ((double) (Constant - other.Constant)) > 0.001;
		}

		/// <summary>
		/// Called before a constraint is installed on a view: when an active constraint already excludes it, the
		/// engine reports the later one to the view through engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:.
		/// </summary>
		internal static void ReportConflict (UIView view, NSLayoutConstraint added)
		{
			var existing = view.ActiveConstraintsInHierarchy ().FirstOrDefault (c => c != added && c.ExcludesMutually (added));
			if (existing == null)
				return;
			if (engine == null)
				engine = new NSISEngine ();
			var both = NSArray.FromNSObjects (existing, added);
			Messaging.SendVoid3 (view, "engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:", engine.Handle, added.Handle, both.Handle);
			GC.KeepAlive (both);
		}
	}

	/// <summary>
	/// The layout engine named in conflict reports.
	/// </summary>
	[Register ("NSISEngine")]
	internal class NSISEngine : NSObject
	{
	}
}
