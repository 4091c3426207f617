using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// Turns document XML into model objects and, through the hooks a subclass overrides, into
	/// native objects. For each element ParseCore picks the model kind, creates the native object
	/// (InstantiateNativeObject, then WrapViewForRendering), caches it by id, links the model to
	/// its parent and reads the attributes and children: each goes, unless ShouldSkip, to the
	/// ParseElement overloads for the native object's class and its bases, then for the model's;
	/// the first to return true has handled it. What none handles is set on the native object's
	/// property of that name, converted by ParseFromXml, XmlToEnum or ChangeType.
	/// The base ParseElement overloads build the model (children lists, connections, metrics,
	/// size class variations) and leave the native side to the subclass.
	/// </summary>
	public abstract class ServerParser
	{
		static readonly Dictionary<Type, Dictionary<Type, MethodInfo>> ParseElementMethods = new Dictionary<Type, Dictionary<Type, MethodInfo>> ();

		/// <summary>
		/// Bookkeeping attributes and elements of the documents that set nothing, and the blur effect
		/// that creating a visual effect view reads.
		/// </summary>
		static readonly HashSet<string> SkippedNames = new HashSet<string> {
			"key", "id", "customClass", "customModule", "customModuleProvider", "sceneMemberID", "userLabel",
			"misplaced", "ambiguous", "fixedFrame", "colorLabel", "placeholderIdentifier", "storyboardIdentifier",
			"useStoryboardIdentifierAsRestorationIdentifier", "tableViewCell", "collectionViewCell",
			"userDefinedRuntimeAttributes", "accessibility", "blurEffect",
		};

		/// <summary>
		/// Model kinds by native class, most derived first.
		/// </summary>
		static readonly Tuple<Type, Func<ModelObject>>[] ModelKinds = {
			Kind<UINavigationController> (() => new ProxiedNavigationController ()),
			Kind<UITabBarController> (() => new ProxiedTabBarController ()),
			Kind<UIPageViewController> (() => new ProxiedPageViewController ()),
			Kind<UIViewController> (() => new ProxiedViewController ()),
			Kind<UINavigationBar> (() => new ProxiedNavigationBar ()),
			Kind<UIToolbar> (() => new ProxiedToolbar ()),
			Kind<UITabBar> (() => new ProxiedTabBar ()),
			Kind<UISearchBar> (() => new ProxiedSearchBar ()),
			Kind<UITextView> (() => new ProxiedTextView ()),
			Kind<UITableView> (() => new ProxiedTableView ()),
			Kind<UITableViewCell> (() => new ProxiedTableViewCell ()),
			Kind<UICollectionView> (() => new ProxiedCollectionView ()),
			Kind<UICollectionViewCell> (() => new ProxiedCollectionViewCell ()),
			Kind<UICollectionReusableView> (() => new ProxiedCollectionReusableView ()),
			Kind<UISegmentedControl> (() => new ProxiedSegmentedControl ()),
			Kind<UIStackView> (() => new ProxiedStackView ()),
			Kind<UIActivityIndicatorView> (() => new ProxiedActivityIndicatorView ()),
			Kind<UIButton> (() => new ProxiedButton ()),
			Kind<UIDatePicker> (() => new ProxiedDatePicker ()),
			Kind<UIView> (() => new ProxiedView ()),
			Kind<UIBarButtonItem> (() => new ProxiedBarButtonItem ()),
			Kind<UIBarItem> (() => new ProxiedBarItem ()),
			Kind<UINavigationItem> (() => new ProxiedNavigationItem ()),
			Kind<UITapGestureRecognizer> (() => new ProxiedTapGestureRecognizer ()),
			Kind<UILongPressGestureRecognizer> (() => new ProxiedLongPressGestureRecognizer ()),
			Kind<UIGestureRecognizer> (() => new ProxiedUiKitObject ()),
			Kind<NSLayoutConstraint> (() => new Constraint ()),
			Kind<IUILayoutSupport> (() => new LayoutGuide ()),
		};

		static Tuple<Type, Func<ModelObject>> Kind<T> (Func<ModelObject> create)
		{
			return Tuple.Create (typeof (T), create);
		}

		public static bool IsIOS { get; } = !IsTVOS && !IsWatchOS;
		public static bool IsTVOS { get { return UIDevice.CurrentDevice.SystemName == "tvOS"; } }
		public static bool IsWatchOS { get { return UIDevice.CurrentDevice.SystemName == "watchOS"; } }
		public static bool AtLeastiOS7 { get; } = UIDevice.CurrentDevice.CheckSystemVersion (7, 0);
		public static bool AtLeastiOS8 { get; } = UIDevice.CurrentDevice.CheckSystemVersion (8, 0);
		public static bool AtLeastiOS82 { get; } = UIDevice.CurrentDevice.CheckSystemVersion (8, 2);
		public static bool AtLeastiOS9 { get; } = UIDevice.CurrentDevice.CheckSystemVersion (9, 0);

		/// <summary>
		/// Parses the context's node with this parser; the model is left in context.ModelObject.
		/// </summary>
		public virtual object Parse (ParseContext context)
		{
			context.Parser = this;
			return ParseCore (context);
		}

		/// <summary>
		/// Parses an element into native, or into a native object made for it (null when the
		/// element is a value, or has nothing native), and returns that object or the value.
		/// context.ModelObject becomes the element's model, or null when it has none; error (and
		/// any instantiation error) is recorded on the model.
		/// </summary>
		public object ParseCore (ParseContext context, object native = null, ProxiedException error = null)
		{
			var element = context.AsXElement;
			if (element == null)
				return context.XObject.GetValue ();

			object result = native, actual = native;
			if (native == null) {
				if (ParseFromXml (context, out result)) {
					context.ModelObject = null;
					return result;
				}
				ProxiedException instantiationError;
				actual = InstantiateNativeObject (context, out instantiationError);
				error = error ?? instantiationError;
				result = actual == null ? null : WrapViewForRendering (actual);
			}

			var model = actual as ModelObject ?? CreateModel (context, actual);
			context.ModelObject = model;
			if (model != null) {
				model.Id = element.GetId () ?? element.AttributeOrDefault ("sceneID");
				model.Element = element;
				model.Parent = context.ParentModel;
				var uikit = model as ProxiedUiKitObject;
				if (uikit != null) {
					uikit.CustomClass = element.AttributeOrDefault ("customClass");
					if (actual != model)
						uikit.ProxiedObject = result;
					if (context.Storyboard != null)
						uikit.Storyboard = context.Storyboard;
				}
				model.SetError (error);
				InitModel (context, model);
				if (model is IosDocument)
					context.Storyboard = (IosDocument) model;
			}

			var id = element.GetId ();
			if (id != null && result != null)
				context.Cache [id] = result;
			if (model == null && result == null)
				return null;

			try {
				ParseElementsAndAttributes (context, result);
			} catch (Exception ex) {
				if (model == null)
					throw;
				LoggingService.LogError ("Could not parse {0}: {1}", element.Name.LocalName, ex);
				model.SetError (ex);
			}
			return result;
		}

		/// <summary>
		/// The model kind of an element: by name for the document's structure, else by the class of
		/// its native object, or by the class its name maps to; null for values.
		/// </summary>
		protected virtual ModelObject CreateModel (ParseContext context, object native)
		{
			switch (context.LocalName) {
			case "document":
				var element = context.AsXElement;
				if (element.Element ("scenes") != null || (element.AttributeOrDefault ("type") ?? string.Empty).Contains ("Storyboard"))
					return new Storyboard ();
				return new Xib ();
			case "scene":
				return new Scene ();
			case "layoutGuides":
				return new LayoutGuides ();
			case "viewControllerLayoutGuide":
				return new LayoutGuide ();
			case "segment":
				return new Segment ();
			case "tableViewCellContentView":
			case "collectionViewCellContentView":
				return new ProxiedView ();
			case "customObject":
				return new ProxiedUiKitObject ();
			}

			var type = native?.GetType ();
			if (type == null && !context.LocalName.XmlTypeToClrType (out type, context.IsWatchKitStoryboard) || type == null)
				return null;
			if (typeof (ModelObject).IsAssignableFrom (type))
				return (ModelObject) Activator.CreateInstance (type);
			var kind = ModelKinds.FirstOrDefault (k => k.Item1.IsAssignableFrom (type));
			return kind?.Item2 ();
		}

		/// <summary>
		/// The model data an element's own attributes give.
		/// </summary>
		void InitModel (ParseContext context, ModelObject model)
		{
			var element = model.Element;
			switch (model) {
			case Constraint constraint:
				constraint.FirstItem = element.AttributeOrDefault ("firstItem");
				constraint.SecondItem = element.AttributeOrDefault ("secondItem");
				constraint.FirstAttribute = ToLayoutAttribute (element.AttributeOrDefault ("firstAttribute"));
				constraint.SecondAttribute = ToLayoutAttribute (element.AttributeOrDefault ("secondAttribute"));
				constraint.Relation = element.AttributeOrDefault ("relation", "equal").ToDesignerEnum<LayoutRelation> ();
				constraint.Constant = element.AttributeOrDefault ("constant", model.CurrentSizeClass, "0").ToDesignerFloat ();
				constraint.Priority = element.AttributeOrDefault ("priority", "1000").ToDesignerFloat ();
				constraint.Multiplier = element.AttributeOrDefault ("multiplier", "1").ToDesignerFloat ();
				break;
			case Segment segment:
				segment.Title = element.AttributeOrDefault ("title");
				segment.Image = element.AttributeOrDefault ("image");
				break;
			case LayoutGuide guide:
				guide.Type = element.AttributeOrDefault ("type");
				break;
			case ProxiedTableViewSection section:
				section.HeaderTitle = element.AttributeOrDefault ("headerTitle");
				section.FooterTitle = element.AttributeOrDefault ("footerTitle");
				break;
			case ProxiedBarButtonItem item:
				var width = element.AttributeOrDefault ("width");
				if (width != null)
					item.Width = width.ToDesignerFloat ();
				break;
			case ProxiedNavigationController navigation:
				navigation.NavigationBarHidden = element.AttributeOrDefault ("navigationBarHidden", false);
				break;
			case IosDocument document:
				document.UseAutolayout = element.AttributeOrDefault ("useAutolayout", false);
				document.UseSizeClasses = element.AttributeOrDefault ("useTraitCollections", false);
				var runtime = element.AttributeOrDefault ("targetRuntime");
				document.TargetRuntime = runtime == null ? context.TargetRuntime : IosDocument.ParseTargetRuntime (runtime);
				var storyboard = document as Storyboard;
				if (storyboard != null)
					storyboard.InitialViewController = element.AttributeOrDefault ("initialViewController");
				break;
			}
		}

		static LayoutAttribute ToLayoutAttribute (string value)
		{
			LayoutAttribute attribute;
			return Enum.TryParse (value, true, out attribute) ? attribute : LayoutAttribute.None;
		}

		/// <summary>
		/// Reads the element's attributes, then its children, in document order but for the
		/// &lt;resources&gt; element, which is read first.
		/// </summary>
		protected virtual void ParseElementsAndAttributes (ParseContext context, object result)
		{
			ParseMembers (context, result);
		}

		void ParseMembers (ParseContext context, object target)
		{
			var element = context.AsXElement;
			var nodes = element.Attributes ().Where (a => !a.IsNamespaceDeclaration).Cast<XObject> ().Concat (element.Elements ().OrderBy (e => e.Name.LocalName != "resources")).ToArray ();
			foreach (var node in nodes) {
				var member = new ParseContext (context, node);
				try {
					if (ShouldSkip (target, member) || Dispatch (target, member) || target == null)
						continue;
					SetProperty (target, member);
				} catch (Exception ex) {
					LoggingService.LogError ("Could not parse '{0}' of {1}: {2}", member.LocalName, element.Name.LocalName, ex);
				}
			}
		}

		/// <summary>
		/// Offers the node to the ParseElement overloads for the native object's class and its
		/// bases, then for the model's, until one returns true.
		/// </summary>
		bool Dispatch (object target, ParseContext context)
		{
			if (target != null && !(target is ModelObject) && Dispatch (target.GetType (), target, context))
				return true;
			var model = context.ModelObject;
			return model != null && Dispatch (model.GetType (), model, context);
		}

		bool Dispatch (Type type, object argument, ParseContext context)
		{
			var methods = GetParseElementMethods ();
			for (; type != null; type = type.BaseType) {
				MethodInfo method;
				if (methods.TryGetValue (type, out method) && (bool) method.Invoke (this, BindingFlags.DoNotWrapExceptions, null, new [] { argument, context }, null))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The bool ParseElement (T, ParseContext) methods of this parser's class by T, the most
		/// derived declaration of each.
		/// </summary>
		Dictionary<Type, MethodInfo> GetParseElementMethods ()
		{
			lock (ParseElementMethods) {
				Dictionary<Type, MethodInfo> methods;
				if (!ParseElementMethods.TryGetValue (GetType (), out methods)) {
					methods = new Dictionary<Type, MethodInfo> ();
					foreach (var method in GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						var parameters = method.GetParameters ();
						if (method.Name != "ParseElement" || method.ReturnType != typeof (bool) || parameters.Length != 2 || parameters [1].ParameterType != typeof (ParseContext))
							continue;
						MethodInfo known;
						var type = parameters [0].ParameterType;
						if (!methods.TryGetValue (type, out known) || method.DeclaringType.IsSubclassOf (known.DeclaringType))
							methods [type] = method;
					}
					ParseElementMethods [GetType ()] = methods;
				}
				return methods;
			}
		}

		/// <summary>
		/// Sets the target's property named by the attribute, or by the child element's key (else
		/// its name). A read-only property takes a child element by parsing into its current object.
		/// </summary>
		void SetProperty (object target, ParseContext context)
		{
			if (context.ElementKey == "textInputTraits") {
				ParseMembers (context, target);
				return;
			}

			var attribute = context.AsXAttribute;
			var property = XmlPropertyToClrProperty (target, attribute != null ? attribute.Name.LocalName : context.ElementKey ?? context.LocalName);
			if (property == null || property.GetIndexParameters ().Length > 0) {
				ParseUnknownProperty (target, context);
				return;
			}

			object value;
			if (property.GetSetMethod () == null) {
				var current = attribute == null ? property.GetValue (target) : null;
				if (current != null && !current.GetType ().IsValueType)
					ParseCore (context.CreateSubcontext (), current);
				return;
			}
			if (attribute != null) {
				if (!ParseFromXml (context, property.PropertyType, out value))
					value = attribute.Value;
			} else {
				value = ParseCore (context.CreateSubcontext ());
			}

			var type = property.PropertyType;
			if (value == null && type.IsValueType && Nullable.GetUnderlyingType (type) == null)
				return;
			if (value != null && !type.IsInstanceOfType (value))
				value = ChangeType (value, type);
			property.SetValue (target, value);
		}

		/// <summary>
		/// Converts value to type: enums from their xml names or numbers, YES/NO to bool, then
		/// implicit or explicit conversion operators, then Convert.ChangeType (invariant culture).
		/// </summary>
		protected virtual object ChangeType (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value))
				return value;
			type = Nullable.GetUnderlyingType (type) ?? type;
			var text = value as string;
			if (type.IsEnum)
				return text != null ? XmlToEnum (type, text) : Enum.ToObject (type, value);
			if (text != null && type == typeof (bool))
				return StringComparer.OrdinalIgnoreCase.Equals (text, "YES");

			var from = value.GetType ();
			var conversion = type.GetMethods (BindingFlags.Public | BindingFlags.Static).Concat (from.GetMethods (BindingFlags.Public | BindingFlags.Static))
				.FirstOrDefault (m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == type && m.GetParameters ().Length == 1 && m.GetParameters () [0].ParameterType.IsAssignableFrom (from));
			if (conversion != null)
				return conversion.Invoke (null, new [] { value });
			return Convert.ChangeType (value, type, CultureInfo.InvariantCulture);
		}

		protected virtual PropertyInfo XmlPropertyToClrProperty (object value, string localName)
		{
			return value.GetType ().XmlPropertyToClrProperty (localName);
		}

		protected virtual object XmlToEnum (Type enumType, string localName)
		{
			return enumType.XmlToEnum (localName);
		}

		/// <summary>
		/// A value element: the type its name maps to, read by ParseFromXml (context, type, ...).
		/// </summary>
		protected virtual bool ParseFromXml (ParseContext context, out object result)
		{
			Type type;
			if (!context.LocalName.XmlTypeToClrType (out type, context.IsWatchKitStoryboard)) {
				result = null;
				return false;
			}
			return ParseFromXml (context, type, out result);
		}

		/// <summary>
		/// The values read here: nil (a null type), strings, enums, YES/NO and numbers of
		/// attributes, and the rect, size, point and number (value="...") elements.
		/// </summary>
		protected virtual bool ParseFromXml (ParseContext context, Type type, out object result)
		{
			result = null;
			if (type == null)
				return true;
			var numeric = type.IsPrimitive || type == typeof (nfloat) || type == typeof (decimal);
			var element = context.AsXElement;
			if (element != null) {
				if (type == typeof (RectangleF))
					result = new RectangleF (element.AttributeOrDefault ("x", 0f), element.AttributeOrDefault ("y", 0f), element.AttributeOrDefault ("width", 0f), element.AttributeOrDefault ("height", 0f));
				else if (type == typeof (SizeF))
					result = new SizeF (element.AttributeOrDefault ("width", 0f), element.AttributeOrDefault ("height", 0f));
				else if (type == typeof (PointF))
					result = new PointF (element.AttributeOrDefault ("x", 0f), element.AttributeOrDefault ("y", 0f));
				else if (numeric && type != typeof (bool) && element.Attribute ("value") != null)
					result = ChangeType (element.Attribute ("value").Value, type);
				return result != null;
			}

			var text = context.XObject.GetValue ();
			if (type == typeof (string))
				result = text;
			else if (type.IsEnum)
				result = XmlToEnum (type, text);
			else if (numeric)
				result = ChangeType (text, type);
			return result != null;
		}

		/// <summary>
		/// Creates the native object of an element; none here.
		/// </summary>
		protected virtual object InstantiateNativeObject (ParseContext context, out ProxiedException error)
		{
			error = null;
			return null;
		}

		/// <summary>
		/// The object to render in place of a native object; the object itself here.
		/// </summary>
		protected virtual object WrapViewForRendering (object view)
		{
			return view;
		}

		/// <summary>
		/// Called for a node that names no property of the native object.
		/// </summary>
		protected virtual void ParseUnknownProperty (object result, ParseContext context)
		{
		}

		/// <summary>
		/// True for the nodes of model that are bookkeeping (ids, keys, custom class names, canvas
		/// positions...) or that the parser reads elsewhere.
		/// </summary>
		protected virtual bool ShouldSkip (object model, ParseContext context)
		{
			return SkippedNames.Contains (context.LocalName) || context.ElementKey == "canvasLocation";
		}

		/// <summary>
		/// Parses element (a child of context's node, or the node itself) in a new child context and
		/// returns its model.
		/// </summary>
		protected ModelObject ParseChild (ParseContext context, XElement element, object native = null)
		{
			var child = new ParseContext (context, element);
			ParseCore (child, native);
			return child.ModelObject;
		}

		/// <summary>
		/// The models of type T among the children of context's element.
		/// </summary>
		protected T[] ParseChildren<T> (ParseContext context) where T : ModelObject
		{
			return context.AsXElement.Elements ().Select (e => ParseChild (context, e) as T).Where (m => m != null).ToArray ();
		}

		static T Connection<T> (T connection, XElement element, ModelObject parent) where T : ModelObject
		{
			connection.Id = element.GetId ();
			connection.Element = element;
			connection.Parent = parent;
			return connection;
		}

		object NativeValue (object native, string xmlName)
		{
			var property = native == null ? null : XmlPropertyToClrProperty (native, xmlName);
			return property == null || property.GetIndexParameters ().Length > 0 ? null : property.GetValue (native);
		}

		protected virtual bool ParseElement (IosDocument model, ParseContext context)
		{
			switch (context.LocalName) {
			case "simulatedMetricsContainer":
				model.DefaultSimulatedMetrics = SimulatedMetricsContainer.FromElement (context.AsXElement);
				return true;
			case "device":
				// Documents of Xcode 8 and later name the device they are shown on instead.
				if (model.DefaultSimulatedMetrics == null)
					model.DefaultSimulatedMetrics = MetricsForDevice (context.AsXElement, model.TargetRuntime);
				return true;
			case "dependencies":
			case "resources":
			case "inferredMetricsTieBreakers":
				return true;
			}
			return false;
		}

		/// <summary>
		/// The default metrics a &lt;device id="retina4_7" orientation="portrait"/&gt; implies: its
		/// screen, its orientation and, on phones and tablets, a status bar.
		/// </summary>
		static SimulatedMetricsContainer MetricsForDevice (XElement device, DeviceFamily targetRuntime)
		{
			var metrics = new SimulatedMetricsContainer ();
			if (targetRuntime == DeviceFamily.iPhone || targetRuntime == DeviceFamily.iPad)
				metrics.StatusBar = new SimulatedStatusBarMetrics ();
			var id = device.AttributeOrDefault ("id") ?? string.Empty;
			var screen = id.StartsWith ("ipad", StringComparison.OrdinalIgnoreCase) ? "iPad" :
				id == "retina3_5" ? "retina3.5" : id == "retina4_0" ? "retina4" : id == "retina4_7" ? "retina47" : id == "retina5_5" ? "retina55" : null;
			if (screen != null)
				metrics.Destination = new SimulatedScreenMetrics { Type = screen };
			if (device.AttributeOrDefault ("orientation") == "landscape")
				metrics.Orientation = new SimulatedOrientationMetrics { Orientation = "landscapeRight" };
			return metrics;
		}

		protected virtual bool ParseElement (Storyboard model, ParseContext context)
		{
			if (context.LocalName != "scenes")
				return false;
			model.Scenes.AddRange (ParseChildren<Scene> (context));
			return true;
		}

		protected virtual bool ParseElement (Xib model, ParseContext context)
		{
			if (context.LocalName != "objects")
				return false;
			model.Objects.AddRange (ParseChildren<ModelObject> (context));
			return true;
		}

		/// <summary>
		/// The objects of a scene: the view controller (the one that is the scene's
		/// sceneMemberID="viewController", else the first) and the others.
		/// </summary>
		protected virtual bool ParseElement (Scene model, ParseContext context)
		{
			if (context.LocalName != "objects")
				return false;
			foreach (var element in context.AsXElement.Elements ()) {
				var child = ParseChild (context, element);
				var controller = child as ProxiedViewController;
				if (controller != null && (model.ViewController == null || element.AttributeOrDefault ("sceneMemberID") == "viewController")) {
					if (model.ViewController != null)
						model.Objects.Add (model.ViewController);
					model.ViewController = controller;
				} else if (child != null) {
					model.Objects.Add (child);
				}
			}
			return true;
		}

		/// <summary>
		/// Connections (outlets and segues; actions are not modelled) and simulated metrics.
		/// </summary>
		protected virtual bool ParseElement (ProxiedUiKitObject model, ParseContext context)
		{
			var element = context.AsXElement;
			if (element == null)
				return false;
			if (context.LocalName != "connections")
				return model.SimulatedMetrics != null && model.SimulatedMetrics.Load (element);

			foreach (var connection in element.Elements ()) {
				switch (connection.Name.LocalName) {
				case "outlet":
				case "outletCollection":
					model.Outlets.Add (Connection (new Outlet {
						Property = connection.AttributeOrDefault ("property"),
						Destination = connection.AttributeOrDefault ("destination"),
					}, connection, model));
					break;
				case "segue":
					model.Segues.Add (Connection (new Segue {
						Destination = connection.AttributeOrDefault ("destination"),
						Kind = connection.AttributeOrDefault ("kind"),
						Relationship = connection.AttributeOrDefault ("relationship"),
						Identifier = connection.AttributeOrDefault ("identifier"),
					}, connection, model));
					break;
				}
			}
			return true;
		}

		protected virtual bool ParseElement (ProxiedViewController model, ParseContext context)
		{
			switch (context.ElementKey) {
			case "view":
				model.View = ParseChild (context, context.AsXElement) as ProxiedView;
				return true;
			case "tabBarItem":
				model.TabBarItem = ParseChild (context, context.AsXElement) as ProxiedView;
				return true;
			}
			if (context.AsXElement == null)
				return false;
			switch (context.LocalName) {
			case "navigationItem":
				model.NavigationItem = ParseChild (context, context.AsXElement) as ProxiedNavigationItem;
				return true;
			case "layoutGuides":
				model.LayoutGuides = ParseChild (context, context.AsXElement) as LayoutGuides;
				return true;
			case "toolbarItems":
				model.ToolbarItems = ParseChild (context, context.AsXElement) as ToolbarItems;
				var controller = model.ProxiedObject as UIViewController;
				if (controller != null && model.ToolbarItems != null)
					controller.ToolbarItems = model.ToolbarItems.Select (i => i.ProxiedObject).OfType<UIBarButtonItem> ().ToArray ();
				return true;
			}
			return false;
		}

		protected virtual bool ParseElement (ProxiedNavigationController model, ParseContext context)
		{
			switch (context.ElementKey) {
			case "navigationBar":
				model.NavigationBar = ParseChild (context, context.AsXElement) as ProxiedNavigationBar;
				return true;
			case "toolbar":
				model.Toolbar = ParseChild (context, context.AsXElement) as ProxiedToolbar;
				return true;
			}
			return false;
		}

		protected virtual bool ParseElement (ProxiedTabBarController model, ParseContext context)
		{
			if (context.AsXElement == null || context.LocalName != "tabBar")
				return false;
			model.TabBar = ParseChild (context, context.AsXElement) as ProxiedView;
			return true;
		}

		protected virtual bool ParseElement (ProxiedPageViewController model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (LayoutGuides model, ParseContext context)
		{
			if (context.AsXElement != null)
				model.Add (ParseChild (context, context.AsXElement) as LayoutGuide);
			return true;
		}

		protected virtual bool ParseElement (ToolbarItems model, ParseContext context)
		{
			if (context.AsXElement != null)
				model.Add (ParseChild (context, context.AsXElement) as ProxiedBarButtonItem);
			return true;
		}

		/// <summary>
		/// Everything of a constraint is read when it is created.
		/// </summary>
		protected virtual bool ParseElement (Constraint model, ParseContext context)
		{
			return true;
		}

		protected virtual bool ParseElement (LayoutGuide model, ParseContext context)
		{
			return true;
		}

		/// <summary>
		/// Subviews, constraints, the frame, a read-only content view (as of a visual effect view)
		/// and the size class variations: the &lt;variation&gt; elements that apply to the current
		/// size class are read, least specific first, in place of the first of them; their masks
		/// install and uninstall subviews and constraints.
		/// </summary>
		protected virtual bool ParseElement (ProxiedView model, ParseContext context)
		{
			var element = context.AsXElement;
			if (element == null)
				return false;

			switch (context.LocalName) {
			case "subviews":
				model.SetSubviews (model.Subviews.Concat (ParseChildren<ProxiedView> (context)).ToArray ());
				return true;
			case "constraints":
				model.Constraints.AddRange (ParseChildren<Constraint> (context));
				return true;
			case "variation":
				if (element.Parent.Element ("variation") == element) {
					foreach (var variation in element.Parent.VariationsFor (model.CurrentSizeClass))
						ParseMembers (new ParseContext (context, variation), model.ProxiedObject);
				}
				return true;
			case "mask":
				var candidates = context.ElementKey == "constraints" ? model.Constraints.Cast<ModelObject> () : model.Subviews;
				foreach (var reference in element.Elements ()) {
					var target = candidates.FirstOrDefault (m => m.Id != null && m.Id == reference.AttributeOrDefault ("reference"));
					if (target != null)
						target.Installed = reference.Name.LocalName == "include";
				}
				return true;
			}

			switch (context.ElementKey) {
			case "frame":
				var frame = element.Parent.GetRect ("frame");
				if (frame.HasValue)
					model.SetFrame (frame.Value);
				return true;
			case "contentView":
				var content = ParseChild (context, element, NativeValue (model.ProxiedObject, "contentView")) as ProxiedView;
				model.SetSubviews (model.Subviews.Concat (new [] { content }).ToArray ());
				return true;
			}
			return false;
		}

		/// <summary>
		/// The items of a bar become its subviews.
		/// </summary>
		bool ParseBarItems (ProxiedView model, ParseContext context)
		{
			if (context.AsXElement == null || context.LocalName != "items")
				return false;
			model.SetSubviews (model.Subviews.Concat (ParseChildren<ProxiedView> (context)).ToArray ());
			return true;
		}

		protected virtual bool ParseElement (ProxiedNavigationBar model, ParseContext context)
		{
			return ParseBarItems (model, context);
		}

		protected virtual bool ParseElement (ProxiedToolbar model, ParseContext context)
		{
			return ParseBarItems (model, context);
		}

		protected virtual bool ParseElement (ProxiedTabBar model, ParseContext context)
		{
			return ParseBarItems (model, context);
		}

		/// <summary>
		/// systemItem is read when the item is created.
		/// </summary>
		protected virtual bool ParseElement (ProxiedBarItem model, ParseContext context)
		{
			return context.AttributeName == "systemItem";
		}

		protected virtual bool ParseElement (ProxiedBarButtonItem model, ParseContext context)
		{
			if (context.ElementKey == "customView") {
				model.SetSubviews (new [] { ParseChild (context, context.AsXElement) as ProxiedView });
				return true;
			}
			return context.AttributeName == "width";
		}

		protected virtual bool ParseElement (ProxiedNavigationItem model, ParseContext context)
		{
			var element = context.AsXElement;
			if (element == null)
				return false;
			switch (context.ElementKey) {
			case "leftBarButtonItem":
				model.LeftBarButtonItems.Add (ParseChild (context, element) as ProxiedBarButtonItem);
				break;
			case "rightBarButtonItem":
				model.RightBarButtonItems.Add (ParseChild (context, element) as ProxiedBarButtonItem);
				break;
			case "titleView":
				model.TitleView = ParseChild (context, element) as ProxiedView;
				return true;
			default:
				if (context.LocalName == "leftBarButtonItems")
					model.LeftBarButtonItems.AddRange (ParseChildren<ProxiedBarButtonItem> (context));
				else if (context.LocalName == "rightBarButtonItems")
					model.RightBarButtonItems.AddRange (ParseChildren<ProxiedBarButtonItem> (context));
				else
					return false;
				break;
			}
			// The bar button items are the item's subviews too, so they are measured and rendered with it.
			model.SetSubviews (model.LeftBarButtonItems.Concat (model.RightBarButtonItems).ToArray ());
			return true;
		}

		/// <summary>
		/// Header and footer views; the sections (static content) or prototype cells become the
		/// subviews.
		/// </summary>
		protected virtual bool ParseElement (ProxiedTableView model, ParseContext context)
		{
			var element = context.AsXElement;
			if (element == null)
				return false;
			switch (context.ElementKey) {
			case "tableHeaderView":
				model.TableHeaderView = ParseChild (context, element) as ProxiedView;
				return true;
			case "tableFooterView":
				model.TableFooterView = ParseChild (context, element) as ProxiedView;
				return true;
			}
			if (context.LocalName != "sections" && context.LocalName != "prototypes")
				return false;
			model.SetSubviews (model.Subviews.Concat (ParseChildren<ProxiedView> (context)).ToArray ());
			return true;
		}

		protected virtual bool ParseElement (ProxiedTableViewSection model, ParseContext context)
		{
			if (context.AsXElement != null && context.LocalName == "cells") {
				model.SetSubviews (model.Subviews.Concat (ParseChildren<ProxiedView> (context)).ToArray ());
				return true;
			}
			return context.AttributeName == "headerTitle" || context.AttributeName == "footerTitle";
		}

		/// <summary>
		/// The content view is the only subview; rowHeight is read by the model itself.
		/// </summary>
		protected virtual bool ParseElement (ProxiedTableViewCell model, ParseContext context)
		{
			if (context.ElementKey == "contentView") {
				model.SetSubviews (new [] { ParseChild (context, context.AsXElement, NativeValue (model.ProxiedObject, "contentView")) as ProxiedView });
				return true;
			}
			return context.AttributeName == "rowHeight";
		}

		/// <summary>
		/// The cells become the subviews; the layout and dataMode were read when the collection
		/// view was created.
		/// </summary>
		protected virtual bool ParseElement (ProxiedCollectionView model, ParseContext context)
		{
			var element = context.AsXElement;
			if (element == null)
				return context.AttributeName == "dataMode";
			switch (context.ElementKey) {
			case "backgroundView":
				model.BackgroundView = ParseChild (context, element) as ProxiedView;
				return true;
			case "sectionHeaderView":
				model.HeaderView = ParseChild (context, element) as ProxiedCollectionReusableView;
				return true;
			case "sectionFooterView":
				model.FooterView = ParseChild (context, element) as ProxiedCollectionReusableView;
				return true;
			case "collectionViewLayout":
				return true;
			}
			if (context.LocalName != "cells")
				return false;
			model.SetSubviews (model.Subviews.Concat (ParseChildren<ProxiedView> (context)).ToArray ());
			return true;
		}

		/// <summary>
		/// The content view is parsed into the cell's own; its subviews and constraints become the
		/// cell's.
		/// </summary>
		protected virtual bool ParseElement (ProxiedCollectionViewCell model, ParseContext context)
		{
			if (context.ElementKey != "contentView")
				return false;
			var content = ParseChild (context, context.AsXElement, NativeValue (model.ProxiedObject, "contentView")) as ProxiedView;
			if (content != null) {
				model.SetSubviews (model.Subviews.Concat (content.Subviews).ToArray ());
				model.Constraints.AddRange (content.Constraints);
			}
			return true;
		}

		protected virtual bool ParseElement (ProxiedSegmentedControl model, ParseContext context)
		{
			if (context.AsXElement == null || context.LocalName != "segments")
				return false;
			model.SetSubviews (model.Subviews.Concat (ParseChildren<Segment> (context)).ToArray ());
			return true;
		}

		protected virtual bool ParseElement (ProxiedSearchBar model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedTextView model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedActivityIndicatorView model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedButton model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedDatePicker model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedTapGestureRecognizer model, ParseContext context)
		{
			return false;
		}

		protected virtual bool ParseElement (ProxiedLongPressGestureRecognizer model, ParseContext context)
		{
			return false;
		}
	}
}
