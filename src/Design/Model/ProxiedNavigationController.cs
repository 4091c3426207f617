using System;
using System.Collections.Generic;
using System.Drawing;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedNavigationController : ProxiedViewController
	{
		public ProxiedNavigationBar NavigationBar { get; set; }

		public ProxiedToolbar Toolbar { get; set; }

		public bool NavigationBarHidden { get; set; }

		/// <summary>
		/// The element's toolbarHidden, else true (UIKit's default).
		/// </summary>
		public bool ToolbarHidden {
			get { return Element.AttributeOrDefault ("toolbarHidden", true); }
		}

		/// <summary>
		/// The navigation bar's frame when the bar is shown.
		/// </summary>
		public override RectangleF TopBarFrame {
			get {
				if (NavigationBar != null && !NavigationBarHidden)
					return NavigationBar.Frame;
				return base.TopBarFrame;
			}
		}

		/// <summary>
		/// The toolbar's frame when the toolbar is shown.
		/// </summary>
		public override RectangleF BottomBarFrame {
			get {
				if (Toolbar != null && !ToolbarHidden)
					return Toolbar.Frame;
				return base.BottomBarFrame;
			}
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, NavigationBar, Toolbar); }
		}
	}
}
