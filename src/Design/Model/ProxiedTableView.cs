using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A table view. Its subviews are its sections (static tables) or prototype cells.
	/// </summary>
	[Serializable]
	public class ProxiedTableView : ProxiedView
	{
		bool? isPrototype;

		/// <summary>
		/// True unless the table has static content: the value set, else whether the element's
		/// dataMode is anything but "static".
		/// </summary>
		public bool IsPrototype {
			get { return isPrototype ?? GetElementAttribute ("dataMode") != "static"; }
			set { isPrototype = value; }
		}

		public ProxiedView TableHeaderView { get; set; }

		public ProxiedView TableFooterView { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, TableHeaderView, TableFooterView); }
		}
	}
}
