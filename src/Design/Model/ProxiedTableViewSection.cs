using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A section of a static table view; its subviews are its cells. The type is also what the
	/// type system creates for a &lt;tableViewSection&gt; element.
	/// </summary>
	[Serializable]
	public class ProxiedTableViewSection : ProxiedView
	{
		public string HeaderTitle { get; set; }

		public string FooterTitle { get; set; }

		/// <summary>
		/// The native header view the table made for the section.
		/// </summary>
		[field: NonSerialized]
		public object ProxiedHeaderView { get; set; }

		/// <summary>
		/// The native footer view the table made for the section.
		/// </summary>
		[field: NonSerialized]
		public object ProxiedFooterView { get; set; }

		public override bool CanConstrain {
			get { return false; }
		}
	}
}
