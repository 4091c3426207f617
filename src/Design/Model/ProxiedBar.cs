using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A navigation bar, toolbar or tab bar.
	/// </summary>
	[Serializable]
	public class ProxiedBar : ProxiedView
	{
		/// <summary>
		/// True for the bar of a navigation or tab bar controller, which the controller sizes and
		/// places itself: whether the element is a controller's keyed bar (key "navigationBar",
		/// "toolbar" or "tabBar") or the parent is a controller.
		/// </summary>
		public bool IsOwnedByController {
			get {
				switch (Element.AttributeOrDefault ("key")) {
				case "navigationBar":
				case "toolbar":
				case "tabBar":
					return true;
				}
				return Parent is ProxiedViewController;
			}
		}

		public override bool CanConstrain {
			get { return !IsOwnedByController && base.CanConstrain; }
		}
	}

	[Serializable]
	public class ProxiedNavigationBar : ProxiedBar
	{
	}

	[Serializable]
	public class ProxiedToolbar : ProxiedBar
	{
	}

	[Serializable]
	public class ProxiedTabBar : ProxiedBar
	{
	}
}
