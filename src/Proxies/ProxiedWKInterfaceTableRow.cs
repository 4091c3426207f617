using System;
using System.Collections.Generic;

namespace MonoTouch.Design.Proxies
{
	/// <summary>
	/// The model of a row of a WatchKit interface table: its root group holds the row's items.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceTableRow : ProxiedView
	{
		ProxiedWKInterfaceGroup group;

		/// <summary>
		/// The row's root group (key "rootItem"); it becomes a child of the row.
		/// </summary>
		public ProxiedWKInterfaceGroup Group {
			get { return group; }
			set {
				group = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, Group); }
		}
	}
}
