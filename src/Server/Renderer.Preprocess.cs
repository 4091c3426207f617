using UIKit;

namespace MonoTouch.Design.Server
{
	public partial class Renderer
	{
		/// <summary>
		/// Sizes the model, its scene and the window for the simulated metrics, then makes the
		/// object the window's content: a controller as root (inside a navigation controller when a
		/// top bar or toolbar items are simulated, inside a tab bar controller when a tab bar is), a
		/// view inside a plain controller, filling the content area.
		/// </summary>
		public static void Preprocess (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
		{
			var viewSize = SetDesiredFrame (model, metrics, window);
			var controller = model.ProxiedObject as UIViewController;
			var controllerModel = model as ProxiedViewController;
			UINavigationController navigationController = null;
			UITabBarController tabBarController = null;

			if (controller == null) {
				var view = model.ProxiedObject as UIView;
				if (view == null)
					return;
				controller = new UIViewController ();
				controller.View.AddSubview (view);
			} else if (controllerModel != null && controller.NavigationController == null && controller.TabBarController == null &&
				!(controller is UINavigationController || controller is UITabBarController || controller is UISplitViewController)) {
				var hasToolbarItems = controllerModel.ToolbarItems != null && controllerModel.ToolbarItems.Count > 0;
				if (metrics.TopBar != null || hasToolbarItems)
					navigationController = new UINavigationController { NavigationBarHidden = metrics.TopBar == null, ToolbarHidden = !hasToolbarItems };
				// A controller with a tab bar item under a simulated bottom bar is a tab's content.
				if (metrics.BottomBar != null && controllerModel.TabBarItem != null)
					tabBarController = new UITabBarController ();
			}

			EmbedViewController (model, viewSize, controller, tabBarController, navigationController, window);
		}
	}
}
