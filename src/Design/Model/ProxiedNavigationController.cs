using System;
using System.Collections.Generic;
using System.Drawing;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedNavigationController : ProxiedViewController
	{
		bool? toolbarHidden;

		public ProxiedNavigationBar NavigationBar { get; set; }

		public ProxiedToolbar Toolbar { get; set; }

		public bool NavigationBarHidden { get; set; }

		/// <summary>
		/// The value set, else the element's toolbarHidden, else true (UIKit's default).
		/// </summary>
		public bool ToolbarHidden {
			get { return toolbarHidden ?? GetElementBool ("toolbarHidden", true); }
			set { toolbarHidden = value; }
		}

		/// <summary>
		/// Unless set, the navigation bar's frame when the bar is shown.
		/// </summary>
		public override RectangleF TopBarFrame {
			get {
				if (!HasTopBarFrame && NavigationBar != null && !NavigationBarHidden)
					return NavigationBar.Frame;
				return base.TopBarFrame;
			}
			set { base.TopBarFrame = value; }
		}

		/// <summary>
		/// Unless set, the toolbar's frame when the toolbar is shown.
		/// </summary>
		public override RectangleF BottomBarFrame {
			get {
				if (!HasBottomBarFrame && Toolbar != null && !ToolbarHidden)
					return Toolbar.Frame;
				return base.BottomBarFrame;
			}
			set { base.BottomBarFrame = value; }
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, NavigationBar, Toolbar); }
		}
	}
}
