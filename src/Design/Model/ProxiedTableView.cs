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
		/// <summary>
		/// True unless the table has static content: whether the element's dataMode is anything
		/// but "static".
		/// </summary>
		public bool IsPrototype {
			get { return Element.AttributeOrDefault ("dataMode") != "static"; }
		}

		public ProxiedView TableHeaderView { get; set; }

		public ProxiedView TableFooterView { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, TableHeaderView, TableFooterView); }
		}
	}
}
