using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A navigation item: its bar button items and title view.
	/// </summary>
	[Serializable]
	public class ProxiedNavigationItem : ProxiedView
	{
		public ProxiedNavigationItem ()
		{
			LeftBarButtonItems = new List<ProxiedBarButtonItem> ();
			RightBarButtonItems = new List<ProxiedBarButtonItem> ();
		}

		/// <summary>
		/// The leftBarButtonItem, or the items of leftBarButtonItems.
		/// </summary>
		public List<ProxiedBarButtonItem> LeftBarButtonItems { get; set; }

		/// <summary>
		/// The rightBarButtonItem, or the items of rightBarButtonItems.
		/// </summary>
		public List<ProxiedBarButtonItem> RightBarButtonItems { get; set; }

		public ProxiedView TitleView { get; set; }

		public override bool CanConstrain {
			get { return false; }
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, LeftBarButtonItems, RightBarButtonItems, TitleView); }
		}
	}
}
