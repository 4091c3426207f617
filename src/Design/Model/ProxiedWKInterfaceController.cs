using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A WatchKit interface controller: its interface items are its subviews.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceController : ProxiedViewController
	{
		static readonly ProxiedView[] NoSubviews = new ProxiedView [0];

		ProxiedView[] subviews = NoSubviews;

		/// <summary>
		/// The interface items in document order (never null).
		/// </summary>
		public ProxiedView[] Subviews {
			get { return subviews; }
		}

		/// <summary>
		/// Replaces the interface items; each becomes a child of this controller. Null entries are dropped.
		/// </summary>
		public void SetSubviews (ProxiedView[] views)
		{
			subviews = views == null ? NoSubviews : views.Where (v => v != null).ToArray ();
			foreach (var view in subviews)
				view.Parent = this;
		}

		/// <summary>
		/// The native UIScrollView the interface is laid out in, if any.
		/// </summary>
		[field: NonSerialized]
		public object NativeScrollView { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (Subviews, base.Children); }
		}
	}
}
