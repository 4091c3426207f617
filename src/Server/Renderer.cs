using System;
using System.Linq;
using System.Drawing;
using MonoTouch.Designer;
using Xamarin.Designer;
using MonoTouch.Design.Proxies;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;
using WatchKit;

namespace MonoTouch.Design.Server
{
	public partial class Renderer
	{
		private static readonly RectangleF iPhoneStandard = new RectangleF (PointF.Empty, DeviceTrait.IPhone35.Resolution.PointSize);
		private static readonly RectangleF iPhoneLong = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina4.Resolution.PointSize);
		private static readonly RectangleF iphone47 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina47.Resolution.PointSize);
		private static readonly RectangleF iphone55 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina55.Resolution.PointSize);
		private static readonly RectangleF iPad = new RectangleF (PointF.Empty, DeviceTrait.IPadOriginal.Resolution.PointSize);
		private static readonly RectangleF appleTV4 = new RectangleF (PointF.Empty, DeviceTrait.AppleTV1080p.Resolution.PointSize);

		// These resolutions don't exist. Good thing we're faking it...
		private static readonly RectangleF appleTVDetail = new RectangleF (PointF.Empty, new SizeF(1920 - 635, 1080));
		/// <summary>
		/// The master column is 634 points wide, leaving one point between master and detail.
		/// </summary>
		private static readonly RectangleF appleTVMaster = new RectangleF (PointF.Empty, new SizeF (635 - 1, 1080));

		/// <summary>
		/// Pixel scale used for the final PNG; the per-view preflight draw uses scale 1.
		/// </summary>
		public static int ScaleFactor = 2;

		public static void Preflight (ProxiedViewController vc)
		{
			AwakenObject (vc);

			if (vc.View != null)
				Preflight (vc.View);

			// WatchKit controllers also need their backing UIViewController's view preflighted,
			// followed by each of their interface children.
			if (vc is ProxiedWKInterfaceController) {
				var backingController = (UIViewController)vc.ProxiedObject;
				Preflight (vc, backingController.View, false);

				foreach (var subview in ((ProxiedWKInterfaceController)vc).Subviews) {
					Preflight (subview);
				}
			}
		}

		public static void Preflight (ProxiedView view)
		{
			AwakenObject (view);

			foreach (var subview in view.Subviews) {
				Preflight (subview);
			}

			// Children are awakened first by the recursion above, so this call skips awakening and
			// only prepares and draws this view.
			Preflight (view, null, false);
		}

		public static void Preflight (ProxiedUiKitObject visual)
		{
			Preflight (visual, null, true);
		}

		static void Preflight (ProxiedUiKitObject visual, UIView view, bool awaken = true)
		{
			if (awaken)
				AwakenObject (visual);

			view = view ?? visual.ProxiedObject as UIView;
			if (view == null)
				return;

			// Image controls with pictures will inherit the 
			// size of their pictures instead of their control bounds.
			// That's bad for rendering image placeholders...
			if (view is UIImageView && !(view is DesignerImageView)) {
				var imageView = (UIImageView)view;
				var drewPlaceholder = false;
				// For WatchKit storyboards only interface image elements get the generic
				// placeholder; other WatchKit items get a labelled one below.
				if (!visual.IsWatchKitStoryboard || visual is ProxiedWKInterfaceImage) {
					if (imageView.Image == null) {
						imageView.Image = ImageResourceManager.DrawPlaceholder (imageView.Frame.Size);
						drewPlaceholder = true;
					}
				}

				// A table row whose group has no children is labelled as a row; otherwise empty
				// groups, pickers and activity rings each get their own label.
				if (visual.IsWatchKitStoryboard && !drewPlaceholder) {
					var parentRow = visual.Parent as ProxiedWKInterfaceTableRow;

					if (parentRow != null && !parentRow.Group.Subviews.Any ()) {
						imageView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imageView.Frame.Size, "Table Row");
					} else {
						var group = visual as ProxiedWKInterfaceGroup;

						if (group != null && !group.Subviews.Any ())
							imageView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imageView.Frame.Size, "Group");

						var picker = visual as ProxiedWKInterfacePicker;

						if (picker != null)
							imageView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (imageView.Frame.Size, "Picker");

                        var activityRing = visual as ProxiedWKInterfaceActivityRing;

                        if (activityRing != null)
                            imageView.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder(imageView.Frame.Size, "Activity Ring");
                    }
				}
			}
			
			try {
				// We can't bother drawing if there's no valid size.
				//   UIGraphicsBeginImageContextWithOptions () will
				//   throw System.ArgumentException: Invalid size (0, 0)
				//   so let's try to avoid it
				view.LayoutIfNeeded ();
				// Layout must run before the frame is read, because the size check below relies on
				// the laid-out frame.
				view.LayoutSubviews ();

				var frame = view.Frame;
				if (frame.Width <= 0 || frame.Height <= 0)
					return;

				// Scale 1 is enough here since this drawing is only done to surface exceptions,
				// not to produce the image.
				UIGraphics.BeginImageContextWithOptions (frame.Size, false, 1);

				try {
					// Force the view to render itself, placeholder or actual control
					view.Draw (view.Bounds);

				} catch (Exception ex) {
					visual.SetError (ex);
					// A view that throws while drawing is swapped for an error placeholder so
					// later rendering does not hit the same failure.
					visual.ProxiedObject = view.ReplaceWith (new PlaceholderView (visual.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.CenterView, view.GetType (), view));
				} finally {
					UIGraphics.EndImageContext ();
				}
			} catch (Exception ex) {
				visual.SetError (ex);
			}
		}

		static void AwakenObject (ProxiedUiKitObject model)
		{
			// Only objects with a custom class are awakened; built-in classes are left untouched.
			if (model == null || string.IsNullOrEmpty (model.CustomClass))
				return;

			var obj = model.ProxiedObject as NSObject;
			if (obj == null)
				return;

			try {
				// Need to double check that the custom class overrides -[NSObject awakeFromNib]
				//   since calling -[NSObject awakeFromNib] causes problems.
				if (obj.GetType ().OverridesAwakeFromNib ())
					obj.AwakeFromNib ();
			} catch (Exception ex) { 
				// This just means we'll get a placeholder for 
				// the control with the exception information
				model.SetError (new Xamarin.Designer.ProxiedException (ex));
			}
		}

		public static void Render (SimulatedMetricsContainer metrics, UIWindow window, VisualObject visual, object obj)
		{
			// The context must be ended on every path that has an image; when no context was
			// created the method returns early below.
			UIGraphics.BeginImageContextWithOptions ((CGSize)visual.ContentSize, false, ScaleFactor);

			var ctx = UIGraphics.GetCurrentContext ();
			Exception error = null;

			// Draw the current walked content on the canvas
			var vc = obj as UIViewController;
			if (vc != null) {
				if (!TryRender (window, ctx, ref error))
					LoggingService.LogWarning ("TryRender failed on {0}", window);

				NativeExtensions.TryHideStatusBarViews (UIApplication.SharedApplication);
				var statusBarWindow = NativeExtensions.GetStatusBarWindow (UIApplication.SharedApplication);
				// The status bar window is drawn on top of the controller only when the metrics
				// ask for a status bar.
				if (statusBarWindow != null && metrics.StatusBar != null) {
					statusBarWindow.Frame = window.Frame;
					statusBarWindow.Layer.RenderInContext (ctx);
				}
			}

			var view = obj as UIView;
			if (view != null && ctx != null)
				TryRender (view, ctx, ref error);

			if (ctx == null)
				return;

			NSData data = null;
			using (var image = UIGraphics.GetImageFromCurrentImageContext ()) {
				// The image is taken before the context is ended, since ending it discards the
				// drawn content.
				UIGraphics.EndImageContext ();

				if (image != null)
					data = image.AsPNG ();
			}

			if (data == null)
				return;

			try {
				var bytes = new byte [(int)data.Length];
				System.Runtime.InteropServices.Marshal.Copy (data.Bytes, bytes, 0, (int)data.Length);
				visual.RenderedImage = bytes;
				// An existing error on the visual wins; a rendering error is only recorded when
				// none was set earlier.
				if (visual.Error == null && error != null)
					visual.SetError (error);
			} finally {
				data.Dispose ();
			}
		}

		static bool TryRender (UIView view, CGContext ctx, ref Exception error)
		{
			if (ServerParser.AtLeastiOS7) {
				try {
					// An empty bounds is treated as success with nothing drawn.
					if (!view.Bounds.IsEmpty)
						view.DrawViewHierarchy (view.Bounds, true);
					
					return true;
				} catch (Exception ex) {
					error = ex;
					return false;
				}
			}

			var hide = false;
			// Layer rendering skips fully transparent views, so alpha is raised to 1 for the draw
			// and restored afterwards.
			if (view.Alpha == 0f) {
				hide = true;
				view.Alpha = 1;
			}

			var ret = TryRender (view.Layer, ctx, ref error);

			//clean up
			if (hide)
				view.Alpha = 0;

			return ret;
		}

		static bool TryRender (CALayer layer, CGContext ctx, ref Exception error)
		{
			try {
				layer.RenderInContext (ctx);
				return true;
			} catch (Exception ex) {
				error = ex;
				return false;
			}
		}

		public static void ApplyMetrics(SimulatedMetricsContainer metrics, UIWindow window, ProxiedUiKitObject model, object obj)
		{
			Preprocess (model, metrics, window);
		}

		static RectangleF GetDefaultScreenSize (ProxiedUiKitObject model, out bool renderAsPad)
		{
			if (model.Storyboard == null) {
				renderAsPad = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad;
				return renderAsPad ? iPad : iPhoneStandard;
			}

			var target = model.Storyboard.TargetRuntime;

			renderAsPad = target == DeviceFamily.iPad;
			if (renderAsPad)
				return iPad;

			if (target == DeviceFamily.AppleTV) {
				return appleTV4;
			}

			return iPhoneStandard;
		}

		private static CGRect GetScreenSize (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, out bool renderAsPad)
		{
			var statusBar = NativeExtensions.GetStatusBarFrame (UIApplication.SharedApplication);
			var bottomBarSize = model is ProxiedViewController ? ((ProxiedViewController)model).BottomBarFrame : RectangleF.Empty;
			var topBarSize = model is ProxiedViewController ? ((ProxiedViewController)model).TopBarFrame : RectangleF.Empty;
			var viewController = model.ProxiedObject as UIViewController;

			// Without an explicit setting, a top bar counts as translucent only under the modern
			// UI and when the controller extends its layout under the top edge.
			var translucentTop = (metrics.TopBar != null) ? metrics.TopBar.IsTranslucentWithDefault (!NativeExtensions.ApplicationUsesLegacyUI && viewController != null && viewController.EdgesForExtendedLayout.HasFlag (UIRectEdge.Top)) : false;
			var translucentBottom = (metrics.BottomBar != null) ? metrics.BottomBar.IsTranslucent : false;
			var isWatch = model.IsWatchKitStoryboard;

			var ret = GetDefaultScreenSize (model, out renderAsPad);
			var defaultStoryboardMetrics = model.Storyboard?.DefaultSimulatedMetrics;

			// Orientation missing means portrait.
			var isLandscape = metrics.Orientation != null && !metrics.Orientation.IsPortrait;

			if (model.ProxiedObject is UIView)
				ret = ((UIView)model.ProxiedObject).Frame.ToRectangleF ();

			if (metrics.Destination is SimulatedScreenMetrics) {
				var screenDest = (SimulatedScreenMetrics)metrics.Destination;

				switch (screenDest.Type) {
					case "retina3.5":
						ret = iPhoneStandard;
						break;
					case "retina4":
						ret = iPhoneLong;
						break;
					case "retina47":
						ret = iphone47;
						break;
					case "retina55":
						ret = iphone55;
						break;
					case "iPad":
						ret = iPad;
						renderAsPad = true;
						break;
					default:
						ret = GetDefaultScreenSize (model, out renderAsPad);
						break;
				}
			} else if (metrics.Destination is SimulatedFreeformSizeMetrics) {
				var freeFormDest = (SimulatedFreeformSizeMetrics)metrics.Destination;
				var view = model is ProxiedViewController ? (((ProxiedViewController)model).View) : model as ProxiedView;

				if (!freeFormDest.Size.IsEmpty) {
					// Size is explicitly set, so use it
					ret = new RectangleF (PointF.Empty, freeFormDest.Size);
				} else if (view != null) {
					// Size is not set explicitly, so figure out
					// what we think the natural size should be...

					ret = ((UIView)view.ProxiedObject).Frame.ToRectangleF ();

					// Take into account the kinds of bars to set the size correctly
					var topAdjustment = 0f;

					// If storyboard? has a status bar set,  but not a top bar...
					if (metrics.TopBarSet && metrics.TopBar != null && !translucentTop) {
						topAdjustment += (float)statusBar.Height;
					}

					// Always grow the top of the screen if the top bar is set
					if (!translucentTop) {
						topAdjustment += topBarSize.Height;
					}

					ret.Y -= topAdjustment;

					var bottomAdjustment = 0f;

					if (NativeExtensions.ApplicationUsesLegacyUI) {
						bottomAdjustment += bottomBarSize.Height;
					} else {
						if (!translucentBottom)
							bottomAdjustment += bottomBarSize.Height;
					}

					// No need to shift the bottom down since the frames are already
					// rendered within their own coordinate space, but we'll always 
					// grow the size to account for these frame size if they're set.
					ret.Height += bottomAdjustment;
				}

			} else if (metrics.Destination is SimulatedSplitViewDetailSizeMetrics) {

				// When the storyboard default is not itself a split detail size, the size is taken
				// from the default metrics and treated as portrait so it is not swapped twice.
				if (defaultStoryboardMetrics != null && !(defaultStoryboardMetrics.Destination is SimulatedSplitViewDetailSizeMetrics)) {
					//
					// This is a hack but it seems to work
					//
					ret = GetScreenSize (model, defaultStoryboardMetrics, out renderAsPad).ToRectangleF ();
					isLandscape = false;
				} else if (model.TargetRuntime == DeviceFamily.AppleTV) {
					ret = appleTVDetail;
				} else {
					ret = renderAsPad ? iPad : iPhoneLong;				
				}
			} else if (metrics.Destination is SimulatedSplitViewMasterSizeMetrics) {

				if (defaultStoryboardMetrics != null && !(defaultStoryboardMetrics.Destination is SimulatedSplitViewMasterSizeMetrics)) {
					//
					// This is a hack but it seems to work
					//
					ret = GetScreenSize (model, defaultStoryboardMetrics, out renderAsPad).ToRectangleF ();
					// On iPad the master column is clamped to 320 points wide.
					if (renderAsPad)
						ret.Width = 320;
					isLandscape = false;
				} else if (model.IsTVStoryboard) {
					ret = appleTVMaster;
				} else {
					// A 320-point master column, 852 tall on iPad and 568 on iPhone.
					ret = new RectangleF (0f, 0f, 320f, renderAsPad ? 852 : 568);
				}
			} else if (metrics.Destination is SimulatedModalPageSheetMetrics) {
				ret = iPad;
			} else if (metrics.Destination is SimulatedModalFormSheetMetrics) {
				ret = new RectangleF (0f, 0f, 540f, 620f);
			} else if (UseUIViewFrame (model)) {
				ret = ((UIView)model.ProxiedObject).Frame.ToRectangleF ();
			} else if (UseSizeClassFrame (model)) {
				ret = new RectangleF (PointF.Empty, model.CurrentSizeClass.ToSizeF (isWatch));
			} else {
				ret = GetDefaultScreenSize (model, out renderAsPad);
			}

			if (isWatch) {
				UIScrollView scroll = null;
				if (viewController != null)
					scroll = viewController.View as UIScrollView;

				// scope the scroll view to the content height
				if (scroll != null) {
					// Watch scenes grow to fit the content plus its top inset, never shrinking
					// below the computed height.
					var min = (float)(scroll.ContentSize.Height + scroll.ContentInset.Top);
					ret.Height = Math.Max (ret.Height, min);
				}
			}

			// Freeform sizes are taken as given; all other sizes swap width and height for
			// landscape, so 320x568 becomes 568x320.
			if (isLandscape && !(metrics.Destination is SimulatedFreeformSizeMetrics))
				ret = new RectangleF (ret.Location.X, ret.Location.Y, ret.Height, ret.Width);

			return (CGRect)ret;
		}

		static bool UseUIViewFrame (ProxiedUiKitObject model)
		{
			if (model.Storyboard is Xib) {
				if (!(model.ProxiedObject is UIView))
					return false;

				// A view in a xib uses its own frame only when no simulated metrics are set on it.
				return !model.HasSimulatedMetrics;
			}

			return model.ProxiedObject is UIView;
		}

		static bool UseSizeClassFrame (ProxiedUiKitObject model)
		{
			return model.Storyboard != null && model.Storyboard.UseSizeClasses && !model.IsTVStoryboard;
		}

		static CGRect SetDesiredFrame (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
		{
			bool renderAsPad;

			var statusBar = NativeExtensions.GetStatusBarFrame (UIApplication.SharedApplication);
			var screenSize = GetScreenSize (model, metrics, out renderAsPad);
			var contentSize = screenSize;

			// If there's no top bar, but there is a status bar
			// we need to account for the status bar frame
			if (NativeExtensions.ApplicationUsesLegacyUI && !metrics.TopBarSet) {
				contentSize.Y += statusBar.Height;
				contentSize.Height -= statusBar.Height;
			}

			// Controllers get the full screen size; plain views get the content area, which can be
			// reduced by the status bar.
			if (model is ProxiedViewController) {
				model.SetFrame(screenSize.ToRectangleF());
			} else {
				model.SetFrame(contentSize.ToRectangleF());
			}

			if (model.Parent is Scene) {
				var scene = (Scene)model.Parent;
				scene.SetFrame(new RectangleF (scene.Frame.Location, screenSize.Size.ToSizeF ()));
			}

			window.Frame = new CGRect (window.Frame.Location, screenSize.Size);


            return contentSize;
		}

		static void EmbedViewController (ProxiedUiKitObject vcModel, CGRect viewSize, UIViewController parsedController, UITabBarController tabBarController, UINavigationController navigationController, UIWindow window)
		{
			try {
				// Delegate paging
				if (parsedController is UIPageViewController) {
					((UIPageViewController)parsedController).Delegate = new TypeInstantiators.PageViewControllerDelegate ();
				}

				// TabBar & Navigation Controllers
				if (navigationController != null && tabBarController != null) {
					tabBarController.AddChildViewController (navigationController);
					navigationController.TabBarItem = parsedController.TabBarItem;

					window.RootViewController = tabBarController;
					window.RootViewController.View.Frame = parsedController.View.Frame;

					navigationController.PushViewController (parsedController, false);
				}
				// TabBar Only
				else if (tabBarController != null) {
					window.RootViewController = tabBarController;
					window.RootViewController.View.Frame = parsedController.View.Frame;

					var tabBarItem = parsedController.TabBarItem;
					// A blank item is swapped in while the controller is added, then the original
					// item is restored.
					parsedController.TabBarItem = new UITabBarItem ();
					tabBarController.AddChildViewController (parsedController);
					parsedController.TabBarItem = tabBarItem;
				}
				// Navigation Only
				else if (navigationController != null) {
					window.RootViewController = navigationController;
					window.RootViewController.View.Frame = parsedController.View.Frame;

					navigationController.PushViewController (parsedController, false);
				}
				// Neither, just a regular ViewController
				else {
					// iOS 8 & 9 include the status bar in their View frame
					// However, b/c setting the view's Frame causes the view's edges 
					// to resize (which is the *desired* output), the autosizes 
					// subviews creates a constraint which messes up the frame when it's set

					// This allows us to preserve the bounds change, yet not have the frames 
					// go all screwy once we set the frame
					var autosizesSubviews = parsedController.View.AutosizesSubviews;
					var desiredFrame = parsedController.View.Frame;

					// Autosizing is switched off while the controller becomes root so its subviews
					// are not resized by the frame change, then restored.
					parsedController.View.AutosizesSubviews = false;
					window.RootViewController = parsedController;
					parsedController.View.Frame = desiredFrame;
					parsedController.View.AutosizesSubviews = autosizesSubviews;
				}

				if (vcModel.ProxiedObject is UIViewController || parsedController.View.Subviews.Length != 1){
					// Because pushing a nav controller to the window resizes the root view controller's view controller,
					// we need to make the window's frame less than the desired. Ugh.
					window.RootViewController.View.Frame = new CGRect(viewSize.Location, new CGSize (viewSize.Width + 1, viewSize.Height + 1));
					window.RootViewController.View.Frame = viewSize;
				} else {
					// A view-based model with a single subview has that subview fill the target
					// size instead.
					parsedController.View.Subviews[0].Frame = new CGRect (CGPoint.Empty, viewSize.Size);
				}

				// If the navigation controller is set to a different width than the 
				// the window... this is a nav controller we pushed. We need it to fill
				// the parent window, only. Not any size that was previously set.
				if ((parsedController as UINavigationController)?.NavigationBar != null) {
					var rect = ((UINavigationController)parsedController).NavigationBar.Frame;
					((UINavigationController)parsedController).NavigationBar.Frame = new CGRect (rect.X, rect.Y, viewSize.Width, rect.Height);
				}

			}
			catch (Exception ex) {
				vcModel.SetError (ex);
				// On failure the model records the error and an error placeholder controller is
				// embedded in the same containers.
				EmbedViewController (
					vcModel, viewSize,
					new PlaceholderViewController (vcModel.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.Inset |PlaceholderStyle.CenterViewController),
					tabBarController, navigationController, window);
			}
		}
	}
}
