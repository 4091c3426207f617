using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A table view cell; its only subview is its content view.
	/// </summary>
	[Serializable]
	public class ProxiedTableViewCell : ProxiedView
	{
		/// <summary>
		/// The row height of the document: the element's rowHeight, else -1 (the table's default).
		/// </summary>
		public float RowHeight {
			get { return Element.AttributeOrDefault ("rowHeight", -1f); }
		}

		public override bool CanConstrain {
			get { return false; }
		}
	}
}
