using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A table view cell; its only subview is its content view.
	/// </summary>
	[Serializable]
	public class ProxiedTableViewCell : ProxiedView
	{
		float? rowHeight;

		/// <summary>
		/// The row height of the document: the value set, else the element's rowHeight, else -1
		/// (the table's default).
		/// </summary>
		public float RowHeight {
			get { return rowHeight ?? GetElementFloat ("rowHeight", -1); }
			set { rowHeight = value; }
		}

		public override bool CanConstrain {
			get { return false; }
		}
	}
}
