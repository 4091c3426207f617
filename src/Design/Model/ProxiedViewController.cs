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
		RectangleF? topBarFrame;
		RectangleF? bottomBarFrame;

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
		/// The frame of the bar at the top of the controller: the value set, else the frame of its
		/// navigation item when it has been measured, else empty.
		/// </summary>
		public virtual RectangleF TopBarFrame {
			get {
				if (topBarFrame.HasValue)
					return topBarFrame.Value;
				return NavigationItem != null ? NavigationItem.Frame : RectangleF.Empty;
			}
			set { topBarFrame = value; }
		}

		/// <summary>
		/// The frame of the bar at the bottom of the controller: the value set, else empty.
		/// </summary>
		public virtual RectangleF BottomBarFrame {
			get { return bottomBarFrame ?? RectangleF.Empty; }
			set { bottomBarFrame = value; }
		}

		/// <summary>
		/// Whether a value was set for TopBarFrame / BottomBarFrame.
		/// </summary>
		protected bool HasTopBarFrame {
			get { return topBarFrame.HasValue; }
		}

		protected bool HasBottomBarFrame {
			get { return bottomBarFrame.HasValue; }
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (new ModelObject[] { View, NavigationItem, TabBarItem, ToolbarItems, LayoutGuides }, base.Children); }
		}
	}
}
