using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// The model of a &lt;constraint&gt;; ProxiedObject is its NSLayoutConstraint.
	/// </summary>
	[Serializable]
	public class Constraint : ProxiedUiKitObject
	{
		public Constraint ()
		{
			Multiplier = 1;
			Priority = 1000;
		}

		/// <summary>
		/// The id of the first item; null when the document omits it (then it is the view that holds
		/// the constraint).
		/// </summary>
		public string FirstItem { get; set; }

		/// <summary>
		/// The id of the second item; null for a constant width or height.
		/// </summary>
		public string SecondItem { get; set; }

		public LayoutAttribute FirstAttribute { get; set; }

		public LayoutAttribute SecondAttribute { get; set; }

		public LayoutRelation Relation { get; set; }

		public float Multiplier { get; set; }

		public float Constant { get; set; }

		public float Priority { get; set; }

		/// <summary>
		/// The view whose &lt;constraints&gt; element holds this constraint: the parent when it is a view.
		/// </summary>
		public ProxiedView ParentView {
			get { return Parent as ProxiedView; }
		}

		/// <summary>
		/// Set when the layout engine broke this constraint as part of a conflict.
		/// </summary>
		public bool IsConflicting { get; set; }

		/// <summary>
		/// Whether some installed constraint of the view or of its ancestor views affects the view.
		/// </summary>
		public static bool HasConstraintsAffecting (ProxiedView view)
		{
			if (view == null)
				return false;
			return view.GetSupportingConstraints ().Any (c => c.Installed);
		}

		/// <summary>
		/// Whether this constraint, held by owner, has view as one of its items.
		/// </summary>
		internal bool Affects (ProxiedView owner, ProxiedView view)
		{
			if (FirstItem == null && owner == view)
				return true;
			if (string.IsNullOrEmpty (view.Id))
				return false;
			return FirstItem == view.Id || SecondItem == view.Id;
		}
	}
}
