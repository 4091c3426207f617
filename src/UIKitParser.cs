/*
 * Turns Interface Builder XML (xibs, storyboards, single scenes, controllers or views) into live
 * UIKit objects, lays them out, and copies the resulting frames, constraint state and intrinsic
 * sizes back into the designer model. Parsing runs through ServerParser hooks overridden here.
 * ParseFromXml picks the CLR type from a custom class or the mapped element name.
 * InstantiateNativeObject creates the object or a placeholder, and the ParseElement overloads
 * apply element- or attribute-specific values to the native object. Parse then runs four passes in
 * a fixed order: hide uninstalled views, attach outlets, render (temporary frame constraints,
 * layout, frame refresh, real constraints), and match constraint conflicts for the root. The
 * static SwizzledViews map is cleared on every Parse and links each controller to its parsed view,
 * which the swizzled loadView installs or replaces with a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using GLKit;
using iAd;
using MapKit;
using MonoTouch.Design.Server;
using ObjCRuntime;
using SceneKit;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	public class UIKitParser : ServerParser
	{
		/// <summary>
		/// Holds every UIKit-declared class whose loadView has already been replaced. HashSet.Add
		/// returns false for a class already present, so each class is swizzled at most once per
		/// process.
		/// </summary>
		static HashSet<Type> SwizzledViewControllers = new HashSet<Type>();
		/// <summary>
		/// Maps each controller created through the Activator path to the view parsed for it.
		/// InstantiateNativeObject adds the controller with a null value, and the ParseElement
		/// overload for the "view" element fills in the value. SwizzledLoadView reads the map, and
		/// Parse clears it at the start of every run. It is static, so all parser instances share
		/// it.
		/// </summary>
		public static Dictionary<UIViewController, UIView> SwizzledViews = new Dictionary<UIViewController, UIView>();

		/// <summary>
		/// Walks up BaseType from the given type to the first class that IsDeclaredInMonoTouch, so
		/// a custom controller subclass swizzles its nearest UIKit ancestor. The walk stops at
		/// object or null, and nothing is swizzled if no such class is found.
		/// </summary>
		static void SwizzleViewController(Type viewControllerType)
		{
			var type = viewControllerType;
			while (type != null && type != typeof(object) && !type.IsDeclaredInMonoTouch()) {
				type = type.BaseType;
			}

			// The Add call makes this the only place where the replacement is installed, and it
			// runs once per class even if many controller types share that ancestor.
			if(type != null && type.IsDeclaredInMonoTouch() && UIKitParser.SwizzledViewControllers.Add(type)) {
				var loadViewClass = new Class(type);
				loadViewClass.SwizzleInstanceMethod(Selector.GetHandle("loadView"), SwizzledLoadView);
			}
		}

		/// <summary>
		/// Replaces loadView on swizzled classes. A controller found in SwizzledViews gets its
		/// parsed view assigned directly. If no view was parsed (null value), it gets a
		/// placeholder: a GLKit placeholder for GLKViewController, or a placeholder named after the
		/// class for most other controllers. AVPlayerViewController gets none and uses the original
		/// method. Controllers absent from the map always run the original loadView.
		/// </summary>
		static void SwizzledLoadView(IMP0 originalLoadView, IntPtr id, IntPtr sel)
		{
			UIView swizzledView;
			var controller = (UIViewController) Runtime.GetNSObject (id);

			if (UIKitParser.SwizzledViews.TryGetValue (controller, out swizzledView)) {
				if (swizzledView == null) {
					if (controller is GLKViewController) {
						swizzledView = new GLKPlaceholderView ("GLKit View Controller", PlaceholderStyle.ViewController);
					} else if (controller is AVKit.AVPlayerViewController) {
					} else {
						// Generate a simple placeholder based on the viewcontroller class name.
						var name = controller.GetType ().Name;
						// Worked example: "UITableViewController" becomes "TableViewController"
						// before ToHumanString formats it, while a custom class name without the
						// prefix is passed on unchanged.
						if (name.StartsWith ("UI", StringComparison.Ordinal))
							name = name.Substring (2);
						swizzledView = new PlaceholderView (name.ToHumanString (), PlaceholderStyle.ViewController);
					}
				}

				// Reached with null only for an AVPlayerViewController that had no parsed view,
				// because every other branch above assigns swizzledView.
				if (swizzledView is null) {
					// Without a view of our own just call the original method.
					originalLoadView (id, sel);
					return;
				}

				// Assigning View here means the original loadView never runs for this controller,
				// so UIKit's own view creation is skipped.
				controller.View = swizzledView;
			} else {
				// Call the original loadView if we didn't set the view ourselves.
				originalLoadView (id, sel);
			}
		}

		/// <summary>
		/// Built once when the class is first used. It maps a return type to a compiled delegate
		/// for the matching public static TypeInstantiators method that takes a single
		/// ParseContext. InstantiateNativeObject consults it before falling back to Activator.
		/// </summary>
		static readonly Dictionary<Type, Func<ParseContext, object>> InstantiateObjectMethods = CreateInstantiateObjectMethods();

		/// <summary>
		/// Each qualifying method is compiled into an expression-tree delegate, so later calls
		/// avoid MethodInfo.Invoke. The Convert to object boxes value-type results. Keys are return
		/// types, so two qualifying methods returning the same type make Dictionary.Add throw
		/// inside the static initializer.
		/// </summary>
		static Dictionary<Type, Func<ParseContext, object>> CreateInstantiateObjectMethods()
		{
			var props = new Dictionary<Type, Func<ParseContext, object>>();

			var methods = typeof(TypeInstantiators).GetMethods(BindingFlags.Static | BindingFlags.Public);
			for (int i = 0; i < methods.Length; ++i) {
				var method = methods[i];
				var parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(ParseContext)) {
					var param = Expression.Parameter(typeof(ParseContext), "a");
					var call = Expression.Convert(Expression.Call(null, method, param), typeof(object));
					var lambda = Expression.Lambda<Func<ParseContext, object>>(call, param).Compile();
					props.Add(method.ReturnType, lambda);
				}
			}

			return props;
		}

		/// <summary>
		/// Built the same way as InstantiateObjectMethods but over TypeParser.
		/// ParseFromXml(context, type, out result) uses it to turn an element into a value of
		/// exactly the requested type when the base parser declines.
		/// </summary>
		static readonly Dictionary<Type, Func<ParseContext, object>> XmlTypeConverters = CreateXmlTypeConverters();

		static Dictionary<Type, Func<ParseContext, object>> CreateXmlTypeConverters()
		{
			var props = new Dictionary<Type, Func<ParseContext, object>>();
			var methods = typeof(TypeParser).GetMethods(BindingFlags.Static | BindingFlags.Public);
			for (int i = 0; i < methods.Length; ++i) {
				var method = methods[i];
				var parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(ParseContext)) {
					var param = Expression.Parameter(typeof(ParseContext), "a");
					var call = Expression.Convert(Expression.Call(null, method, param), typeof(object));
					var lambda = Expression.Lambda<Func<ParseContext, object>>(call, param).Compile();
					props.Add(method.ReturnType, lambda);
				}
			}

			return props;
		}

		/// <summary>
		/// Handles native-sized numbers and System.Drawing geometry before the base conversion.
		/// Numbers pass through float, int or uint with the invariant culture, so the text "1.5"
		/// becomes nfloat 1.5 whatever the machine locale is. A double 2.5 bound for nint goes
		/// through Convert's int rounding and becomes 2.
		/// </summary>
		protected override object ChangeType(object value, Type type)
		{
			if (type == typeof (nfloat))
				return (nfloat) (float) Convert.ChangeType(value, typeof (float), CultureInfo.InvariantCulture);
			if (type == typeof (nint))
				return (nint) (int) Convert.ChangeType(value, typeof (int), CultureInfo.InvariantCulture);
			if (type == typeof (nuint))
				return (nuint) (uint) Convert.ChangeType(value, typeof (uint), CultureInfo.InvariantCulture);
			// SizeF, RectangleF and PointF are rebuilt field by field as CG types. Any other
			// source value for these targets falls through to base.ChangeType.
			if (type == typeof (CGSize) && value is SizeF)
			{
				var size = (SizeF) value;
				return new CGSize (size.Width, size.Height);
			}
			if (type == typeof (CGRect) && value is RectangleF)
			{
				var rect = (RectangleF) value;
				return new CGRect (rect.X, rect.Y, rect.Width, rect.Height);
			}
			if (type == typeof (CGPoint) && value is PointF)
			{
				var point = (PointF) value;
				return new CGPoint (point.X, point.Y);
			}
			return base.ChangeType(value, type);
		}

		protected override PropertyInfo XmlPropertyToClrProperty(object value, string localName)
		{
			return value.GetType().XmlPropertyToClrProperty(localName);
		}

		protected override object XmlToEnum(Type enumType, string localName)
		{
			return enumType.XmlToEnum(localName);
		}

		/// <summary>
		/// A customClass attribute resolved through CustomClassManager takes priority over the
		/// mapped element name. The element name is still checked first, so an unmappable element
		/// returns false even when its custom class would resolve.
		/// </summary>
		protected override bool ParseFromXml(ParseContext context, out object result)
		{
			Type customViewType = null;
			var customClass = context.AsXElement.AttributeOrDefault("customClass");
			if (!string.IsNullOrWhiteSpace(customClass)) {
				customViewType = ((CustomClassManager)context.CustomClassManager).ToType(customClass);
			}

			Type clrType;
			if (!context.LocalName.XmlTypeToClrType(out clrType, context.IsWatchKitStoryboard))
			{
				result = null;
				return false;
			}

			// ToType can yield null for a class it does not know, in which case the mapped element
			// type is used.
			if (customViewType == null)
				customViewType = clrType;

			return ParseFromXml(context, customViewType, out result);
		}

		/// <summary>
		/// The base parser gets the first try, and the TypeParser converter for the exact type is
		/// used only when the base declines. A converter exception is logged with the type and
		/// rethrown to the caller. A type without a converter yields false with a null result.
		/// </summary>
		protected override bool ParseFromXml(ParseContext context, Type type, out object result)
		{
			if (base.ParseFromXml(context, type, out result))
				return true;

			try
			{
				Func<ParseContext, object> func;
				if (XmlTypeConverters.TryGetValue(type, out func))
				{
					result = func(context);
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingService.LogError("Error in type parser for: {0}{1}{2}", type, Environment.NewLine, ex);
				throw;
			}

			result = null;
			return false;
		}

		/// <summary>
		/// base.Parse builds the objects and models, and the passes below then work on
		/// context.ModelObject. The model kind is tested in a fixed order: Xib, then Storyboard,
		/// then Scene, then controller, then plain UIKit object. The value returned by base.Parse
		/// is passed back unchanged.
		/// </summary>
		public override object Parse(ParseContext context)
		{
			// create a new proxy dictionary for each render
			SwizzledViews.Clear();

			var stopWatch = Stopwatch.StartNew();

			var rv = base.Parse(context);

			var xib = context.ModelObject as Xib;
			var sb = context.ModelObject as Storyboard;
			var scene = context.ModelObject as Scene;
			var viewController = context.ModelObject as ProxiedViewController;
			var uiKitObject = context.ModelObject as ProxiedUiKitObject;
			var constraintModelMatcher = new ConstraintModelMatcher();

			// first pass, apply variations
			if (xib != null) {
				// For a xib, controllers are handled before top-level views. A storyboard handles
				// each scene, and any other model goes straight to ApplyVariations, which ignores
				// types it does not recognise.
				foreach (var viewControllerModel in xib.Objects.OfType<ProxiedViewController>())
					ApplyVariations(viewControllerModel);
				foreach (var viewModel in xib.Objects.OfType<ProxiedView>())
					ApplyVariations(viewModel);
			} else if (sb != null) {
				foreach (var modelScene in sb.Scenes) {
					ApplyVariations(modelScene);
				}
			} else {
				ApplyVariations(context.ModelObject);
			}

			// second pass, setup outlets
			if (xib != null) {
				// Outlets are attached after every object has been created and cached, and before
				// rendering. Destinations looked up in context.Cache therefore already exist when
				// properties are set.
				foreach (var o in xib.Objects.OfType<ProxiedUiKitObject>()) {
					AttachOutlets(o, context);
				}
			} else if (sb != null) {
				foreach (var modelScene in sb.Scenes) {
					AttachOutlets(modelScene.ViewController, context);
				}
			} else if (scene != null) {
				AttachOutlets(scene.ViewController, context);
			} else if (viewController != null) {
				AttachOutlets(viewController, context);
			} else if (uiKitObject != null) {
				AttachOutlets(uiKitObject, context);
			}

			// third pass, render (size & position)
			var window = (UIWindow) context.Window;
			// When not in legacy UI, the window tint is assigned on every parse: the storyboard's
			// global tint if there is one, otherwise null. A tint from an earlier parse therefore
			// never remains on the shared window.
			if (!NativeExtensions.ApplicationUsesLegacyUI) {
				UIColor tintColor = null;
				if (context.Storyboard is Storyboard)
					tintColor = (UIColor)((Storyboard)context.Storyboard).GlobalTintColor;

				window.TintColor = tintColor;
			}

			// renderDuration covers only Render. The stopwatch covers base.Parse plus all four
			// passes.
			var startTime = DateTime.Now;
			Render(context);

			// fourth pass, apply constraints
			// NOTE: we match constraints for xibs as well as storyboard scenes
			// This is to support larger devices which might scale up the xib.
			var renderDuration = DateTime.Now - startTime;
			// Constraint conflicts are matched only for the root context, and only when there is
			// no storyboard or the storyboard uses autolayout. Nested parses skip this pass.
			if (context.IsRoot) {
				if (context.Storyboard == null || context.Storyboard.UseAutolayout) {
					startTime = DateTime.Now;
					constraintModelMatcher.ParseLogsIfNecessary();
					constraintModelMatcher.MatchConflictsWithModel(context.ModelObject);
					LoggingService.LogInfo("Matching constraints took: {0}", (DateTime.Now - startTime).TotalMilliseconds);
				}
			}

			stopWatch.Stop();
			LoggingService.LogInfo("Rendering took: {0}ms", renderDuration.TotalMilliseconds);
			LoggingService.LogInfo("Server parse took {0}ms", stopWatch.ElapsedMilliseconds);

			return rv;
		}

		/// <summary>
		/// Unwraps a Scene to its controller and a controller to its View, then sets Hidden on each
		/// UIView whose model is not Installed. Subviews of a hidden view are still visited, so
		/// every view gets its own check. A model that unwraps to no ProxiedView is left alone.
		/// </summary>
		internal static void ApplyVariations(ModelObject model)
		{
			var scene = model as Scene;
			if (scene != null)
				model = scene.ViewController;
			var controller = model as ProxiedViewController;
			if (controller != null)
				model = controller.View;
			var view = model as ProxiedView;

			if (view != null)
			{
				var viewObject = view.ProxiedObject as UIView;
				if (viewObject != null && !model.Installed)
					viewObject.Hidden = true;

				foreach (var subview in view.Subviews)
					ApplyVariations(subview);
			}
		}

		/// <summary>
		/// Each controller, scene or view renders inside its own NSAutoreleasePool, so autoreleased
		/// native objects are drained between items. A xib renders all of its controllers before
		/// its top-level views. A UIKit object that is none of these kinds only gets
		/// Renderer.Preflight.
		/// </summary>
		internal static void Render(ParseContext context)
		{
			var xib = context.ModelObject as Xib;
			if (xib != null) {
				foreach (var viewController in xib.Objects.OfType<ProxiedViewController>()) {
					using (new NSAutoreleasePool()) {
						RenderTheViewController (viewController, context);
					}
				}
				foreach (var view in xib.Objects.OfType<ProxiedView>()) {
					using (new NSAutoreleasePool()) {
						RenderTheView (view, context);
					}
				}

				return;
			}

			var sb = context.ModelObject as Storyboard;
			if (sb != null) {
				foreach (var scene in sb.Scenes) {
					using (new NSAutoreleasePool()) {
						RenderTheScene (scene, context);
					}
				}
				return;
			}

			var rootScene = context.ModelObject as Scene;
			if (rootScene != null) {
				using (new NSAutoreleasePool()) {
					RenderTheScene(rootScene, context);
				}
				return;
			}

			var rootViewController = context.ModelObject as ProxiedViewController;
			if (rootViewController != null) {
				using (new NSAutoreleasePool()) {
					RenderTheViewController(rootViewController, context);
				}
				return;
			}

			var rootView = context.ModelObject as ProxiedView;
			if (rootView != null) {
				using (new NSAutoreleasePool()) {
					RenderTheView(rootView, context);
				}
				return;
			}

			var uiKitObject = context.ModelObject as ProxiedUiKitObject;
			if (uiKitObject != null)
				Renderer.Preflight(uiKitObject);
		}

		/// <summary>
		/// Any exception is stored on the model with SetError rather than thrown, so one failing
		/// view does not stop Render from drawing the remaining items.
		/// </summary>
		static void RenderTheView(ProxiedView view, ParseContext context)
		{
			try
			{
				RenderTheViewCore(view, context);
			}
			catch (Exception ex)
			{
				view.SetError(ex);
			}
		}

		/// <summary>
		/// The steps run in this order: preflight, apply metrics, lay out, pin views to their model
		/// frames with temporary constraints, refresh frames, render recursively, refresh again,
		/// and attach real constraints, which drop temporary ones where a view is constrained. The
		/// view is then laid out again, frames are stored for the constraint phase, intrinsic sizes
		/// and ambiguity are recorded, and the view's original location is restored.
		/// </summary>
		static void RenderTheViewCore(ProxiedView view, ParseContext context)
		{
			var window = (UIWindow) context.Window;

			var uiView = view.ProxiedObject as UIView;

			// Get the view frame before we do crazy stuff to it.
			var originalLocation = view.Frame.Location;
			// The live UIView's location takes priority over the model frame. Both are read before
			// any layout below can move the view.
			if (uiView != null)
			{
				originalLocation = new PointF((float)uiView.Frame.Location.X, (float)uiView.Frame.Location.Y);
			}

			Renderer.Preflight(view);

			// try to figure out what metrics this view was rendered at.
			var metrics = view.SimulatedMetrics;
			// For a view placed directly in a xib that carries its own simulated metrics, the
			// storyboard computes the metrics whenever a storyboard context exists.
			if (context.Storyboard != null && view.Parent is Xib && view.HasSimulatedMetrics)
				metrics = context.Storyboard.CalculateMetrics(view);

			Renderer.ApplyMetrics(metrics, window, view, view.ProxiedObject);

			if (uiView != null)
			{
				try
				{
					// The window's root controller view is laid out before the view itself. An
					// exception here is recorded on the model, and rendering continues with the
					// remaining steps.
					window.RootViewController.View.SetNeedsLayout();
					window.RootViewController.View.LayoutIfNeeded();
					uiView.SetNeedsLayout();
					uiView.LayoutIfNeeded();
				}
				catch (Exception ex)
				{
					view.SetError(ex);
				}

			}

			// Temporary width, height, leading and top constraints hold each eligible view at its
			// model frame until AttachConstraints decides whether real constraints replace them.
			CreateConstraintsForFrame(view);

			RefreshFrames(view, context, false);

			RecursiveRender(window, view);

			RefreshFrames(view, context, false);

			AttachConstraints(view, context);
				
			try{
				if (uiView != null){
					uiView.LayoutIfNeeded();
				}
				// Passing true stores these frames for the constraint-update phase in the model,
				// separate from the frames stored earlier with false.
				RefreshFrames (view, context, true);
			} catch (Exception ex) {
				view.SetError (ex);
			}
			RefreshSizeProperties(view);

			// Restore the view's frame to the original location.
			view.SetFrame(new RectangleF(originalLocation, view.Frame.Size), false);

			// Only views with constraints affecting them also get ConstrainedFrame moved back to
			// the original location. Its constrained size is kept.
			if (Constraint.HasConstraintsAffecting(view))
				view.ConstrainedFrame = new RectangleF(originalLocation, view.ConstrainedFrame.Size);
		}

		/// <summary>
		/// Placeholder objects are skipped entirely. For each outlet, the object's public and
		/// non-public instance properties are scanned for one whose Export selector, or its
		/// property name when the selector is null, equals the outlet's property. That property is
		/// set to the cached destination, with a placeholder replaced by its ActualObject. An
		/// outlet with no matching property or no cached destination is skipped. An exception stops
		/// the remaining outlets of this model and is stored with SetError.
		/// </summary>
		static void AttachOutlets(ProxiedUiKitObject model, ParseContext context)
		{
			if (model == null || model.ProxiedObject == null)
			return;

			var obj = model.ProxiedObject;
			if (obj is IPlaceholder)
				return;

			var type = obj.GetType();

			try
			{
				foreach (var outlet in model.Outlets)
				{
					// The property list is fetched again for every outlet, and the break below
					// means the first matching property is the only one set.
					var typeProperties = type 
						.GetProperties (
							BindingFlags.NonPublic |
							BindingFlags.Instance | 
							BindingFlags.Public
						);
					foreach (var property in typeProperties)
					{
						var attribute = property.GetCustomAttribute<ExportAttribute>(true);
						if (!(attribute != null && outlet.Property == (attribute.Selector ?? property.Name)))
							continue;
						object destination;
						if (!context.Cache.TryGetValue(outlet.Destination, out destination))
							continue;
						
						var placeHolder = destination as IPlaceholder;
						if (placeHolder != null)
							destination = placeHolder.ActualObject;
						
						property.SetValue(obj, destination);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				model.SetError(ex);
			}
		}

		static void AttachConstraints(Scene scene, ParseContext context)
		{
			if (scene == null)
				return;
			AttachConstraints(scene.ViewController, context);
		}

		/// <summary>
		/// The controller is handed down so constraints involving its layout guides can be built
		/// against it.
		/// </summary>
		static void AttachConstraints(ProxiedViewController controller, ParseContext context)
		{
			if (controller == null)
				return;
			AttachConstraints (controller.View, context, (UIViewController) controller.ProxiedObject);
		}

		/// <summary>
		/// Collects the view's installed native constraints, leaving out those that involve a
		/// layout guide. When a controller is known, it adds the layout-guide constraints, creating
		/// any that are missing. If any collected constraint, or any constraint from the parent
		/// view, references this view, the view's temporary frame constraints are removed. The
		/// method then recurses into subviews, passing this view's constraints down as their
		/// parentConstraints. This view's own constraints are added only after the recursion.
		/// </summary>
		private static void AttachConstraints(ProxiedView view, ParseContext context, UIViewController parentController = null, NSLayoutConstraint[] parentConstraints = null)
		{
			NSLayoutConstraint[] nativeConstraints = null;

			if (view == null)
				return;

			UIView uiView;

			if ((uiView = view.ProxiedObject as UIView) != null) {
				IEnumerable<NSLayoutConstraint> constraints = from c in view.Constraints
						where c.Installed && !UIKitParser.IsLayoutGuideInvolvedIn(context, c)
						let s = c.ProxiedObject as NSLayoutConstraint
						where s != null
						select s;
						
					// parentController is passed unchanged to every subview, so layout-guide
					// constraints stored on any view in the tree are included.
					if (parentController != null) {
							constraints = Enumerable.Concat<NSLayoutConstraint> (constraints,
								from c in view.Constraints
								where c.Installed && UIKitParser.IsLayoutGuideInvolvedIn (context, c)
								select UIKitParser.CreateLayoutGuideConstraintIfNecessary (context, parentController, c));
					}
					
					nativeConstraints = constraints.ToArray<NSLayoutConstraint> ();

				// Views that translate autoresizing masks keep their temporary constraints.
				// Example: a label whose leading constraint is stored on its superview is found
				// through parentConstraints, so its temporary width, height, leading and top
				// constraints are all removed.
				if (!view.TranslatesAutoresizingMaskIntoConstraints
				    && UIKitParser.IsConstrained(uiView, nativeConstraints, parentConstraints)) {
					if (view.TemporaryConstraints != null)
							uiView.RemoveConstraints((NSLayoutConstraint[]) view.TemporaryConstraints);
					// TemporarySuperviewConstraints were added to the superview in
					// CreateConstraintsForFrame, so they are removed from uiView.Superview rather
					// than from uiView.
					if (view.TemporarySuperviewConstraints != null)
							uiView.Superview.RemoveConstraints((NSLayoutConstraint[]) view.TemporarySuperviewConstraints);
				}
			}

			foreach (var subview in view.Subviews)
				AttachConstraints(subview, context, parentController, nativeConstraints);

			// uiView is non-null whenever nativeConstraints is, because both are set only inside
			// the UIView branch above.
			if (nativeConstraints != null && nativeConstraints.Length > 0)
				uiView.AddConstraints(nativeConstraints);
		}

		private static void CreateConstraintsForFrame(ProxiedViewController model)
		{
			if(model.View != null)
				CreateConstraintsForFrame(model.View);
		}

		/// <summary>
		/// A view qualifies when it can be constrained, has a superview and does not translate
		/// autoresizing masks. Such a view gets width and height constraints on itself and leading
		/// and top constraints on its superview, matching its model frame. These are stored in
		/// TemporaryConstraints and TemporarySuperviewConstraints so AttachConstraints can remove
		/// them. The method recurses into every subview, even when this view did not qualify.
		/// </summary>
		private static void CreateConstraintsForFrame(ProxiedView model)
		{
			var view  = model.ProxiedObject as UIView;
			var superView = view?.Superview;

			if(model.CanConstrain && view != null && superView != null && !view.TranslatesAutoresizingMaskIntoConstraints) {

				// Constants come from the alignment rect for the model frame, so a view with
				// non-zero alignment insets gets constants adjusted by those insets instead of the
				// raw frame.
				CGRect rectangle = view.AlignmentRectForFrame(model.Frame);
				var width = NSLayoutConstraint.Create (view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1.0f, rectangle.Width);
				var height = NSLayoutConstraint.Create (view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1.0f, rectangle.Height);

				// A stack view's installed supporting constraints are added briefly, on the stack
				// view and on its superview, so UIKit can report which layout variables are still
				// ambiguous. They are removed again right after the query.
				if(model is ProxiedStackView && model.Subviews.Length > 0)
				{
					var parentView = (UIView)model.ProxiedObject;
					// grandParentView is the stack view's superview, which is non-null because the
					// outer condition required superView.
					var grandParentView = parentView.Superview;

					Constraint[] constraints = (from c in model.GetSupportingConstraints()
												where c.Installed
												select c).ToArray();

					var parentConstraints = (from c in constraints 
											 where c.ParentView == model 
											 select (NSLayoutConstraint)c.ProxiedObject)
						.Where(o => o != null).ToArray();


					var grandParentChildConstraints = (from c in constraints 
													   where c.ParentView == model.Parent 
													   select (NSLayoutConstraint)c.ProxiedObject)
						.Where(o => o != null).ToArray();


					parentView.AddConstraints(parentConstraints);
					grandParentView.AddConstraints(grandParentChildConstraints);

					var ambiguousTypes = parentView.GetLayoutVariablesWithAmbiguousValue().ToArray();

					parentView.RemoveConstraints(parentConstraints);
					grandParentView.RemoveConstraints(grandParentChildConstraints);

					// Example: a stack view with installed constraints where only Height is
					// ambiguous keeps its temporary width and gets no temporary height. With no
					// installed supporting constraints it gets neither.
					if (constraints.Length == 0 || ambiguousTypes.Any(t => t == ConstraintTypeFlags.Width))
						width = null;

					if (constraints.Length == 0 || ambiguousTypes.Any(t => t == ConstraintTypeFlags.Height))
						height = null;
				}

				// Arranged subviews of a stack view get a temporary width or height only for a
				// dimension that has no intrinsic size (NoIntrinsicMetric). They never get leading
				// or top constraints, because of the check below.
				if (model.Parent is ProxiedStackView) {
					model.TemporaryConstraints = (from t in new [] {
							view.IntrinsicContentSize.Width == UIView.NoIntrinsicMetric ? width : null,
							view.IntrinsicContentSize.Height == UIView.NoIntrinsicMetric ? height : null }
												  where t != null
												  select t).ToArray();
				} else {
					model.TemporaryConstraints = (from t in new [] { width, height }
												  where t != null
												  select t).ToArray();
				}
				if (model.TemporaryConstraints != null)
					view.AddConstraints((NSLayoutConstraint[])model.TemporaryConstraints);

				if (!(model.Parent is ProxiedStackView))
				{
					model.TemporarySuperviewConstraints = new[]
					{
						NSLayoutConstraint.Create (view, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Leading, 1.0f, rectangle.X),
						NSLayoutConstraint.Create (view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, superView, NSLayoutAttribute.Top, 1.0f, rectangle.Y)
					};
					superView.AddConstraints((NSLayoutConstraint[])model.TemporarySuperviewConstraints);
				}
			}
			foreach (var subview in model.Subviews)
			{
				CreateConstraintsForFrame(subview);
			}
		}


		/// <summary>
		/// Returns true if any constraint in either set has the view as its first or second item. A
		/// null parentConstraints counts as empty, but newConstraints must be non-null.
		/// </summary>
		static bool IsConstrained(UIView view, NSLayoutConstraint[] newConstraints, System.Collections.Generic.IEnumerable<NSLayoutConstraint> parentConstraints)
		{
			return Enumerable.Concat<NSLayoutConstraint>(newConstraints, parentConstraints ?? Enumerable.Empty<NSLayoutConstraint>()).Any<NSLayoutConstraint> (c => c.FirstItem == view || c.SecondItem == view);
		}

		/// <summary>
		/// Each item id is resolved through context.Cache, and the constraint counts as involving a
		/// layout guide when either resolved object implements IUILayoutSupport. Ids that are null
		/// or not cached do not count.
		/// </summary>
		private static bool IsLayoutGuideInvolvedIn(ParseContext context, Constraint c) {
			object destination;
			if (c.FirstItem != null && context.Cache.TryGetValue(c.FirstItem, out destination) && destination is IUILayoutSupport)
				return true;
			return c.SecondItem != null && context.Cache.TryGetValue(c.SecondItem, out destination) && destination is IUILayoutSupport;
		}

		/// <summary>
		/// Maps each designer attribute to the UIKit attribute of the same name. None and any
		/// unlisted value map to NoAttribute.
		/// </summary>
		private static NSLayoutAttribute DesignerLayoutAttributeToUIKitLayoutAttribute(LayoutAttribute attribute) {
			switch (attribute)
			{
				case LayoutAttribute.None:return NSLayoutAttribute.NoAttribute;
				case LayoutAttribute.Width:return NSLayoutAttribute.Width;
				case LayoutAttribute.Height:return NSLayoutAttribute.Height;
				case LayoutAttribute.Left:return NSLayoutAttribute.Left;
				case LayoutAttribute.Right:return NSLayoutAttribute.Right;
				case LayoutAttribute.Top:return NSLayoutAttribute.Top;
				case LayoutAttribute.Bottom:return NSLayoutAttribute.Bottom;
				case LayoutAttribute.Leading:return NSLayoutAttribute.Leading;
				case LayoutAttribute.Trailing:return NSLayoutAttribute.Trailing;
				case LayoutAttribute.CenterX:return NSLayoutAttribute.CenterX;
				case LayoutAttribute.CenterY:return NSLayoutAttribute.CenterY;
				case LayoutAttribute.Baseline:return NSLayoutAttribute.Baseline;
				case LayoutAttribute.FirstBaseline:return NSLayoutAttribute.FirstBaseline;
				case LayoutAttribute.LeftMargin:return NSLayoutAttribute.LeftMargin;
				case LayoutAttribute.RightMargin:return NSLayoutAttribute.RightMargin;
				case LayoutAttribute.TopMargin:return NSLayoutAttribute.TopMargin;
				case LayoutAttribute.BottomMargin:return NSLayoutAttribute.BottomMargin;
				case LayoutAttribute.LeadingMargin:return NSLayoutAttribute.LeadingMargin;
				case LayoutAttribute.TrailingMargin:return NSLayoutAttribute.TrailingMargin;
				case LayoutAttribute.CenterXWithinMargins:return NSLayoutAttribute.CenterXWithinMargins;
				case LayoutAttribute.CenterYWithinMargins:return NSLayoutAttribute.CenterYWithinMargins;
				default:
					return NSLayoutAttribute.NoAttribute;
			}
		}

		/// <summary>
		/// Returns the existing native constraint if there is one. Otherwise both items are
		/// resolved from the cache, where a missing id leaves the item null, and a new constraint
		/// is created and stored on the model so later calls reuse it. Relation is cast directly,
		/// so designer relation values must share NSLayoutRelation's numbering.
		/// </summary>
		private static NSLayoutConstraint CreateLayoutGuideConstraintIfNecessary(ParseContext context, UIViewController controller, Constraint constraint) {
			if (constraint.ProxiedObject != null) {
				return (NSLayoutConstraint) constraint.ProxiedObject;
			}
			object destination1;
			context.Cache.TryGetValue(constraint.FirstItem, out destination1);
			object destination2;
			context.Cache.TryGetValue(constraint.SecondItem, out destination2);
			NSLayoutConstraint  nativeConstraint = NSLayoutConstraint.Create ((INativeObject) destination1, 
				UIKitParser.DesignerLayoutAttributeToUIKitLayoutAttribute (constraint.FirstAttribute), 
				(NSLayoutRelation) constraint.Relation, 
				(INativeObject) destination2, 
				UIKitParser.DesignerLayoutAttributeToUIKitLayoutAttribute (constraint.SecondAttribute), 
				(nfloat) constraint.Multiplier, 
				(nfloat) constraint.Constant);
			constraint.ProxiedObject = nativeConstraint;
			return nativeConstraint;
		}

		/// <summary>
		/// The base gets the first chance. Otherwise the element name is mapped to a type, a valid
		/// customClass narrows that type, controller classes are swizzled, and the element's id is
		/// looked up in the cache. Only when the id is absent or empty is a new object created.
		/// Creation prefers a TypeInstantiators delegate, then the Activator path, which also gives
		/// IComponent results a DesignerSite.
		/// </summary>
		protected override object InstantiateNativeObject(ParseContext context, out ProxiedException error)
		{
			var rv = base.InstantiateNativeObject(context, out error);
			if (rv != null)
				return rv;

			Type type;
			if (!context.LocalName.XmlTypeToClrType(out type, context.IsWatchKitStoryboard) || type == null)
			{
				return null;
			}

			var viewType = type;
			var customClass = context.AsXElement.AttributeOrDefault("customClass");
			var cci = ((CustomClassManager)context.CustomClassManager).TryGetCustomClassInfo(customClass);
			if (cci != null)
			{
				// Example: for an element mapped to UIButton, a custom class derived from UIButton
				// is created in its place. A custom class not derived from UIButton records the
				// error, and a plain UIButton is created.
				if (type.IsAssignableFrom(cci.Type))
				{
					viewType = cci.Type;
				}
				else
				{
					error = new ProxiedException(string.Format("Custom class of type '{0}' is not a subclass of '{1}'", cci.Type.FullName, viewType.FullName));
					cci = null;
				}
			}

			// HACK: For some reason it doesn't seem to handle init on UIKit.UICollectionViewLayout to instantiate UIKit.UICollectionViewFlowLayout
			if (viewType == typeof (UICollectionViewLayout))
				viewType = typeof (UICollectionViewFlowLayout);

			// The swizzle is installed before the controller exists, so the replaced loadView is
			// in place when its view is first loaded.
			if (typeof (UIViewController).IsAssignableFrom (viewType))
			{
				SwizzleViewController(viewType);
			}
			Func<ParseContext, object> func = null;
			var id = context.AsXElement.GetId();
			// An element whose id is already cached reuses that object as rv, and nothing new is
			// created. An element without an id always creates a new object.
			if (string.IsNullOrEmpty(id) || !context.Cache.TryGetValue(id, out rv))
			{
				try
				{
					if (InstantiateObjectMethods.TryGetValue(viewType, out func)) {
						rv = func(context);
					} else {
						// A recorded static-constructor failure of the custom class is rethrown
						// here, so it takes the same fallback path as any creation failure.
						if (cci != null && cci.StaticCtorException != null)
							throw cci.StaticCtorException;

						rv = InstantiateNativeObject(context, viewType, cci);
						var comp = rv as System.ComponentModel.IComponent;
						if (comp != null)
							comp.Site = new Server.DesignerSite();
					}
				} catch (Exception e) {
					// The error is kept and a fallback is chosen from the mapped type. UIView, or
					// an unsupported UIView subclass, gets an error placeholder view. An
					// unsupported controller type gets an error placeholder controller. Otherwise,
					// if no TypeInstantiators delegate was tried, the mapped type is created
					// without the custom class. If a delegate had failed, the error is logged and
					// null returned. The fallback creation is outside the try, so its own
					// exceptions propagate.
					error = new ProxiedException(e);

					if (type == typeof(UIView) || (!type.IsSupported() && typeof(UIView).IsAssignableFrom(type)))
						rv = new PlaceholderView(viewType.Name, PlaceholderStyle.Error | PlaceholderStyle.CenterView, viewType, null);
					else if (!type.IsSupported() && typeof(UIViewController).IsAssignableFrom(type))
						rv = new PlaceholderViewController(viewType.Name, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController, viewType, null);
					else {
						if (func == null)
						{
							if (InstantiateObjectMethods.TryGetValue(type, out func)) {
								rv = func(context);
							} else {
								rv = InstantiateNativeObject(context, type, null);
							}
						} else {
							LoggingService.LogError ("Could not create: {0}{1}{2}", viewType, Environment.NewLine, e);
							return null;
						}
					}
				}
			}

			return rv;
		}

		/// <summary>
		/// SceneKit views become placeholders. On iOS 8 and later, UISearchDisplayController is
		/// swapped for UISearchController. Unsupported types become error placeholders for
		/// controllers and views, null for gesture recognizers, and an exception for anything else.
		/// UIStackView is swapped for DesignerStackView. Without custom class info, the default
		/// constructor runs. With it, the native object is allocated through the registered class
		/// and wrapped. Each created controller is registered in SwizzledViews.
		/// </summary>
		static object InstantiateNativeObject(ParseContext context, Type type, CustomClassInfo cci = null)
		{
			if (typeof(SCNView).IsAssignableFrom(type))
				return new PlaceholderView("Scene Kit View", PlaceholderStyle.CenterView, type, null);

			// The swap happens before the support check, so the substitute type is the one checked
			// and created.
			if (typeof(UISearchDisplayController).IsAssignableFrom(type) && ServerParser.AtLeastiOS8)
				type = typeof(UISearchController);
			// if we don't support the device type, get a placeholder
			if (!NativeExtensions.IsSupported(type))
			{
				if (typeof(UIViewController).IsAssignableFrom(type))
					return new PlaceholderViewController(type.Name, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController, type, null);
				if (typeof(UIView).IsAssignableFrom(type))
					return new PlaceholderView(type.Name, PlaceholderStyle.Error | PlaceholderStyle.CenterView, type, null);
				if (typeof(UIGestureRecognizer).IsAssignableFrom(type))
					return null;

				throw new NotSupportedException(string.Format("Could not create a placeholder for the unsupported type '{0}'", type.FullName));
			}

			#pragma warning disable 618
			if (typeof(UIStackView) == type)
				type = typeof(DesignerStackView);
			#pragma warning restore 618
				
			object rv;
			if (cci == null)
				rv = Activator.CreateInstance(type);
			else
			{
				var @class = new Class(type);
				// A zero class handle means no Objective-C class is registered for the type, so
				// creation stops with NotSupportedException.
				if (@class.Handle == IntPtr.Zero)
					throw new NotSupportedException("The designer does not support loading third-party Objective-C libraries.");
				// by default iOS would call "init" on our type if we just set the customClass property, so
				// we need to swizzle it to make sure that we call the right "init" instead.
				type.RemoveOverride(NativeExtensions.Selectors.init);

				IntPtr nativeObject;
				var buttonType = context.AsXElement.AttributeOrDefault("buttonType");
				// A UIButton subclass with a buttonType attribute is created through
				// ButtonWithType with the parsed enum, and every other type through AllocInit. The
				// managed object is then built around that native handle by the type's IntPtr
				// constructor.
				if (buttonType != null && type.IsSubclassOf(typeof(UIButton)))
					nativeObject = NativeExtensions.ButtonWithType(@class, ServerTypeSystem.XmlToEnum<UIButtonType>(buttonType));
				else
					nativeObject = NativeExtensions.AllocInit(@class);
				rv = Activator.CreateInstance(type, nativeObject);
			}
			var controller = rv as UIViewController;
			if (controller != null) {
				// The null value means "created, no view parsed yet". Parsing the "view" element
				// replaces it, and SwizzledLoadView builds a placeholder for a controller that
				// still has null.
				SwizzledViews.Add (controller, null);
			}

			return rv;
		}

		/// <summary>
		/// Views that are not drawn live are wrapped in labelled placeholders that keep the
		/// original view and its type. GLKView gets a GLKit placeholder without the original, and a
		/// UIWindow is replaced by an empty UIView. The date picker is wrapped only on iOS 8 and
		/// later. All other views pass through unchanged.
		/// </summary>
		protected override object WrapViewForRendering(object view)
		{
			if (view is MKMapView)
				return new PlaceholderView("Map View", PlaceholderStyle.CenterView, view.GetType(), view);
			if (view is UIWebView)
				return new PlaceholderView("Web View", PlaceholderStyle.CenterView, view.GetType(), view);
			if (view is ADBannerView)
				return new PlaceholderView("Ad Banner View", PlaceholderStyle.CenterView, view.GetType(), view);
			if (view is UIDatePicker && ServerParser.AtLeastiOS8)
				return new PlaceholderView("Date Picker View", PlaceholderStyle.CenterView, view.GetType(), view);
			if (view is GLKView)
				return new GLKPlaceholderView("GL View", PlaceholderStyle.CenterView);
			if (view is SCNView)
				return new PlaceholderView("Scene Kit View", PlaceholderStyle.CenterView, view.GetType(), view);
			if (view is UIWindow)
				return new UIView ();

			return view;
		}

		/// <summary>
		/// An unknown property is only logged, and parsing of the remaining elements continues.
		/// </summary>
		protected override void ParseUnknownProperty(object result, ParseContext context)
		{
			LoggingService.LogError(string.Format("Could not find {0}.{1}", result.GetType(), context.LocalName));
		}

		/// <summary>
		/// Pairs the last models.Length subviews of the bar with the bar item models, in order.
		/// Fixed spaces take the model's width. Each run of flexible spaces shares the gap left
		/// between its neighbours. Spacer views are then placed four points after the previous
		/// subview. Each model receives its subview's frame, plus that subview as its proxied
		/// object if it had none. A hidden bar is left untouched.
		/// </summary>
		static void RefreshFramesForBarSubviews(UIView bar, ProxiedView[] models, bool startConstraintUpdatePhase)
		{
			if (bar.Hidden)
				return;
			bar.LayoutIfNeeded();

			// Example: with 5 subviews and 3 models, Skip(2) leaves the last three subviews to
			// pair with models 0, 1 and 2.
			var subviews = bar.Subviews.Skip(bar.Subviews.Length - models.Length).ToArray();
			for (int i = 0; i < models.Length; i++) {
				if (subviews[i] is FixedSpaceView)
					subviews[i].Frame = new RectangleF(0, 0, (float)((ProxiedBarButtonItem)models[i]).Width.GetValueOrDefault(), 0);
			}

			// BUG: will probably break if there are multiple flexible space bar button items in a row
			for (int i = 0; i < models.Length;) {
				if (subviews[i] is ProxiedBarSpaceView) {
					int k = i;
					int flexibleCount = 0;
					// widthTaken starts at the right edge of the subview before the run of
					// spacers, or at 0 when the run starts the bar.
					var widthTaken = k == 0 ? 0 : subviews[k - 1].Frame.Right;
					while (k < subviews.Length && subviews[k] is ProxiedBarSpaceView) {
						if (subviews[k] is FixedSpaceView) {
							widthTaken += subviews[k].Frame.Width;
						} else {
							if (subviews[k] is FlexibleSpaceView)
								flexibleCount++;
						}
						k++;
					}
					// Worked example: the bar is 320 wide, and a trailing run after an item ending
					// at 100 holds one 20-point fixed space and two flexible spaces. widthTaken =
					// 120, available = 320 - 4 - 120 = 196, minus 2 * 8 = 180, so each flexible
					// space becomes (int)(180 / 2) = 90 wide.
					var availableWidth = ((k == subviews.Length ? bar.Frame.Width - 4 : subviews[k].Frame.Left) - widthTaken);

					availableWidth = (nfloat) Math.Max (0, availableWidth - (flexibleCount * 8));
					for (int j = i; j < k; j++) {
						if (subviews[j] is FlexibleSpaceView)
							subviews[j].Frame = new RectangleF (0, 0, (int)(availableWidth / flexibleCount), 0);
					}

					// i jumps past the whole run, so each run of spacers is sized once.
					i = k;
				} else {
					i++;
				}
			}

			for (int i = 0; i < models.Length; i++)
			{
				var view = subviews[i];
				// A spacer's X is 4 plus the previous subview's right edge (4 for the first), and
				// its height is the bar's height. Non-spacer items keep the frames UIKit gave
				// them.
				if (view is ProxiedBarSpaceView)
					view.Frame = new CGRect(4 + (i == 0 ? 0 : subviews[i - 1].Frame.Right), 0, view.Frame.Width, bar.Frame.Height);

				models[i].SetFrame(subviews[i].Frame.ToRectangleF(), startConstraintUpdatePhase);
				// An existing proxied object is kept, and the native subview is filled in only
				// when the model had none.
				models[i].ProxiedObject = models[i].ProxiedObject ?? view;
			}
		}

		/// <summary>
		/// A scene without a controller renders nothing.
		/// </summary>
		static void RenderTheScene(Scene scene, ParseContext context)
		{
			if (scene.ViewController != null) {
				RenderTheViewController(scene.ViewController, context);
			}
		}

		/// <summary>
		/// Any exception is stored on the controller model, so Render moves on to the next item.
		/// </summary>
		static void RenderTheViewController(ProxiedViewController model, ParseContext context)
		{
			try
			{
				RenderTheViewControllerCore(model, context);
			}
			catch (Exception ex)
			{
				model.SetError(ex);
			}
		}

		/// <summary>
		/// Storyboard metrics replace the model's own simulated metrics whenever a storyboard
		/// exists. WatchKit controllers get metrics applied before preflight, and others get them
		/// after tab bar setup. The view is forced to load, and a failure replaces it with a
		/// placeholder that takes over the children. Then come temporary frame constraints, tab
		/// children, a frame refresh, recursive render, Renderer.Render, another refresh, real
		/// constraints, layout, a final constraint-phase refresh and size properties.
		/// </summary>
		static void RenderTheViewControllerCore(ProxiedViewController model, ParseContext context)
		{
			var window = (UIWindow) context.Window;
			var controller = (UIViewController) model.ProxiedObject;

			// try to figure out what metrics this view was rendered at.
			var metrics = model.SimulatedMetrics;

			// try to figure out what metrics this view is rendered at
			if (context.Storyboard != null)
				metrics = context.Storyboard.CalculateMetrics(model);

			if (model.IsWatchKitStoryboard) {
				controller.View.LayoutIfNeeded ();
				Renderer.ApplyMetrics (metrics, window, model, controller);
			}

			Renderer.Preflight(model);

			// force loading of view to cause side-effects
			// like GLKit swizzling.
			try {
				// Reading View loads it if needed, which runs the swizzled loadView. GC.KeepAlive
				// only keeps the read from being dropped.
				GC.KeepAlive (controller.View);
			} catch (Exception ex) {
				// Immediately set the error so we can at least
				// render and add sub views for the children views.
				model.SetError(ex);
				// The placeholder is titled with the controller's raw type name. Unlike
				// SwizzledLoadView, the UI prefix is not stripped.
				controller.View = new PlaceholderView (controller.GetType ().Name, PlaceholderStyle.ViewController);
				
				// scraps the children, but we need them to at least render.
				if (model.View != null) {
					foreach (var child in model.View.Subviews) {
						var childView = (UIView) child.ProxiedObject;
						if (childView != null) {
							// Each child's UIView is detached from its current parent and added to
							// the placeholder, so the children still render after the load
							// failure.
							childView.RemoveFromSuperview();
							controller.View.AddSubview (childView);
						}
					}
				}				
			}

			// yet another iOS7ism. no matter what we do with the height and width, adopt the height and width
			// that gets the frame right.
			if (controller.View != null) {
				var frame = controller.View.Frame;
				// Example: a frame of (0, 20, 320, 460) becomes (0, 0, 320, 480). Y moves up by 20
				// and the height grows by 20, so the bottom edge stays at 480.
				if (frame.Y == 20) {
					frame.Y = 0;
					frame.Height += 20;
					controller.View.Frame = frame;
				}
			}

			CreateConstraintsForFrame (model);

			// hello, UITabBarController? nice view, would be a shame if it became the child view controller of your tab view items
			if (controller is UITabBarController)
			{
				// Tab bar frames are refreshed before the tab children are attached to the
				// controller.
				RefreshFrames(((ProxiedTabBarController)model).TabBar, context, false);
				if (context.Storyboard != null) {
					// Only segues whose RichKind is "tab" are followed. Destinations that cannot
					// be found, or that have no UIViewController, are skipped.
					var segues = model.Segues.Where (s => s.RichKind == "tab");
					foreach (var segue in segues) {
						var destinationModel = context.Storyboard.FindById (segue.Destination) as ProxiedViewController;
						if (destinationModel != null && destinationModel.ProxiedObject is UIViewController) {
							var childController = (UIViewController)destinationModel.ProxiedObject;
							var parent = model.ProxiedObject as UIViewController;
							// If the child is currently the window's root, the tab bar controller
							// becomes root first, so the child is not left as root while also
							// being added as a child.
							if (window.RootViewController == childController && parent != null) {
								window.RootViewController = parent;
							}
							controller.AddChildViewController(childController);
						}
					}
				}
			}
				
			// don't apply metrics to watch storyboards since we apply them earlier
			if (!model.IsWatchKitStoryboard)
				Renderer.ApplyMetrics(metrics, window, model, controller);

			// This first refresh stores initial frames before anything is rendered.
			RefreshFrames(model, context, metrics, false);

			if (model.View != null)
				RecursiveRender(window, model.View);

			var watchInterface = model as ProxiedWKInterfaceController;
			if (watchInterface != null)
			{
				foreach (var child in watchInterface.Subviews)
					RecursiveRender(window, child);
			}

			// The controller itself is rendered after its view tree, and frames are refreshed
			// again right after.
			Renderer.Render(metrics, window, model, controller);
			RefreshFrames(model, context, metrics, false);

			AttachConstraints(model, context);

			// gotta run this again AFTER we attach the constraints, but don't apply the frame change
			// We need to do this BEFORE we call RefreshFrames with metrics, since that is how metrics deals
			// with watchkit controllers.
			controller.View.SetNeedsLayout();
			// This layout runs after constraints are attached, so the final refresh below reads
			// constraint-driven frames.
			controller.View.LayoutIfNeeded();

			RefreshFrames(model, context, metrics, true);
			RefreshSizeProperties(model.View);
		}

		/// <summary>
		/// The status bar frame is stored, or empty when the metrics have no status bar. Layout
		/// guide lengths are copied only when the controller's view is loaded. The view, watch
		/// interface children, navigation bar and toolbar (unless hidden), tab bar, tab bar item,
		/// navigation item and toolbar items are then refreshed. Most go through
		/// FixFrameRelativeToScene, so their Y is measured from the window.
		/// </summary>
		static void RefreshFrames(ProxiedViewController model, ParseContext context, SimulatedMetricsContainer metrics, bool startConstraintUpdatePhase)
		{
			if (model == null)
				return;

			if (metrics.StatusBar == null)
				model.StatusBarFrame = RectangleF.Empty;
			else
				model.StatusBarFrame = UIApplication.SharedApplication.GetStatusBarFrame().ToRectangleF();

			// NOTE: we don't have to do anything for autoresizing masks since they were already set on the UIView object.
			// updating the constraints isn't enough to update the frames either.
			var controller = (UIViewController) model.ProxiedObject;
			if (model.LayoutGuides != null && controller.IsViewLoaded)
			{
				foreach (var layoutGuide in model.LayoutGuides) {
					layoutGuide.Length = (float)((IUILayoutSupport)layoutGuide.ProxiedObject).Length;
				}
			}
			
			if (model.View != null)
				FixFrameRelativeToScene(model.View, (UIView) model.View.ProxiedObject, context, startConstraintUpdatePhase);

			if (model is ProxiedWKInterfaceController)
			{
				var watchInterface = (ProxiedWKInterfaceController)model;
				var scrollView = watchInterface.NativeScrollView as UIScrollView;
				// The watch children are shifted by the scroll view's top content inset, or by 0
				// when there is no scroll view.
				var contentOffset = scrollView != null ? GetScrollViewContentOffset(scrollView) : 0;

				foreach (var child in watchInterface.Subviews)
					FixFrameRelativeToScene(child, (UIView) child.ProxiedObject, context, startConstraintUpdatePhase, contentOffset);
			}
			
			if (model is ProxiedNavigationController) {
				var pnc = (ProxiedNavigationController)model;
				var nc = (UINavigationController)controller;
				if (pnc.NavigationBar != null && !pnc.NavigationBarHidden)
					FixFrameRelativeToScene(pnc.NavigationBar, nc.NavigationBar, context, startConstraintUpdatePhase);
				if (pnc.Toolbar != null && !pnc.ToolbarHidden)
					FixFrameRelativeToScene(pnc.Toolbar, nc.Toolbar, context, startConstraintUpdatePhase);
			}
			
			if (model is ProxiedTabBarController)
				RefreshFrames(((ProxiedTabBarController)model).TabBar, context, startConstraintUpdatePhase);

			// The tab bar item's Y is measured against the tab bar controller's tab bar, not
			// against the item's own view.
			if (model.TabBarItem != null && controller.TabBarController != null)
				FixFrameRelativeToScene(model.TabBarItem, controller.TabBarController.TabBar, context, startConstraintUpdatePhase);
			
			if (model.NavigationItem != null && controller.NavigationController != null)
				RefreshFrames(model.NavigationItem, context, startConstraintUpdatePhase);

			// Uses the controller's navigation controller, or the controller itself when it is
			// one.
			var navigationController = controller.NavigationController ?? controller as UINavigationController;
			if (navigationController != null && model.ToolbarItems != null && model.ToolbarItems.Count > 0)
			{
				// Refresh the layout to avoid calculating from an outdated frame.
				navigationController.View.LayoutIfNeeded();
			
				RefreshFramesForBarSubviews(navigationController.Toolbar, model.ToolbarItems.ToArray(), startConstraintUpdatePhase);
				foreach (var toolbarItem in model.ToolbarItems)
					FixFrameRelativeToScene(toolbarItem, navigationController.Toolbar, context, startConstraintUpdatePhase);
			}
		}

		/// <summary>
		/// The UIView behind the model is resolved first: an item's own view for bar and tab bar
		/// items, the navigation bar for navigation items, otherwise the proxied UIView.
		/// Placeholder intrinsic sizes are applied, and the frame and baseline frame are copied
		/// into the model. The method then applies the content offset and adjusts table footers,
		/// toolbar items, segments, scroll content size, table sections and cells, and collection
		/// view cells. It recurses into subviews, except for segmented controls.
		/// </summary>
		static void RefreshFrames(ProxiedView view, ParseContext context, bool startConstraintUpdatePhase, float contentOffset = 0)
		{
			UIView uiView = null;

			if (view == null)
				return;
			
			if (view.ProxiedObject is UITabBarItem)
				uiView = ((UITabBarItem)view.ProxiedObject).GetView();
			else if (view.ProxiedObject is UINavigationItem && view.Parent is ProxiedNavigationBar)
				uiView = (UIView)((ProxiedNavigationBar)view.Parent).ProxiedObject;
			else if (view.ProxiedObject is UINavigationItem && view.Parent is ProxiedViewController)
				uiView = ((UIViewController)((ProxiedViewController)view.Parent).ProxiedObject).NavigationController?.NavigationBar;
			else if (view.ProxiedObject is UIBarButtonItem)
				uiView = ((UIBarButtonItem)view.ProxiedObject).GetView();
			else if (view.ProxiedObject is UIView)
				uiView = (UIView)view.ProxiedObject;
			
			if (uiView != null)
			{
				// UISegmentedControl and friends can have variable intrinsic size when updating, query for it once.
				if (view.HasPlaceholderIntrinsicWidth || view.HasPlaceholderIntrinsicHeight) {
					try {
						// Only dimensions that have a placeholder value are overridden. Example:
						// placeholder width 100 with no placeholder height on a view whose
						// intrinsic size is (60, 30) sets (100, 30).
						var currentIntrinsicSize = uiView.IntrinsicContentSize;
						if (view.HasPlaceholderIntrinsicWidth)
							currentIntrinsicSize.Width = (nfloat)view.PlaceholderIntrinsicSize.Width;
						if (view.HasPlaceholderIntrinsicHeight)
							currentIntrinsicSize.Height = (nfloat)view.PlaceholderIntrinsicSize.Height;
						uiView.SetIntrinsicContentSize(currentIntrinsicSize);
					} catch (Exception ex) {
						view.SetError(ex);
					}
				}
				
				// frame now reflects constraint changes as much as possible, so store it for drawing in-place.
				view.SetFrame(uiView.Frame.ToRectangleF(), startConstraintUpdatePhase);

				// The baseline view is laid out before its frame is read. A failure is recorded on
				// the model and the frame refresh goes on.
				if (uiView.GetViewForBaselineLayout() != null) {
					try {
						uiView.GetViewForBaselineLayout ().LayoutIfNeeded();
						var baselineFrame = uiView.GetViewForBaselineLayout ().Frame;
						view.BaselineFrame = baselineFrame.ToRectangleF();
					} catch(Exception ex) {
						view.SetError (ex);
					}
				}
			}

			// Example: an offset of 64 moves a stored frame at Y 10 to Y 74 and records (0, -64,
			// 0, 0) as DocumentFrameDelta.
			if (contentOffset != 0)
			{
				var frame = view.GetFrame(startConstraintUpdatePhase);
				frame.Offset(0, contentOffset);
				view.SetFrame(frame, startConstraintUpdatePhase);
				view.DocumentFrameDelta = new RectangleF(0, -contentOffset, 0, 0);
			}

			// HACK: move the footer all the way to the bottom since it didn't do it itself
			if (view is ProxiedTableView)
			{
				var table = (UITableView) view.ProxiedObject;
				// A placeholder footer is stretched from its Y to the table's bottom, so a table
				// 500 high with the footer at Y 300 gives a height of 200. Any other footer is
				// pinned to the bottom at X 0, so a 44-high footer gets Y 456.
				if (table.TableFooterView is PlaceholderView)
				{
					var oldRect = table.TableFooterView.Frame.ToRectangleF();
					var rect = new RectangleF(oldRect.X, oldRect.Y, oldRect.Width, (float)table.Frame.Height - oldRect.Y);
					table.TableFooterView.Frame = rect;
				}
				else if (table.TableFooterView != null)
				{
					var frame = table.TableFooterView.Frame;
					frame.X = 0;
					frame.Y = table.Frame.Height - table.TableFooterView.Frame.Height;
					table.TableFooterView.Frame = frame;
				}
			}

			if (view is ProxiedToolbar)
			{
				RefreshFramesForBarSubviews((UIToolbar)view.ProxiedObject, view.Subviews, startConstraintUpdatePhase);
			}
			
			if (view is ProxiedSegmentedControl) {
				var segmentedControl = (UISegmentedControl)view.ProxiedObject;
				for (int i = 0; i < view.Subviews.Length; i++) {
					// Each segment model takes the ancestor of the segment's info view that is a
					// direct child of the control, so its frame is in the control's coordinates.
					// Segments where no such view is found keep their previous state.
					var segmentView = GetParentUntil(segmentedControl.GetInfoViewForSegment (i), v => v.Superview == segmentedControl);
					if (segmentView != null) {
						view.Subviews [i].ProxiedObject = segmentView;
						view.Subviews [i].SetFrame (segmentView.Frame.ToRectangleF(), startConstraintUpdatePhase);
					}
				}
			} else {
				// update ContentSize and offset subviews by ContentInset, if any
				var subviewContentOffset = 0f;
				var scrollView = uiView as UIScrollView;
				if (scrollView != null) {
					subviewContentOffset = GetScrollViewContentOffset(scrollView);
					// ContentSize is at least the view's own size in each dimension. Example: a
					// 320x480 view with content 320x900 stores 320x900, and with content 100x100
					// it stores 320x480.
					var contentSize = scrollView.ContentSize;
					((VisualObject)view).ContentSize = new SizeF((float) Math.Max(view.Frame.Width, contentSize.Width), (float) Math.Max(view.Frame.Height, contentSize.Height));
				}
				foreach (var subview in view.Subviews)
				{
					RefreshFrames (subview, context, startConstraintUpdatePhase, subviewContentOffset);
					// A navigation item inside a navigation bar gets the bar's full size at origin
					// 0. Children of a bar item keep their size and are moved to origin 0.
					if (subview is ProxiedNavigationItem && view is ProxiedNavigationBar)
						subview.SetFrame(new RectangleF(PointF.Empty, view.GetFrame(startConstraintUpdatePhase).Size), startConstraintUpdatePhase);
					if (view is ProxiedBarItem)
						subview.SetFrame(new RectangleF(PointF.Empty, subview.GetFrame(startConstraintUpdatePhase).Size), startConstraintUpdatePhase);
				}
				var table = view as ProxiedTableView;
				// Prototype tables skip this. Elsewhere each cell gets its row rect made relative
				// to its section's top, and each section is shifted down by the scroll view's top
				// inset.
				if (table != null && !table.IsPrototype) {
					var tblView = (UITableView)uiView;
					var index = 0;
					// set frames for cells in section
					foreach (var section in table.Subviews.OfType<ProxiedTableViewSection>()) {
						var sectionRect = tblView .RectForSection (index).ToRectangleF ();
						var rowIndex = 0;
						foreach (var cell in section.Subviews.OfType<ProxiedTableViewCell>()) {
							var rect = tblView	.RectForRowAtIndexPath (NSIndexPath.FromItemSection (rowIndex, index))	.ToRectangleF ();
							var temp = rect;
							// BUG: don't know why, but can't test it on iOS 6, so this is guesswork
							temp.Y -= sectionRect.Y;
							// On systems before iOS 7, the first row of a grouped table is stored
							// one point shorter.
							if (!AtLeastiOS7 && rowIndex == 0 && tblView.Style == UITableViewStyle.Grouped)
								temp.Height--;
							// Example: a section at Y 100 with a row at Y 144 stores the cell at Y
							// 44, with DocumentFrameDelta (0, 100, 0, 0).
							cell.DocumentFrameDelta = new RectangleF(0, rect.Y - temp.Y, 0, 0);
							cell.SetFrame(temp, startConstraintUpdatePhase);
							rowIndex++;
						}
						sectionRect.Y += subviewContentOffset;
						section.SetFrame(sectionRect, startConstraintUpdatePhase);
						index++;
					}
				}
			}

			var cv = view as ProxiedCollectionView;
			if (cv != null)
			{
				var collectionView = (UICollectionView)cv.ProxiedObject;
				// Cells map by position to items in section 0, and the header and footer use index
				// path (0, 0).
				for (int i = 0; i < cv.Cells.Length; i++) {
					var attributes = collectionView.GetLayoutAttributesForItem(NSIndexPath.FromItemSection(i, 0));
					cv.Cells[i].SetFrame(attributes.Frame.ToRectangleF(), startConstraintUpdatePhase);
				}
				if (cv.HeaderView != null) {
					var attributes = collectionView.GetLayoutAttributesForSupplementaryElement(UICollectionElementKindSectionKey.Header, NSIndexPath.FromItemSection(0, 0));
					cv.HeaderView.SetFrame(attributes.Frame.ToRectangleF(), startConstraintUpdatePhase);
				}
				if (cv.FooterView != null) {
					var attributes = collectionView.GetLayoutAttributesForSupplementaryElement(UICollectionElementKindSectionKey.Footer, NSIndexPath.FromItemSection(0, 0));
					cv.FooterView.SetFrame(attributes.Frame.ToRectangleF(), startConstraintUpdatePhase);
				}
			}
		}

		/// <summary>
		/// Only the top inset is used, and it is narrowed to float.
		/// </summary>
		static float GetScrollViewContentOffset(UIScrollView scroll)
		{
			return (float) scroll.ContentInset.Top;
		}

		/// <summary>
		/// Refreshes the model, then replaces its Y with contentOffset plus the Y of the given
		/// UIView and of every ancestor except a UIWindow. X and size are kept. Example: a view at
		/// Y 10 inside a superview at Y 64 in the window ends at Y 74. The given UIView may be a
		/// bar rather than the model's own view.
		/// </summary>
		static void FixFrameRelativeToScene(ProxiedView model, UIView uiView, ParseContext context, bool startConstraintUpdatePhase, float contentOffset = 0)
		{
			RefreshFrames (model, context, startConstraintUpdatePhase, contentOffset);

			if (model == null || uiView == null)
				return;

			// walk the document object model backwards to figure out how far our frame is
			var heightOffset = contentOffset;
			var view = uiView;
			while (view != null)
			{
				if (!(view is UIWindow)) {
					heightOffset += (float) view.Frame.Y;
				}
				view = view.Superview;
			}

			var frame = model.GetFrame(startConstraintUpdatePhase);
			model.SetFrame(new RectangleF(new PointF(frame.X, heightOffset), frame.Size), startConstraintUpdatePhase);
		}

		/// <summary>
		/// Tests the starting view first, then each superview in turn. Returns the first match, or
		/// null once the top of the hierarchy is passed.
		/// </summary>
		static UIView GetParentUntil(UIView view, Predicate<UIView> predicate)
		{
			for(;;)
			{
				if (predicate(view))
					return view;
				var next = view.Superview;
				if (next == null)
					return null;
				view = next;
			}
		}

		/// <summary>
		/// Stores each UIView's intrinsic size and its ambiguous layout variables. An error is
		/// recorded on that view's model, and the recursion still visits its subviews.
		/// </summary>
		static void RefreshSizeProperties(ProxiedView view)
		{
			if (view == null)
				return;

			try
			{
			var uiView = view.ProxiedObject as UIView;
			if (uiView != null)
			{
				view.IntrinsicSize = uiView.IntrinsicContentSize.ToSizeF();
				view.MissingConstraintTypes = uiView.GetLayoutVariablesWithAmbiguousValue().ToArray();
			}
			}
			catch (Exception ex)
			{
				view.SetError(ex);
			}

			if (view.Subviews != null)
			{
				foreach (var subview in view.Subviews)
					RefreshSizeProperties(subview);
			}
		}

		/// <summary>
		/// Bar button items, tab bar items and navigation items render through their backing view
		/// (the title view for navigation items), with null metrics. Each parent is rendered before
		/// its children, depth first.
		/// </summary>
		static void RecursiveRender(UIWindow window, ProxiedView view)
		{
			var obj = view.ProxiedObject;

			// some views succumb to a bogus instance_respondsToSelector (like UIBarButtonItemCustomView), try this instead.
			if (obj is UIBarButtonItem)
				obj = ((UIBarButtonItem)obj).GetView();
			else if (obj is UINavigationItem)
				obj = ((UINavigationItem)obj).GetTitleView();
			else if (obj is UITabBarItem)
				obj = ((UITabBarItem)obj).GetView();

			Renderer.Render(null, window, view, obj);

			foreach (var child in view.Subviews)
				RecursiveRender(window, child);
		}

		/// <summary>
		/// After the base pass, alpha (default 1) and opaque (default true) are applied. Views
		/// whose id is in ViewsToHide get alpha 0. The hidden attribute is turned into half alpha
		/// while the view stays shown. User-defined runtime attributes are then applied to every
		/// result, view or not.
		/// </summary>
		protected override void ParseElementsAndAttributes(ParseContext context, object result)
		{
			var view = result as UIView;

			base.ParseElementsAndAttributes(context, result);

			var xml = context.AsXElement;

			if (view != null) {
				view.Alpha = (nfloat) xml.AttributeOrDefault("alpha", 1.0f);
				view.Opaque = xml.AttributeOrDefault("opaque", true);

				if (context.ViewsToHide.Contains (context.ModelObject.Id))
					view.Alpha = 0;

				// The 'hidden' attribute is a legacy attribute previously used
				// to show / hide views when outputting different device
				// resolutions. Alpha should be used instead. Setting both
				// attributes is the way the default UIKit plugins currently
				// output controls.  NOTE: Do not set UIView.Hidden so we can
				// use setNeedsDisplay when we reconfigure for metrics.

				if (xml.Attribute("hidden") != null) {
					view.Hidden = xml.Attribute ("hidden").ParseBool ();

					if (view.Hidden) {
						view.Hidden = false;
						// Example: alpha 0.8 with hidden="YES" ends visible at 0.4. A view in
						// ViewsToHide stays at 0, since 0 * 0.5 is 0.
						view.Alpha *= (nfloat)0.5f;
					}
				}
			}

			ParseCustomProperties(context, result);
		}

		/// <summary>
		/// Builds a map from each Export selector, or the property name, to a public instance
		/// property. A later export with the same name overwrites an earlier one. Each runtime
		/// attribute's value is read as a boolean, as an image from the session's resources, or as
		/// the value attribute or a nested parsed value element. layer.cornerRadius on a view goes
		/// to the layer. Enums use Enum.ToObject, and other values pass through ChangeType when not
		/// assignable. Exceptions are logged and set on the model, and the remaining attributes
		/// still run.
		/// </summary>
		void ParseCustomProperties(ParseContext context, object result)
		{
			var attrs = context.AsXElement.Element("userDefinedRuntimeAttributes");
			if (attrs != null) {
				var dict = new Dictionary<string, PropertyInfo> ();
				foreach (var p in result.GetType ().GetProperties (BindingFlags.Instance | BindingFlags.Public)) {
					var exports = p.GetCustomAttributes (typeof(Foundation.ExportAttribute), true);
					foreach (Foundation.ExportAttribute export in exports) {
						dict [export.Selector ?? p.Name] = p;
					}
				}

				foreach (var userDefinedAttr in attrs.Elements ("userDefinedRuntimeAttribute")) {
					PropertyInfo prop = null;
					var keyPath = userDefinedAttr.AttributeOrDefault ("keyPath");
					var view = result as UIView;

					// An attribute is skipped when its keyPath is empty, or when it is not corner
					// radius on a view and no exported property has exactly that name. Corner
					// radius on a non-view result is looked up like any other key.
					if (string.IsNullOrEmpty (keyPath) || 
						(keyPath != "layer.cornerRadius" || view == null) &&
						!dict.TryGetValue (keyPath, out prop))
						continue;

					try {
						object value = null;
						var type = userDefinedAttr.AttributeOrDefault ("type");
						switch (type) {
						case "boolean":
							value = userDefinedAttr.Attribute ("value").ParseBool ();
							break;
						case "image":
							var imageName = userDefinedAttr.AttributeOrDefault ("value");
							if(!string.IsNullOrEmpty(imageName))
								value = ((SessionController)context.Controller).ImageResources.GetImage(imageName);
							break;
						default:
							value = userDefinedAttr.AttributeOrDefault ("value");
							if (value == null) {
								var keyXml = userDefinedAttr.ElementByKey ("value");
								// This continue moves on to the next runtime attribute, because
								// the switch sits inside the foreach.
								if (keyXml == null)
									continue;
								value = base.ParseCore (new ParseContext (context, keyXml));
							}
							break;
						}
						if (keyPath == "layer.cornerRadius" && view != null) {
							view.Layer.CornerRadius = (nfloat) ChangeType (value, typeof(nfloat));
							continue;
						}
						if (prop == null)
							continue;

						LoggingService.LogInfo ("Setting custom property `{0}' to `{1}'", keyPath, value);

						if (prop.PropertyType.IsEnum) {
							value = Enum.ToObject (prop.PropertyType, value);
							prop.SetValue (result, value, null);
						} else {
							if (value != null && !prop.PropertyType.IsAssignableFrom (value.GetType ()))
								value = ChangeType (value, prop.PropertyType);
							prop.SetValue (result, value, null);
						}

					} catch (Exception ex) {
						LoggingService.LogError ("Exception setting custom property:", ex);
						context.ModelObject.SetError (ex);
					}
				}
			}
		}

		/// <summary>
		/// Each "fragment" element appends one run. Its attributes come from the children of the
		/// "attributes" element, keyed by their key attribute. Its text comes from the content
		/// attribute, else a keyed content element, else the empty string. Any other element
		/// returns false so the caller handles it.
		/// </summary>
		protected virtual bool ParseElement(NSMutableAttributedString value, ParseContext context)
		{
			if (context.LocalName == "fragment") {
				var element = context.AsXElement;
				var dict = new NSMutableDictionary ();
				if (element.Element ("attributes") != null) {
					foreach (var x in element.Element ("attributes").Elements()) {
						dict [x.Attribute ("key").Value] = NSObject.FromObject (
							base.ParseCore (new ParseContext (context, x)));
					}
				}
				string content = element.AttributeOrDefault ("content");
				if (string.IsNullOrEmpty (content)) {
					var fragment = element.ElementByKey ("content");
					if (fragment != null) {
						content = fragment.Value;
					}
				}
				value.Append(new NSAttributedString (content ?? string.Empty, dict));
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tab stops are parsed and kept in document order. lineBreakMode is mapped through
		/// XmlEnumMapper, and anything else returns false.
		/// </summary>
		protected virtual bool ParseElement(NSMutableParagraphStyle value, ParseContext context)
		{
			if (context.LocalName == "tabStops") {
				var tabStops = new List<NSTextTab>();
				foreach (var tabStopNode in context.AsXElement.Elements()) {
					var tabStopContext = new ParseContext (context, tabStopNode);
					tabStops.Add ((NSTextTab)ParseCore (tabStopContext));
				}
				value.TabStops = tabStops.ToArray ();
			} else if (context.AttributeName == "lineBreakMode") {
				value.LineBreakMode = XmlEnumMapper.LineBreakEnumFromParagraphStyle(context.AsXAttribute.Value);
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// A true animating value starts the indicator, and false leaves it as created. Both values
		/// count as handled.
		/// </summary>
		protected virtual bool ParseElement(UIActivityIndicatorView view, ParseContext context)
		{
			if (context.LocalName == "animating") {
		        if (context.AsXAttribute.ParseBool())
					view.StartAnimating();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returning true marks an element as consumed. A placeholder therefore takes only
		/// connections, constraints and its frame from the XML and ignores every other property.
		/// </summary>
		protected virtual bool ParseElement(PlaceholderView view, ParseContext context)
		{
			if (context.LocalName == "connections" ||
				context.LocalName == "constraints" ||
				context.ElementKey == "frame") {
				return false;
			}

			return true;
		}

		/// <summary>
		/// timeIntervalSinceReferenceDate is accepted without setting anything on the date, and
		/// other children return false to the caller.
		/// </summary>
		protected virtual bool ParseElement(NSDate date, ParseContext context)
		{
			if (context.LocalName == "timeIntervalSinceReferenceDate"){}
			else return false;
			return true;
		}

		/// <summary>
		/// Everything inside a time zone element is accepted without being applied.
		/// </summary>
		protected virtual bool ParseElement(NSTimeZone timezone, ParseContext context)
		{
			return true;
		}

		/// <summary>
		/// localeIdentifier is accepted without being applied, and other children return false.
		/// </summary>
		protected virtual bool ParseElement(NSLocale locale, ParseContext context)
		{
			// id is parsed by ParseObject, so no need to keep track of it here
			if (context.LocalName == "localeIdentifier") {}
			else return false;
			return true;
		}

		/// <summary>
		/// The base always runs first. Each named image under resources is registered with its
		/// declared width and height. A tintColor color becomes the storyboard's global tint, which
		/// Parse later assigns to the window. Other elements return the base result.
		/// </summary>
		protected override bool ParseElement(Storyboard sb, ParseContext context)
		{
			var tmp = base.ParseElement(sb, context);
			// parse resources
			if (context.LocalName == "resources") {
				foreach (var element in context.AsXElement.Elements("image"))
				{
					if (element.Attribute("name") != null)
					{
						var width = XLinqExtensions.AttributeOrDefault(element, "width",null).ToDesignerFloat();
						var height = XLinqExtensions.AttributeOrDefault(element, "height", null).ToDesignerFloat();
						((SessionController)context.Controller).ImageResources.RegisterResource(element.Attribute("name").Value, new SizeF(width, height));
					}
				}
            }
			// parse tintColor
			else if(context.LocalName == "color" && context.ElementKey == "tintColor")
			{
			  sb.GlobalTintColor = TypeParser.ParseColor(context);
			}
			else
				return tmp;

			return true;
		}

		/// <summary>
		/// Native items are updated only when the base handled the element. A single left or right
		/// item, or a list of them, replaces that side's whole array from the model, without
		/// animation.
		/// </summary>
		protected override bool ParseElement(ProxiedNavigationItem model, ParseContext context)
		{
			if (base.ParseElement(model, context))
			{
				var item = (UINavigationItem) model.ProxiedObject;
				if (context.ElementKey == "leftBarButtonItem" || (context.AsXElement != null && context.LocalName == "leftBarButtonItems")) {
					item.SetLeftBarButtonItems(model.LeftBarButtonItems.Select (t => (UIBarButtonItem)t.ProxiedObject).ToArray(), false);
				} else if (context.ElementKey == "rightBarButtonItem" || (context.AsXElement != null && context.LocalName == "rightBarButtonItems")) {
					item.SetRightBarButtonItems(model.RightBarButtonItems.Select (t => (UIBarButtonItem)t.ProxiedObject).ToArray(), false);
				} else if (context.ElementKey == "titleView") {
					item.TitleView = ((UIView)model.TitleView.ProxiedObject);
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Items are copied from the subview models. titleTextAttributes are parsed in a
		/// subcontext, and a null result leaves the bar's attributes unchanged.
		/// </summary>
		protected override bool ParseElement(ProxiedNavigationBar model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var bar = (UINavigationBar) model.ProxiedObject;
			if (context.LocalName == "items") {
				bar.SetItems(model.Subviews.Select (s => (UINavigationItem)s.ProxiedObject).ToArray(), false);
			} else if (context.ElementKey == "titleTextAttributes") {
				var titleTextAttributesContext = context.CreateSubcontext ();
				var titleTextAttributes = (UIStringAttributes)this.ParseCore (titleTextAttributesContext);
				if (titleTextAttributes != null) {
					bar.TitleTextAttributes = titleTextAttributes;
				}
			} else {
				return tmp;
			}
			return true;
		}
	
		/// <summary>
		/// Items are copied onto the native tab bar, but the return value is always the base
		/// result.
		/// </summary>
		protected override bool ParseElement (ProxiedTabBar model, ParseContext context)
		{
			var tmp = base.ParseElement (model, context);
			var tabbar = (UITabBar)model.ProxiedObject;
			if (context.LocalName == "items") {
				tabbar.SetItems(model.Subviews.Select (s => (UITabBarItem)s.ProxiedObject).ToArray(), false);
			} 
			return tmp;
		}

		/// <summary>
		/// The navigation bar and toolbar are parsed into the controller's existing native bars
		/// rather than new objects, and their models are stored. navigationBarHidden is set on both
		/// the native controller and the model, while toolbarHidden is set only on the native
		/// controller.
		/// </summary>
		protected override bool ParseElement(ProxiedNavigationController model, ParseContext context)
		{
			var controller = (UINavigationController) model.ProxiedObject;
			if (context.ElementKey == "navigationBar") {
				var navContext = context.CreateSubcontext();
				ParseCore(navContext, controller.NavigationBar);
				model.NavigationBar = (ProxiedNavigationBar)navContext.ModelObject;
				return true;
			}
			if (context.ElementKey == "toolbar") {
				var navContext = context.CreateSubcontext();
				ParseCore(navContext, controller.Toolbar);
				model.Toolbar = (ProxiedToolbar)navContext.ModelObject;
				return true;
			}
			if (context.AttributeName == "navigationBarHidden") {
				controller.NavigationBarHidden = model.NavigationBarHidden = TypeParser.ParseBool (context);
				return true;
			}
			if (context.AttributeName == "toolbarHidden") {
				controller.ToolbarHidden = TypeParser.ParseBool (context);
				return true;
			}
			return base.ParseElement(model, context);
		}

		/// <summary>
		/// Scope titles are taken from the child elements' text, in order.
		/// </summary>
		protected override bool ParseElement(ProxiedSearchBar model, ParseContext context)
		{
			var searchBar = (UISearchBar)model.ProxiedObject;
			if (context.LocalName == "scopeButtonTitles") {
				var titles = new List<string>();
				foreach (var searchBarScopeButtonTitle in context.AsXElement.Elements())
				{
					titles.Add(searchBarScopeButtonTitle.Value);
				}
	            searchBar.ScopeButtonTitles = titles.ToArray();
				return true;
			}
			return base.ParseElement(model, context);
		}

		/// <summary>
		/// A fontDescription element is parsed straight into a UIFont and assigned to the native
		/// text view.
		/// </summary>
		protected override bool ParseElement(ProxiedTextView model, ParseContext context)
		{
			// iOS 7.0 beta fix
			var textView = (UITextView)model.ProxiedObject;
			if (context.ElementKey == "fontDescription") {
				textView.Font = (UIFont)base.ParseCore(context.CreateSubcontext());
                return true;
			}
			return base.ParseElement(model, context);
		}

		/// <summary>
		/// The base runs first. Header and footer views come from the model. dataMode installs a
		/// fresh DesignTableViewSource. source is read before that, so prototype and section
		/// elements fill the source installed when they are parsed. A row height of -1 keeps the
		/// default height.
		/// </summary>
		protected override bool ParseElement(ProxiedTableView model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);

			var table = (UITableView)model.ProxiedObject;
			DesignTableViewSource source = (DesignTableViewSource)table.Source;
			if (context.ElementKey == "tableHeaderView") {
				table.TableHeaderView = ((UIView)model.TableHeaderView.ProxiedObject);
			} else if (context.ElementKey == "tableFooterView") {
				table.TableFooterView = ((UIView)model.TableFooterView.ProxiedObject);
			} else if (context.LocalName == "dataMode") {
				table.Source = new DesignTableViewSource ();
			} else if (context.LocalName == "prototypes") {
				foreach (var subview in model.Subviews.OfType<ProxiedTableViewCell>()) {
					var uiSubview = ((UITableViewCell)subview.ProxiedObject);

					if (subview.RowHeight != -1) {
						source.CustomRowHeight [uiSubview] = subview.RowHeight;
					}
				}

				// A prototype table gets one section holding all prototype cells, with a section
				// name of five spaces and no footer.
				source.SectionNames.Add (new Tuple<string,string> ("     ", null));
				source.Sections.Add (model.Subviews.OfType<ProxiedTableViewCell> ().Select (s => s.ProxiedObject as UITableViewCell).ToList ());

				table.ReloadData ();
			} else if (context.LocalName == "sections") {
				foreach (var section in model.Subviews.OfType<ProxiedTableViewSection>()) {
					source.SectionNames.Add (new Tuple<string,string> (section.HeaderTitle, section.FooterTitle));
					source.Sections.Add (section.Subviews.Cast<ProxiedTableViewCell>().Select (s => s.ProxiedObject as UITableViewCell).ToList());

					foreach (var subview in section.Subviews.Cast<ProxiedTableViewCell>()) {
						var uiSubview = ((UITableViewCell)subview.ProxiedObject);

						if (subview.RowHeight != -1) {
							source.CustomRowHeight [uiSubview] = subview.RowHeight;
						}
					}
				}

				table.ReloadData ();

				table.LayoutIfNeeded ();

				// GetHeaderView and GetFooterView are called with each section's position in
				// model.Subviews.
				for (int i = 0; i < model.Subviews.Length; i++) 
				{
					var section = model.Subviews [i] as ProxiedTableViewSection;
					if (section != null)
					{
						section.ProxiedHeaderView = table.GetHeaderView (i);
						section.ProxiedFooterView = table.GetFooterView (i);
					}
				}
			} else
				return tmp;
			return true;
		}

		/// <summary>
		/// contentView is parsed into the cell's existing content view and becomes the model's only
		/// subview, before the base runs.
		/// </summary>
		protected override bool ParseElement(ProxiedTableViewCell model, ParseContext context)
		{
			var cell = (UITableViewCell) model.ProxiedObject;
			if (context.ElementKey == "contentView") {
				var contentContext = context.CreateSubcontext();
				ParseCore(contentContext, cell.ContentView);
				model.SetSubviews(new [] { (ProxiedView)contentContext.ModelObject });
				return true;
			}
			
			var tmp = base.ParseElement(model, context);
			if (context.LocalName == "hidesAccessoryWhenEditing") {
				cell.SetHidesAccessoryWhenEditing(context.AsXAttribute.ParseBool());
			} else if (context.AttributeName == "textLabel") {
				var key = context.AsXAttribute.Value;
				// The attribute value is an element id. Mapping it in the cache to the cell's
				// built-in view lets outlets and constraints that use that id resolve to the real
				// label or image view.
				context.Cache[key] = cell.TextLabel;
			} else if (context.AttributeName == "detailTextLabel") {
				var key = context.AsXAttribute.Value;
				context.Cache[key] = cell.DetailTextLabel;
			} else if (context.AttributeName == "imageView") {
				var key = context.AsXAttribute.Value;
				context.Cache[key] = cell.ImageView;
			} else if (context.LocalName == "style") {
				// this is handled in TypeParser
			} else
				return tmp;
			return true;
		}

		/// <summary>
		/// The tab bar is parsed into the controller's existing native tab bar, and its model is
		/// stored on the controller model.
		/// </summary>
		protected override bool ParseElement(ProxiedTabBarController model, ParseContext context)
		{
			var controller = (UITabBarController) model.ProxiedObject;
			if (context.LocalName == "tabBar") {
				var tabBarContext = context.CreateSubcontext();
				ParseCore(tabBarContext, controller.TabBar);
				((ProxiedTabBarController)context.ModelObject).TabBar = (ProxiedView)tabBarContext.ModelObject;
				
				return true;
			}
			return base.ParseElement(model, context);
		}
		
		/// <summary>
		/// Each cell element is instantiated only to find its class, which is registered under its
		/// reuse identifier or a default one. Section header and footer views are registered the
		/// same way. Instantiation errors are not kept.
		/// </summary>
		protected override bool ParseElement(ProxiedCollectionView model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var collectionView = (UICollectionView)model.ProxiedObject;

			Xamarin.Designer.ProxiedException error;

			if (context.LocalName == "cells") {
				foreach (var cell in context.AsXElement.Elements()) {
					var cellContext = new ParseContext(context, cell);
					var rv = InstantiateNativeObject (cellContext, out error);

					var reuseIdentifier = cell.AttributeOrDefault("reuseIdentifier");
					collectionView.RegisterClassForCell (rv.GetType (), (NSString)(string.IsNullOrWhiteSpace(reuseIdentifier) ? "__defaultCell" : reuseIdentifier));
				}
			} else if (context.ElementKey == "backgroundView") {
				collectionView.BackgroundView = ((UIView)model.BackgroundView.ProxiedObject);
			} else if (context.ElementKey == "sectionHeaderView") {
				var rv = InstantiateNativeObject (context, out error);

				var reuseIdentifier = context.AsXElement.AttributeOrDefault("reuseIdentifier");
				collectionView.RegisterClassForSupplementaryView (rv.GetType (), UICollectionElementKindSection.Header, (NSString)(string.IsNullOrWhiteSpace(reuseIdentifier) ? "__defaultHeader" : reuseIdentifier));
			} else if (context.ElementKey == "sectionFooterView") {
				var rv = InstantiateNativeObject (context, out error);

				var reuseIdentifier = context.AsXElement.AttributeOrDefault("reuseIdentifier");
				collectionView.RegisterClassForSupplementaryView (rv.GetType (), UICollectionElementKindSection.Footer, (NSString)(string.IsNullOrWhiteSpace(reuseIdentifier) ? "__defaultFooter" : reuseIdentifier));
			} else
				return tmp;
			return true;
		}

		/// <summary>
		/// The UIViews of the parsed subview models are added to the cell's content view.
		/// </summary>
		protected override bool ParseElement(ProxiedCollectionViewCell model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var cell = (UICollectionViewCell) model.ProxiedObject;

			if (context.ElementKey == "contentView") {
				cell.ContentView.AddSubviews (model.Subviews.Select (s => (UIView)s.ProxiedObject).ToArray ());
			} else 
				return tmp;
			return true;
		}

		/// <summary>
		/// Native toolbar items are replaced by the subview models' items, without animation.
		/// </summary>
		protected override bool ParseElement(ProxiedToolbar model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var toolbar = (UIToolbar)model.ProxiedObject;
			if (context.LocalName == "items") {
				toolbar.SetItems(model.Subviews.Select (s => (UIBarButtonItem)s.ProxiedObject).ToArray(), false);
			} 
			else 
				return tmp;
			return true;
		}

		/// <summary>
		/// The navigation item is parsed into the controller's existing one before the base runs.
		/// The tab bar item is assigned from the model. Toolbar items are accepted without action
		/// here. contentSizeForViewInPopover is accepted only as a value element of type size,
		/// otherwise it is logged and returns false.
		/// </summary>
		protected override bool ParseElement(ProxiedViewController model, ParseContext context)
		{	
			var controller = (UIViewController) model.ProxiedObject;
			if (context.LocalName == "navigationItem") {
				var navContext = context.CreateSubcontext();
				ParseCore(navContext, controller.NavigationItem);
				model.NavigationItem = (ProxiedNavigationItem)navContext.ModelObject;
				return true;
			}
			var tmp = base.ParseElement(model, context);
			if (context.ElementKey == "tabBarItem") {
				controller.TabBarItem = (UITabBarItem)model.TabBarItem.ProxiedObject;
			} else if (context.LocalName == "toolbarItems") {
		    } else if (context.ElementKey == "view") {
				// Recording the parsed view here is what lets SwizzledLoadView install it when the
				// controller's view is first loaded.
				SwizzledViews[controller] = (UIView)model.View.ProxiedObject;
			} else if (context.ElementKey == "contentSizeForViewInPopover") {
				if (context.LocalName == "value" && context.AsXElement.AttributeOrDefault("type") == "size") {
					controller.ContentSizeForViewInPopover = new SizeF (context.AsXElement.AttributeOrDefault<float> ("width", 0f), context.AsXElement.AttributeOrDefault<float> ("height", 0f));
				} else {
					LoggingService.LogError (string.Format ("Could not parse property 'contentSizeForViewInPopover' with value '{0}'", context.AsXElement.ToString ()));
					return false;
				}
			} else
				return tmp;
			return true;
		}

		/// <summary>
		/// These three attributes are accepted and not applied. Every other attribute goes to the
		/// base.
		/// </summary>
		protected override bool ParseElement(ProxiedPageViewController model, ParseContext context)
		{
			switch(context.AttributeName){
			case "transitionStyle":
			case "navigationOrientation":
			case "spineLocation":
				return true;
			default:
				return base.ParseElement(model, context);
			}
		}
	
		/// <summary>
		/// Segments are inserted in order with a title, or with an image when the segment names
		/// one. An optional width and content offset are applied per segment, then the selected
		/// index is applied.
		/// </summary>
		protected override bool ParseElement(ProxiedSegmentedControl model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var segCtrl = (UISegmentedControl)model.ProxiedObject;
			var images = ((SessionController)context.Controller).ImageResources;
			if (context.LocalName == "segments") {

				for (int i = 0; i < model.Subviews.Length; ++i) {
					var segment = (Segment)model.Subviews [i];
					if (string.IsNullOrEmpty (segment.Image)) {
						segCtrl.InsertSegment (segment.Title, i, false);
					} else {
						// A missing image resource falls back to a 40x40 drawn placeholder, so the
						// segment still takes space.
						var resource = images.GetImage (segment.Image) ?? ImageResourceManager.DrawPlaceholder(new SizeF(40, 40));
						segCtrl.InsertSegment (resource, i, false);
					}
					// configure the control for a specific width
					var widthString = segment.Element.AttributeOrDefault ("width");
					float width;
					if (!string.IsNullOrEmpty (widthString) && widthString.ToDesignerFloatIfPossible (out width)) {
						segCtrl.SetWidth (width, i);
					}
					var offsetXmlElement = segment.Element.ElementByKey ("contentOffset");
					if (offsetXmlElement != null) {
						segCtrl.SetContentOffset (new CGSize (
							offsetXmlElement.AttributeOrDefault ("width", "0").ToDesignerFloat (),
							offsetXmlElement.AttributeOrDefault ("height", "0").ToDesignerFloat ()), i);
					}
				}
				// The selected index is read from the segments element's parent, the segmented
				// control element itself.
				var selectedSegmentIndex = context.XObject.Parent.AttributeOrDefault ("selectedSegmentIndex");
				if (selectedSegmentIndex != null)
					segCtrl.SelectedSegment = int.Parse (selectedSegmentIndex);
			} 
			else 
				return tmp;
			return true;
		}

		/// <summary>
		/// hidesWhenStopped is accepted without being applied, and the base result is returned for
		/// everything else.
		/// </summary>
		protected override bool ParseElement(ProxiedActivityIndicatorView model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			if (context.AttributeName == "hidesWhenStopped"){}
			else
				return tmp;
			return true;
		}

		/// <summary>
		/// Each state element is parsed into a State, given the control state from its "key"
		/// attribute, and applied to the button. buttonType is accepted without action here.
		/// </summary>
		protected override bool ParseElement(ProxiedButton model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var button = (UIButton) model.ProxiedObject;
			if (context.LocalName == "state") {
				var state = (State) base.ParseCore(context);
				state.ControlState = ServerTypeSystem.XmlToEnum<UIControlState>(context.AsXElement.AttributeOrDefault("key"));
				state.ApplyTo (button);
			}
			else if (context.LocalName == "buttonType") {}
			else
				return tmp;
			return true;
		}

		/// <summary>
		/// Subviews of a stack view model become arranged subviews in model order. If the native
		/// object is not a UIStackView, none are added. Any other view takes them as plain
		/// subviews.
		/// </summary>
		void AddSubview(UIView view, ProxiedView model)
		{
			// stack views take their subviews as arranged subviews.
			if (model is ProxiedStackView) {
				var stackView = view as UIStackView;
				if (stackView != null) {
					foreach (var subview in model.Subviews.Select(s => (UIView)s.ProxiedObject))
						stackView.AddArrangedSubview(subview);
				}
				return;
			}

			view.AddSubviews(model.Subviews.Select(s => (UIView)s.ProxiedObject).ToArray());
		}

		/// <summary>
		/// Returns the base result for non-UIView objects. Handles subviews,
		/// translatesAutoresizingMaskIntoConstraints, the frame and insets, the hugging and
		/// compression priorities (parsed as integers), and the placeholder intrinsic sizes.
		/// </summary>
		protected override bool ParseElement(ProxiedView model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var view = model.ProxiedObject as UIView;

			if (view == null)
				return tmp;
			
			if (context.LocalName == "subviews")
				AddSubview(view, model);
			else if (context.LocalName == "translatesAutoresizingMaskIntoConstraints") {
				// BUG: handle crashes when setting this in certain environments on UIView subclasses !!!! THERE BE DRAGONS. BEWARE !!!!!
				// Don't bring this back without careful thought. Even iOS assert()s in Debug mode if you do this in the wrong one.
				var translates = TypeParser.ParseBool (context);
				// The value is assigned only when CanSetTranslatesAutoresizingMaskIntoConstraints
				// allows it for this parent and model. Otherwise the native view keeps its current
				// value, and an exception is logged as a warning.
				try {
					// NOTE: Assigning this property before a constraint breaks badly.
					if (ProxiedView.CanSetTranslatesAutoresizingMaskIntoConstraints (context.ParentModel, model)) {
						view.TranslatesAutoresizingMaskIntoConstraints = translates;
					}
				} catch (Exception ex) {
						LoggingService.LogWarning ("Failed to set TranslatesAutoresizingMaskIntoConstraints to '{0}': {1}", translates, ex);
				}
			}
			else if (context.ElementKey == "frame") {

				// The frame element's parent is either the view element or a variation element,
				// and the rect is read from it. A missing rect returns the base result.
				var variation = context.AsXElement.Parent;
				var frame = variation.GetRect("frame");

				if (frame == null)
					return tmp;

				var actualFrame = frame.Value;

				// keep track of the original frame
				model.SetFrame(actualFrame);

				if(NativeExtensions.ApplicationUsesLegacyUI)
				{
					// We need to apply the insetFor6xAndEarlier property as it was not part of the upgrade process
					// this is generally because it is legacy stuff anyway
					var inset = variation.GetInset("insetFor6xAndEarlier");
					if (inset == null && variation.Name.LocalName == "variation") {
						inset = variation.Parent.GetInset("insetFor6xAndEarlier");
					}

					// Example: frame (10, 20, 100, 40) with inset (0, -20, 0, 20) becomes (10, 0,
					// 100, 60), with DocumentFrameDelta (0, 20, 0, -20).
					if (inset != null) {
						actualFrame.X			+= inset.Value.X;
						actualFrame.Y			+= inset.Value.Y;
						actualFrame.Width		+= inset.Value.Width;
						actualFrame.Height		+= inset.Value.Height;

						model.DocumentFrameDelta = new RectangleF(-inset.Value.X, -inset.Value.Y, -inset.Value.Width, -inset.Value.Height);
					}
				}

				var parentBar = model as ProxiedBar;
				// Bars owned by a controller only get the model frame for the initial phase. Every
				// other view gets its native frame set.
				if (parentBar != null && parentBar.IsOwnedByController) {
					// set the frame so ConstrainedFrame will be set.
					model.SetFrame(actualFrame, false);
				} else {
					view.Frame = actualFrame;
				}
			}
			else if (context.ElementKey == "insetFor6xAndEarlier"){}
			else if (context.AttributeName == "horizontalHuggingPriority")
				view.SetContentHuggingPriority(int.Parse(context.AsXAttribute.Value), UILayoutConstraintAxis.Horizontal);
			else if (context.AttributeName == "verticalHuggingPriority")
				view.SetContentHuggingPriority(int.Parse(context.AsXAttribute.Value), UILayoutConstraintAxis.Vertical);
			else if (context.AttributeName == "horizontalCompressionResistancePriority")
				view.SetContentCompressionResistancePriority(int.Parse(context.AsXAttribute.Value), UILayoutConstraintAxis.Horizontal);
			else if (context.AttributeName == "verticalCompressionResistancePriority")
				view.SetContentCompressionResistancePriority(int.Parse(context.AsXAttribute.Value), UILayoutConstraintAxis.Vertical);
			else if (context.AttributeName == "placeholderIntrinsicWidth") {
				var size = model.PlaceholderIntrinsicSize;
				// "infinite" is stored as -1, and any other value is parsed as a designer float.
				// Example: "120" gives a width of 120.
				size.Width = StringComparer.Ordinal.Equals(context.AsXAttribute.Value, "infinite") ? -1 : context.AsXAttribute.Value.ToDesignerFloat();
				model.PlaceholderIntrinsicSize = size;
			}
			else if (context.AttributeName == "placeholderIntrinsicHeight") {
				var size = model.PlaceholderIntrinsicSize;
				size.Height = StringComparer.Ordinal.Equals(context.AsXAttribute.Value, "infinite") ? -1 : context.AsXAttribute.Value.ToDesignerFloat();
				model.PlaceholderIntrinsicSize = size;
			}
			else
				return tmp;
			return true;
		}

		/// <summary>
		/// A date element is ignored on iOS 7 and later unless DontUseCurrentDate was set by an
		/// earlier useCurrentDate attribute. Otherwise a picker that is not a countdown timer
		/// returns false so the caller handles the date.
		/// </summary>
		protected override bool ParseElement(ProxiedDatePicker model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var datePicker = model.ProxiedObject as UIDatePicker;

			if (context.ElementKey == "date") {
				// iOS 7.x introduced a new file format
				if (AtLeastiOS7 && !model.DontUseCurrentDate)
					return true;
				// this means "use commonEpoch"
				if (datePicker != null && datePicker.Mode != UIDatePickerMode.CountDownTimer)
					return false;
			} else if (context.AttributeName == "useCurrentDate") {
				model.DontUseCurrentDate = context.AsXAttribute.Value == "NO";
			} else
				return tmp;
			return true;
		}

		/// <summary>
		/// The custom view is the first subview model's view. The width attribute copies the model
		/// frame's width, so it depends on that frame already holding the parsed width.
		/// </summary>
		protected override bool ParseElement(ProxiedBarButtonItem model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var barButtonItem = (UIBarButtonItem)model.ProxiedObject;
			if (context.ElementKey == "customView")
			{
				barButtonItem.CustomView = ((UIView)model.Subviews[0].ProxiedObject);
			}
			else if (context.AttributeName == "width")
				barButtonItem.Width = (nfloat) model.Frame.Width;
			else
				return tmp;
			return true;
		}

		/// <summary>
		/// allowedPressTypes is accepted without applying anything to the recognizer.
		/// </summary>
		protected override bool ParseElement(ProxiedTapGestureRecognizer model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var gestureRecognizer = (UITapGestureRecognizer) model.ProxiedObject;
			if (context.ElementKey == "allowedPressTypes") {
			}
			else 
				return tmp;
			return true;
		}

		protected override bool ParseElement(ProxiedLongPressGestureRecognizer model, ParseContext context)
		{
			var tmp = base.ParseElement(model, context);
			var gestureRecognizer = (UILongPressGestureRecognizer) model.ProxiedObject;
			if (context.ElementKey == "allowedPressTypes") {
			}
			else 
				return tmp;
			return true;
		}

		/// <summary>
		/// A bar owned by a controller ignores its autoresizingMask, and every other case returns
		/// false.
		/// </summary>
		protected virtual bool ParseElement(ProxiedBar model, ParseContext context)
		{
			if (context.ElementKey == "autoresizingMask" && model.IsOwnedByController) {
				// ignore
				return true;
			}
			return false;
		}

		/// <summary>
		/// UIEdgeInsets values are skipped before the base check.
		/// </summary>
		protected override bool ShouldSkip(object model, ParseContext context)
		{
			if (model is UIEdgeInsets)
				return true;
			return base.ShouldSkip(model, context);
		}

	}
}
