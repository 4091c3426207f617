using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A collection view. Its subviews are its cells, in the order of the &lt;cells&gt; element.
	/// </summary>
	[Serializable]
	public class ProxiedCollectionView : ProxiedView
	{
		/// <summary>
		/// The cells among the subviews, in order.
		/// </summary>
		public ProxiedCollectionViewCell[] Cells {
			get { return Subviews.OfType<ProxiedCollectionViewCell> ().ToArray (); }
		}

		/// <summary>
		/// The sectionHeaderView.
		/// </summary>
		public ProxiedCollectionReusableView HeaderView { get; set; }

		/// <summary>
		/// The sectionFooterView.
		/// </summary>
		public ProxiedCollectionReusableView FooterView { get; set; }

		public ProxiedView BackgroundView { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, HeaderView, FooterView, BackgroundView); }
		}
	}

	[Serializable]
	public class ProxiedCollectionViewCell : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}

	[Serializable]
	public class ProxiedCollectionReusableView : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}
}
