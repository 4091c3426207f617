using System;
using System.Collections.Generic;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// The model of a view controller.
	/// </summary>
	[Serializable]
	public class ProxiedViewController : ProxiedUiKitObject
	{
		/// <summary>
		/// The controller's root view (key "view"), if the document gives one.
		/// </summary>
		public ProxiedView View { get; set; }

		public ProxiedNavigationItem NavigationItem { get; set; }

		/// <summary>
		/// The tab bar item (key "tabBarItem").
		/// </summary>
		public ProxiedView TabBarItem { get; set; }

		/// <summary>
		/// The items of &lt;toolbarItems&gt;, or null.
		/// </summary>
		public ToolbarItems ToolbarItems { get; set; }

		/// <summary>
		/// The top and bottom layout guides of &lt;layoutGuides&gt;, or null.
		/// </summary>
		public LayoutGuides LayoutGuides { get; set; }

		/// <summary>
		/// The status bar's frame while rendering; empty when the metrics show no status bar.
		/// </summary>
		public RectangleF StatusBarFrame { get; set; }

		/// <summary>
		/// The frame of the bar at the top of the controller: the frame of its navigation item when
		/// it has been measured, else empty.
		/// </summary>
		public virtual RectangleF TopBarFrame {
			get { return NavigationItem != null ? NavigationItem.Frame : RectangleF.Empty; }
		}

		/// <summary>
		/// The frame of the bar at the bottom of the controller: empty unless a subclass has a bar there.
		/// </summary>
		public virtual RectangleF BottomBarFrame {
			get { return RectangleF.Empty; }
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (new ModelObject[] { View, NavigationItem, TabBarItem, ToolbarItems, LayoutGuides }, base.Children); }
		}
	}
}
