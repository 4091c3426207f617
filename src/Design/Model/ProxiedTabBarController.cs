/*
 * A tab bar controller whose tab bar supplies the bottom bar frame and is walked after the base
 * children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedTabBarController : ProxiedViewController
	{
		public ProxiedView TabBar { get; set; }

		/// <summary>
		/// The tab bar's frame.
		/// </summary>
		public override RectangleF BottomBarFrame {
			get {
				// With no tab bar the base controller's bottom bar frame applies.
				if (TabBar != null)
					return TabBar.Frame;
				return base.BottomBarFrame;
			}
		}

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, TabBar); }
		}
	}
}
