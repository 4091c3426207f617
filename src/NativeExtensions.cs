/*
 * Sends Objective-C messages by selector name through MessagingCompat and wraps the returned
 * handles with Runtime.GetNSObject, for members the code reaches only by selector or through the
 * objc runtime library. The selectors are cached in the nested Selectors class, and UIColor,
 * UITableViewCell and UIWindow class objects are resolved once and reused as receivers. The
 * associated-object helpers and the method-replacement helpers work together in
 * SetIntrinsicContentSize: the size is stored on the view first, the class's intrinsicContentSize
 * is replaced once per class, and the replacement reads the stored value back. Shared static state
 * is the legacy-UI flag, the swizzled class set and the cached class and selector objects. The
 * file also holds geometry conversions and rounding helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.CompilerServices;

using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design
{
	public static class NativeExtensions
	{
		#region Constants
		/// <summary>
		/// Path of the Objective-C runtime library that the DllImport declarations for associated
		/// objects and method replacement bind to.
		/// </summary>
		const string LIB_OBJC = "/usr/lib/libobjc.dylib";
		/// <summary>
		/// Of these three paths, only GraphicsServicesFramework is loaded in this class, by the
		/// ApplicationUsesLegacyUI setter.
		/// </summary>
		public const string GraphicsServicesFramework = "/System/Library/PrivateFrameworks/GraphicsServices.framework/GraphicsServices";
		public const string PepperUIFramework = "/System/Library/PrivateFrameworks/PepperUICore.framework/PepperUICore";
		public const string SockPuppetGizmoFramework = "/System/Library/PrivateFrameworks/SockPuppetGizmo.framework/SockPuppetGizmo";

		/// <summary>
		/// Any NSObject can act as the target of InvokeOnMainThread, so SafeInvokeOnMainThread uses
		/// this single shared instance.
		/// </summary>
		private static readonly NSObject invoker = new NSObject();

        /// <summary>
        /// Resolved by name when the type initializes, then used as message receivers by
        /// GetSystemColor, UITableViewCellWithFrameReuseIdentifier and GetAllWindows.
        /// </summary>
        static Class uiColor = new Class ("UIColor");
        static Class uiTableViewCell = new Class("UITableViewCell");
        static Class uiWindow = new Class("UIWindow");

		/// <summary>
		/// Starts true only on systems below 7.0, and the ApplicationUsesLegacyUI setter keeps it
		/// in step afterwards.
		/// </summary>
		static bool useLegacyUI = !UIDevice.CurrentDevice.CheckSystemVersion (7, 0);
		#endregion

		#region Selector Constants

		/// <summary>
		/// Each selector is registered once and cached, so the message sends below pass a stored
		/// handle instead of looking up the name on every call.
		/// </summary>
		public static class Selectors
		{
			public static readonly Selector alloc = new Selector("alloc");
			public static readonly Selector init = new Selector("init");
			public static readonly Selector @class = new Selector("class");
			public static readonly Selector release = new Selector("release");

			public static readonly Selector style = new Selector("style");
			public static readonly Selector view = new Selector("view");

			public static readonly Selector _frameOfBarButtonItem = new Selector("_frameOfBarButtonItem:");
			public static readonly Selector _titleView = new Selector("_titleView");

			public static readonly Selector initWithFrameReuseIdentifier = new Selector("initWithFrame:reuseIdentifier:");
			public static readonly Selector hidesAccessoryWhenEditing = new Selector("hidesAccessoryWhenEditing");
			public static readonly Selector setHidesAccessoryWhenEditing = new Selector("setHidesAccessoryWhenEditing:");
			public static readonly Selector _systemColorName = new Selector("_systemColorName");
			public static readonly Selector statusBarWindow = new Selector("statusBarWindow");
			public static readonly Selector setOrientationAnimated = new Selector("setOrientation:animated:");
            public static readonly Selector respondsToSelector = new Selector("respondsToSelector:");
            public static readonly Selector instancesRespondToSelector = new Selector("instancesRespondToSelector:");
            public static readonly Selector infoViewForSegment = new Selector("infoViewForSegment:");
            public static readonly Selector buttonWithType = new Selector("buttonWithType:");
            public static readonly Selector intrinsicContentSize = new Selector("intrinsicContentSize");

            public static readonly Selector _layoutVariablesWithAmbiguousValue = new Selector("_layoutVariablesWithAmbiguousValue");
            public static readonly Selector nsli_minXVariable = new Selector("nsli_minXVariable");
            public static readonly Selector nsli_minYVariable = new Selector("nsli_minYVariable");
            public static readonly Selector nsli_boundsWidthVariable = new Selector("nsli_boundsWidthVariable");
            public static readonly Selector nsli_boundsHeightVariable = new Selector("nsli_boundsHeightVariable");

            public static readonly Selector allWindowsIncludingInternalWindowsOnlyVisibleWindows = new Selector("allWindowsIncludingInternalWindows:onlyVisibleWindows:");
		}
		#endregion

		#region Managed extensions

		/// <summary>
		/// Delegate signature that the GraphicsServices function pointer is converted to; the bool
		/// parameter is marshalled as a native Boolean.
		/// </summary>
		delegate void GSApplicationSetUsesLegacyUI([MarshalAs(UnmanagedType.Bool)] bool value);

		/// <summary>
		/// The getter returns the cached flag and does not query the system again.
		/// </summary>
		public static bool ApplicationUsesLegacyUI {
			get { return useLegacyUI; }
			set {
				// Returns early on an unchanged value, so the default is not registered again and
				// the native function is not called twice.
				if (useLegacyUI == value)
					return;

				// Registers the value in the volatile registration domain of NSUserDefaults, so it
				// applies to this process only and is not written to the stored defaults.
				NSDictionary defaults = NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(value), new NSString("UIUseLegacyUI"));
				NSUserDefaults.StandardUserDefaults.RegisterDefaults (defaults);

				// If the framework or the symbol cannot be found, the native call is skipped
				// without an error, and the flag below is still updated.
				IntPtr handle = Dlfcn.dlopen (GraphicsServicesFramework, 0);
				if (handle != IntPtr.Zero) {
					IntPtr symbol = Dlfcn.dlsym (handle, "GSApplicationSetUsesLegacyUI");
					if (symbol != IntPtr.Zero) {
						var func = Marshal.GetDelegateForFunctionPointer<GSApplicationSetUsesLegacyUI>(symbol);
						func (value);
					}
				}

				useLegacyUI = value;
			}
		}

		/// <summary>
		/// Compares the full assembly name exactly against four fixed strings, so any other
		/// version, culture or key token makes this return false.
		/// </summary>
		public static bool IsDeclaredInMonoTouch(this Type type)
		{
			return (type.Assembly.FullName == "monotouch, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065") ||
				(type.Assembly.FullName == "Xamarin.iOS, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065") ||
				(type.Assembly.FullName == "Xamarin.TVOS, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065") ||
				(type.Assembly.FullName == "Xamarin.iOS, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");
		}

		/// <summary>
		/// Goes by the declaring type, so a member inherited from a binding type but declared in a
		/// user type counts as not declared in the binding.
		/// </summary>
		public static bool IsDeclaredInMonoTouch(this System.Reflection.MemberInfo member)
		{
			return IsDeclaredInMonoTouch (member.DeclaringType);
		}

		/// <summary>
		/// Sends alloc and then init to the result; the raw handle returned carries the reference
		/// from alloc, which the caller must balance.
		/// </summary>
		public static IntPtr AllocInit(this Class klass)
		{
			return MessagingCompat.IntPtr_objc_msgSend(
                MessagingCompat.IntPtr_objc_msgSend(klass.Handle, Selectors.alloc.Handle), 
                Selectors.init.Handle
			);
		}

		public static IntPtr ButtonWithType(this Class klass, UIButtonType type)
		{
            // The enum value is widened to nint because the class method takes a native integer
            // argument.
            return MessagingCompat.IntPtr_objc_msgSend_nint(klass.Handle, Selectors.buttonWithType.Handle, (nint)type);
		}

		/// <summary>
		/// Asks the native object for its class at run time, which can be a different class from
		/// the managed wrapper's type.
		/// </summary>
		public static Class GetNativeClass(this INativeObject obj)
		{
			return new Class (MessagingCompat.IntPtr_objc_msgSend (obj.Handle, Selectors.@class.Handle));
		}

		public static bool InstancesRespondTo(this Class klass, Selector sel)
		{
			return InstancesRespondTo(klass, sel.Handle);
		}

		public static bool InstancesRespondTo(this Class klass, IntPtr sel)
		{
			// Asks the class whether its instances implement the selector, so no instance is
			// needed for the check.
			return MessagingCompat.bool_objc_msgSend_IntPtr(klass.Handle, Selectors.instancesRespondToSelector.Handle, sel);
		}

		public static bool RespondsToSelector(this INativeObject obj, Selector sel)
		{
			return RespondsToSelector(obj, sel.Handle);
		}

		public static bool RespondsToSelector(this INativeObject obj, IntPtr sel)
		{
			// Yields false for a selector the object does not implement instead of raising an
			// unrecognized-selector error.
			return MessagingCompat.bool_objc_msgSend_IntPtr(obj.Handle, Selectors.respondsToSelector.Handle, sel);
		}
		// Handier sorts of "UIView.RespondsToSelector("this:should:be:like:this:")"

		public static void InvokeIfSupported<TObj>(this TObj obj, Expression<Action<TObj>> lambda) where TObj : INativeObject
		{
			// The expression is compiled on every call, and only after the selector check
			// succeeds.
			if (Supports(obj, lambda))
				lambda.Compile ().Invoke(obj);
		}

		public static TResult InvokeIfSupported<TObj, TResult>(this TObj obj, Expression<Func<TObj, TResult>> lambda, TResult @default = default(TResult)) where TObj : INativeObject
		{
			// Returns @default, which is default(TResult) unless given, whenever the object does
			// not respond to the selector.
			return Supports(obj, lambda)? lambda.Compile ().Invoke(obj) : @default;
		}
			
		private static bool Supports(this INativeObject obj, LambdaExpression lambda)
		{
			// Only a lambda whose body is a single method call is accepted; a property access or
			// any other body type throws NotSupportedException.
			var body = lambda.Body as MethodCallExpression;

			if (body == null)
				throw new NotSupportedException (lambda.Body.NodeType.ToString ());

			// Looks up the Export attribute with inheritance, so an override without its own
			// attribute still finds the one on the base method.
			var export = Attribute.GetCustomAttribute (body.Method, typeof(ExportAttribute), true) as ExportAttribute;

			if (export == null)
				throw new ArgumentException ("Member is not exported to ObjC");
		
			// Falls back to the managed method name when the attribute has no selector, so a
			// method named Foo with a selector-less Export is checked as "Foo".
			var sel = new Selector (export.Selector ?? body.Method.Name);

			return RespondsToSelector (obj, sel);
		}

		public static bool IsSupported(this PropertyInfo prop)
		{
			// Availability is decided entirely by the AvailabilityExtensions helper against the
			// host platform.
			return (TouchUnit.Bindings.AvailabilityExtensions.IsAvailableOnHostPlatform(prop));
		}

		public static bool IsSupported(this Type type)
		{
			// UISplitViewController is ok on iPhone 6 Plus even though it's available as of 8.0 only
			UIDevice device = UIDevice.CurrentDevice;
			// Any type assignable to UISplitViewController is accepted on iPad, or on any idiom
			// from 8.0 on, and the general availability check is skipped for it.
			if (typeof(UISplitViewController).IsAssignableFrom(type))
				return (device.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad || device.CheckSystemVersion(8, 0));

			return (TouchUnit.Bindings.AvailabilityExtensions.IsAvailableOnHostPlatform(type));
		}

		public static void DrawStringExtension(this NSString str, CGPoint location, UIFont font)
		{
			UIStringDrawing.DrawString(str, location, font);
		}

		public static CGSize GetStringSize(this NSString str, UIFont font)
		{
            return UIStringDrawing.StringSize(str, font);
		}

		public static CGSize GetStringSize(this NSString str, UIFont font, CGSize constrainedToSize)
		{
			return UIStringDrawing.StringSize(str, font, constrainedToSize);
		}

		public static void Replace(this NSMutableDictionary dict, string oldKey, string newKey, NSObject defaultValue = null)
		{
			// NSString keys are created so that both lookups use native string keys.
			var oldString = new NSString (oldKey);
			var newString = new NSString (newKey);

			// Moves the value: with {"a": x}, Replace("a", "b") leaves {"b": x}. If "a" is
			// missing, "b" is set only when a default is given, and otherwise nothing changes.
			if (dict.ContainsKey (oldString)) {
				dict [newString] = dict [oldString];
				dict.Remove (oldString);
			} else if (defaultValue != null)
				dict [newString] = defaultValue;
		}

		public static UIColor GetSystemColor(this string name)
		{
			// The name is used directly as a class-side selector on UIColor, e.g. "redColor"; a
			// name UIColor does not respond to returns null instead of sending the message.
			IntPtr sel = Selector.GetHandle(name);

			return uiColor.RespondsToSelector(sel)?
				Runtime.GetNSObject<UIColor>(MessagingCompat.IntPtr_objc_msgSend(uiColor.Handle, sel)) : null;
		}

		public static string GetSystemColorName(this UIColor color)
		{
			// A nil result from the message wraps to null, which becomes a null name.
			var nameStr = Runtime.GetNSObject(MessagingCompat.IntPtr_objc_msgSend(color.Handle, Selectors._systemColorName.Handle));
			return (nameStr == null)? null : nameStr.ToString ();
		}

		public static UIColor ToUIColor(this Tuple<float,float,float,float> color)
		{
			return new UIColor(color.Item1, color.Item2, color.Item3, color.Item4);
		}

		public static CGColor ToCGColor(this Tuple<float,float,float,float> color)
		{
			// Builds a color from all four components in a generic RGB space, then makes a copy of
			// it whose alpha is set again from Item4.
			return new CGColor(new CGColor(CGColorSpace.CreateGenericRgb(), new [] { (nfloat) color.Item1, (nfloat) color.Item2, (nfloat) color.Item3, (nfloat) color.Item4 }), (nfloat) color.Item4);
		}

		public static bool CanGetRGBA(this UIColor color)
		{
			// RGB and monochrome color spaces are the ones treated as convertible to red, green,
			// blue and alpha components; every other model returns false.
			var model = color.CGColor.ColorSpace.Model;
			return (model == CGColorSpaceModel.RGB || model == CGColorSpaceModel.Monochrome);
		}

        public static UITableViewCell UITableViewCellWithFrameReuseIdentifier(CGRect frame, string reuseIdentifier)
        {
            // Sends alloc and then initWithFrame:reuseIdentifier: directly, passing a nil
            // identifier when reuseIdentifier is null.
            var handle = MessagingCompat.IntPtr_objc_msgSend_CGRect_IntPtr(
                MessagingCompat.IntPtr_objc_msgSend(
                    uiTableViewCell.Handle, 
                    Selectors.alloc.Handle
                ), 
                Selectors.initWithFrameReuseIdentifier.Handle,
                frame,
                reuseIdentifier != null ? new NSString(reuseIdentifier).Handle : IntPtr.Zero
            );
            var cellNSO = Runtime.GetNSObject<UITableViewCell>(handle);
            // The managed wrapper now holds the cell, so releasing here balances the reference
            // taken by alloc.
            MessagingCompat.void_objc_msgSend(handle, Selectors.release.Handle);
            return cellNSO;
        }

        public static UITableViewCellStyle GetCellStyle(this UITableViewCell cell)
        {
            // The native style value is read as an int and cast to the enum.
            return (UITableViewCellStyle) MessagingCompat.int_objc_msgSend(cell.Handle, Selectors.style.Handle);
        }
		
		public static bool GetHidesAccessoryWhenEditing(this UITableViewCell cell)
		{
			return MessagingCompat.bool_objc_msgSend(cell.Handle, Selectors.hidesAccessoryWhenEditing.Handle);
		}

		public static void SetHidesAccessoryWhenEditing(this UITableViewCell cell, bool value)
		{
			MessagingCompat.void_objc_msgSend_bool(cell.Handle, Selectors.setHidesAccessoryWhenEditing.Handle, value);
		}

		public static UIView GetInfoViewForSegment(this UISegmentedControl control, int index)
		{
			// The index is passed as an int argument, and the returned handle is cast to UIView,
			// which fails if the object is not a view.
			return (UIView) Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend_int (control.Handle, Selectors.infoViewForSegment.Handle, index));
		}

		public static CGRect GetFrameOfBarButtonItem(this UIToolbar bar, UIBarButtonItem item)
		{
			CGRect rect;
			// The stret variant is used because the message returns a CGRect struct, which is
			// written to rect through the out parameter.
			MessagingCompat.CGRect_objc_msgSend_stret_IntPtr (out rect, bar.Handle, Selectors._frameOfBarButtonItem.Handle, item.Handle);
			return rect;
		}

		public static UIWindow[] GetAllWindows (bool onlyVisible)
		{
			// The first argument is always true, so internal windows are included, and onlyVisible
			// controls the second filter.
			IntPtr handle = MessagingCompat.IntPtr_objc_msgSend_bool_bool (uiWindow.Handle, Selectors.allWindowsIncludingInternalWindowsOnlyVisibleWindows.Handle, true, onlyVisible);
			NSArray array = (NSArray)Runtime.GetNSObject (handle);
			// The native array's count sets the array size, and each element is wrapped as a
			// UIWindow in order.
			UIWindow[] windows = new UIWindow [(int)array.Count];
			for (int i = 0; i < windows.Length; i++) {
				windows [i] = array.GetItem<UIWindow> ((nuint)i);
			}
			return windows;
		}

        public static CGRect GetStatusBarFrame (this UIApplication app)
        {
            return app.StatusBarFrame;
        }

        public static UIWindow GetStatusBarWindow (this UIApplication app)
		{
			// Checks respondsToSelector: first, so on a system without statusBarWindow this
			// returns null instead of sending an unknown message.
			if (!MessagingCompat.bool_objc_msgSend_IntPtr (app.Handle, Selectors.respondsToSelector.Handle, Selectors.statusBarWindow.Handle))
				return null;

			var handle = MessagingCompat.IntPtr_objc_msgSend (app.Handle, Selectors.statusBarWindow.Handle);
			return (handle != IntPtr.Zero)? (UIWindow) Runtime.GetNSObject (handle) : null;
		}

		public static void TryHideStatusBarViews(this UIApplication app)
		{
			// Hide the statusbar clock and battery percentage indicator, if they exists
			TryHideView (app, "UIStatusBar", "UIStatusBarForegroundView", "UIStatusBarTimeItemView");
			// Each item is looked up independently, so a missing time view does not stop the
			// battery percentage view from being hidden.
			TryHideView (app, "UIStatusBar", "UIStatusBarForegroundView", "UIStatusBarBatteryPercentItemView");
		}

		static void TryHideView(this UIApplication app, params string[] hierarchy)
		{
			// Does nothing when there is no status bar window or when any class along the
			// hierarchy path is not found.
			var statusBarWindow = app.GetStatusBarWindow ();
			if (statusBarWindow != null) {
				var view = statusBarWindow.FindSubview (hierarchy);
				if (view != null)
					view.Hidden = true;
			}
		}

		[DllImport(UIKit.Constants.UIKitLibrary)]
		extern static IntPtr _UICreateScreenUIImage();

		public static UIImage CaptureScreenImage()
		{
			// Wraps the image handle returned by the UIKit function in a managed UIImage.
			return Runtime.GetNSObject<UIImage>(_UICreateScreenUIImage());
		}

		public static void SetOrientation(this UIDevice device, UIDeviceOrientation orientation, bool animated)
		{
			// The orientation enum is passed as an int together with the animated flag.
			MessagingCompat.void_objc_msgSend_int_bool (device.Handle, Selectors.setOrientationAnimated.Handle, (int)orientation, animated);
		}

		#endregion

        #region UIView extensions
        
		// Fixes a crash with the unpatched Xamarin.iOS UIView.ViewForFirstBaselineLayout property on iOS 9.
		public static UIView GetViewForBaselineLayout(this UIView view)
		{
			if (ServerParser.AtLeastiOS9) {
				return view.ViewForFirstBaselineLayout;
			}

			return view.ViewForBaselineLayout;
		}

		public static UIView FindSubview(this UIView view, params string[] classNames)
		{
			// A single enumerator is shared across the recursion, so each level of depth consumes
			// the next class name.
			return FindSubview (view, ((IEnumerable<string>)classNames).GetEnumerator ());
		}

		private static UIView FindSubview(UIView view, IEnumerator<string> classNames)
		{
			// Once every name is consumed, the current view is the match; an empty list returns
			// the starting view itself.
			if (!classNames.MoveNext ())
				return view;

			foreach (var subview in view.Subviews) {
				// Matches by the view's description prefix, e.g. "<UIStatusBar:". Only the first
				// matching subview is followed; if that path fails deeper, its siblings are not
				// tried and the result is null.
				if (subview.ToString ().StartsWith ("<" + classNames.Current + ":", StringComparison.InvariantCulture))
					return FindSubview (subview, classNames);
			}

			return null;
		}

		public static UIView FindSuperview(this UIView view, string className)
		{
			// Checks the starting view itself before walking up the superview chain, and returns
			// null when the chain runs out without a match.
			while (view != null && !view.ToString ().StartsWith ("<" + className + ":", StringComparison.InvariantCulture))
				view = view.Superview;

			return view;
		}

		public static UIView ReplaceWith(this UIView first, UIView second)
		{
			// The frame is copied even when first has no superview; in that case second is
			// returned without being added to any view.
			second.Frame = first.Frame;

			if (first.Superview != null) {
				// Adding second before removing first keeps the superview holding a view at every
				// point.
				first.Superview.AddSubview(second);
				first.RemoveFromSuperview();
			}

			return second;
		}
        #endregion

        #region Layout manitpulation

        /// <summary>
        /// Only the handle of this selector is used, as a unique pointer key for the associated
        /// size.
        /// </summary>
        static Selector _swizzledIntrinsicContentSize = new Selector ("_swizzledIntrinsicContentSize");
		/// <summary>
		/// Handles of the native classes whose intrinsicContentSize has already been replaced; a
		/// class is added only once.
		/// </summary>
		static HashSet<IntPtr> swizzledClasses = new HashSet<IntPtr>();

		public static void SetIntrinsicContentSize(this UIView view, CGSize size)
		{
			NSValue value = NSValue.FromCGSize (size);
			// The size is stored before the method is replaced, so the replacement finds it on the
			// first layout pass.
			view.SetAssociatedObject (_swizzledIntrinsicContentSize.Handle, value);

			Class viewClass = view.Class;
            // HashSet.Add returns false for a class already in the set, so each class is swizzled
            // once and later calls only update the stored value.
            if (swizzledClasses.Add(viewClass.Handle))
            {
                viewClass.SwizzleInstanceMethod (Selectors.intrinsicContentSize.Handle, (original, id, sel) => {
                    // Reads the size stored on the receiving instance; instances of the class that
                    // have no stored size fall back to the original implementation.
                    IntPtr objHandle = objc_getAssociatedObject (id, _swizzledIntrinsicContentSize.Handle);
                    var nativeValue = Runtime.GetNSObject (objHandle) as NSValue;
                    return (nativeValue != null)? nativeValue.CGSizeValue : original (id, sel);
                });
            }

			// Makes Auto Layout ask for the size again, which goes through the replaced method.
			view.InvalidateIntrinsicContentSize ();
		}

		public static IEnumerable<ConstraintTypeFlags> GetLayoutVariablesWithAmbiguousValue(this UIView view)
		{
			// This is an iterator, so the message is sent and the warnings are logged only when
			// the result is first enumerated.
			NSArray variables = view.RespondsToSelector(Selectors._layoutVariablesWithAmbiguousValue)? Runtime.GetNSObject<NSArray>(MessagingCompat.IntPtr_objc_msgSend(view.Handle, Selectors._layoutVariablesWithAmbiguousValue.Handle)) : null;

			if (variables == null) {
				LoggingService.LogWarning ("Could not get layout variables with ambiguous values");
				yield break;
			}

			// Handles of the view's own position and size variables, compared by identity with the
			// ambiguous ones below.
			IntPtr horizontal = GetLayoutVariableHandle (view, Selectors.nsli_minXVariable);
			IntPtr vertical = GetLayoutVariableHandle (view, Selectors.nsli_minYVariable);
			IntPtr width = GetLayoutVariableHandle (view, Selectors.nsli_boundsWidthVariable);
			IntPtr height = GetLayoutVariableHandle (view, Selectors.nsli_boundsHeightVariable);

			for (uint i = 0; i < variables.Count; ++i) {
				IntPtr variable = variables.ValueAt (i);
				// A variable that matches none of the four handles is logged with its description
				// and skipped, so the result may have fewer items than the native array.
				if (variable == horizontal)
					yield return ConstraintTypeFlags.Horizontal;
				else if (variable == vertical)
					yield return ConstraintTypeFlags.Vertical;
				else if (variable == width)
					yield return ConstraintTypeFlags.Width;
				else if (variable == height)
					yield return ConstraintTypeFlags.Height;
				else
					LoggingService.LogInfo ("Unknown layout variable: {0}", Runtime.GetNSObject (variable)?.Description ?? "<Unknown>");
			}

		}

		private static IntPtr GetLayoutVariableHandle(this UIView view, Selector sel) {
			// Returns zero and logs a warning when the view does not respond to the selector or
			// the message returns nil.
			IntPtr result = view.RespondsToSelector (sel)? MessagingCompat.IntPtr_objc_msgSend(view.Handle, sel.Handle) : IntPtr.Zero;

			if (result == IntPtr.Zero)
				LoggingService.LogWarning ("Could not get layout variable: {0}", sel.Name);

			return result;
		}
		#endregion

		#region UIImage extensions
		public static UIImage ToImage (this Stream stream)
		{
			// The NSData is disposed when the using block ends, after the image has been created
			// from it.
			using (NSData data = NSData.FromStream (stream))
				return UIImage.LoadFromData (data);
		}
		#endregion
            
		#region UINavigationBar extensions

		public static UIView GetTitleView(this UINavigationItem item)
		{
			// The returned handle is cast to UIView, so a nil result gives null.
			return (UIView) Runtime.GetNSObject(MessagingCompat.IntPtr_objc_msgSend(item.Handle, Selectors._titleView.Handle));
		}

        #endregion
		
        
        #region UITabBarItem extensions

		public static UIView GetView(this UITabBarItem item)
		{
			// Sends the view selector to the item and casts the wrapped result to UIView.
			return (UIView) Runtime.GetNSObject(MessagingCompat.IntPtr_objc_msgSend(item.Handle, Selectors.view.Handle));
		}

		#endregion
		
        #region UIBarButtonItem extensions

		public static UIView GetView(this UIBarButtonItem item)
		{
			// Same message as the tab bar item version, sent to a bar button item.
			return (UIView) Runtime.GetNSObject(MessagingCompat.IntPtr_objc_msgSend(item.Handle, Selectors.view.Handle));
		}

		#endregion

		#region UIViewController extensions

		/// <summary>
		/// Stands in for the top or bottom layout guide. With the legacy UI it is a zero-size view
		/// pinned to the matching edge, and otherwise it forwards to the controller's own guide.
		/// Nothing is created until Length or Handle is first read.
		/// </summary>
		sealed class LayoutGuideWrapper : IUILayoutSupport
		{
			Lazy<UIView> view;
			Lazy<IUILayoutSupport> native;

			public LayoutGuideWrapper(UIViewController vc, string type)
			{
				switch (type) {
				case "top":
					// The legacy flag is read when the wrapper is constructed, so changing it
					// later does not switch a wrapper that already exists.
					if (NativeExtensions.ApplicationUsesLegacyUI) {
						view = new Lazy<UIView>(() => {
							// A zero-size view at the top-left whose flexible bottom and right
							// margins keep it pinned to the top edge when the parent resizes.
							var v = new UIView(new CGRect(0, 0, 0, 0)) {
								AutoresizingMask = UIViewAutoresizing.FlexibleBottomMargin | UIViewAutoresizing.FlexibleRightMargin,
								TranslatesAutoresizingMaskIntoConstraints = true,
							};
							vc.View.AddSubview(v);
							return v;
						});
					} else {
						native = new Lazy<IUILayoutSupport>(() => vc.TopLayoutGuide);
					}
					break;
				case "bottom":
					if (NativeExtensions.ApplicationUsesLegacyUI) {
						view = new Lazy<UIView>(() => {
							var f = vc.View.Bounds;
							// Placed at the bottom of the controller's bounds at creation, e.g. y
							// = 568 for a bounds height of 568, and kept there by the flexible top
							// margin.
							var v = new UIView(new CGRect(0, f.Height, 0, 0)) {
								AutoresizingMask = UIViewAutoresizing.FlexibleTopMargin | UIViewAutoresizing.FlexibleRightMargin,
								TranslatesAutoresizingMaskIntoConstraints = true,
							};
							vc.View.AddSubview(v);
							return v;
						});
					} else {
						native = new Lazy<IUILayoutSupport>(() => vc.BottomLayoutGuide);
					}
					break;
				default:
					throw new NotSupportedException("Layout guide type: " + type);
				}
			}

			public nfloat Length {
				// The legacy placeholder always reports a length of 0.
				get { return native != null? native.Value.Length : 0; }
			}

			public IntPtr Handle {
				// Reading Handle creates the placeholder view, or fetches the native guide, on
				// first access.
				get { return view != null? view.Value.Handle : native.Value.Handle; }
			}

			/// <summary>
			/// Nothing is released here; the placeholder view stays in the controller's view.
			/// </summary>
			public void Dispose()
			{
			}
		}

		public static IUILayoutSupport CreateLayoutGuide(this UIViewController vc, string type)
		{
			return new LayoutGuideWrapper (vc, type);
		}

		#endregion

		#region General extensions

		/// <summary>
		/// Runs the action on the main thread and rethrows any exception it raised on the calling thread.
		/// </summary>
		public static void SafeInvokeOnMainThread(Action action)
		{
			// Captured by the closure and read after InvokeOnMainThread returns, which depends on
			// that call waiting for the action to finish.
			Exception exception = null;

			invoker.InvokeOnMainThread (() => {
				try {
					action();
				} catch (Exception ex) {
					exception = ex;
				}
			});

			if (exception != null)
				throw exception;
		}

		public static PointF ToPointF(this CGPoint point)
		{
			return new PointF ((float)point.X, (float)point.Y);
		}

		public static SizeF ToSizeF(this CGSize size)
		{
			return new SizeF ((float)size.Width, (float)size.Height);
		}

		public static RectangleF ToRectangleF(this CGRect rect)
		{
			return new RectangleF ((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
		}

		public static CGPoint Center(this CGRect rect)
		{
			// Example: a rect at (10, 20) sized 100 by 50 has its center at (60, 45).
			return new CGPoint (rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
		}

		public static PointF Round(this PointF point)
		{
			// Math.Round uses round-half-to-even by default, so 2.5 becomes 2 and 3.5 becomes 4.
			return new PointF ((float)Math.Round (point.X), (float)Math.Round (point.Y));
		}

		public static SizeF Round(this SizeF size)
		{
			return new SizeF ((float)Math.Round (size.Width), (float)Math.Round (size.Height));
		}

		public static RectangleF Round(this RectangleF rect)
		{
			// Rounds the origin and size separately, so the right edge is not rounded on its own.
			return new RectangleF (rect.Location.Round (), rect.Size.Round ());
		}

		public static RectangleF Inset(this RectangleF rect, float dx, float dy)
		{
			// Shrinks the rect on every side: (0, 0, 100, 50) inset by 10 and 5 gives (10, 5, 80,
			// 40); negative values grow it.
			return new RectangleF (rect.X + dx, rect.Y + dy, rect.Width - dx * 2, rect.Height - dy * 2);
		}

		public static CGSize RoundToMultiples(this CGSize size, float value)
		{
			// Floors each side to a multiple of value: 25 by 17 with a value of 8 gives 24 by 16.
			return new CGSize ((float)Math.Floor (size.Width / value) * value, (float)Math.Floor (size.Height / value) * value);
		}

		#endregion

		#region NSObject extensions

		[DllImport(LIB_OBJC)]
		static extern void objc_setAssociatedObject(IntPtr obj, IntPtr key, IntPtr value, ObjcAssociationPolicy policy);

		/// <summary>
		/// The values mirror the Objective-C runtime's association policies; the values without
		/// Nonatomic in the name are the atomic forms.
		/// </summary>
		public enum ObjcAssociationPolicy : int
		{
			Assign = 0,
			// typical "strong" reference
			RetainNonatomic = 1,
			// copies value
			CopyNonatomic = 3,
			Retain = 0x301,
			Copy = 0x303
		}

		public static void SetAssociatedObject(this NSObject obj, IntPtr key, NSObject value, ObjcAssociationPolicy policy = ObjcAssociationPolicy.RetainNonatomic)
		{
			// Only the handle is passed to the runtime, which stores it under the given policy.
			objc_setAssociatedObject (obj.Handle, key, value.Handle, policy);
			// Keeps the managed wrapper alive until the native call has returned, so its handle
			// stays valid during the call.
			GC.KeepAlive (value);
		}

		[DllImport(LIB_OBJC)]
		static extern IntPtr objc_getAssociatedObject(IntPtr obj, IntPtr key);

		public static NSObject GetAssociatedObject(this NSObject obj, IntPtr key)
		{
			// Yields null when nothing is stored under the key.
			return Runtime.GetNSObject (objc_getAssociatedObject (obj.Handle, key));
		}

		#endregion

		#region Class extensions for Swizzle

		/// <summary>
		/// Overloads that each take a different delegate type; the marshaller hands the runtime a
		/// function pointer and converts the previous implementation back to the same delegate
		/// type.
		/// </summary>
		[DllImport(LIB_OBJC)]
		static extern IntPtr method_setImplementation(IntPtr method, IntPtr imp);
		[DllImport(LIB_OBJC)]
		static extern IMP0 method_setImplementation(IntPtr method, IMP0 imp);
		[DllImport(LIB_OBJC)]
		static extern IMP0CGSize method_setImplementation(IntPtr method, IMP0CGSize imp);
		[DllImport(LIB_OBJC)]
		static extern IMP1 method_setImplementation(IntPtr method, IMP1 imp);
		[DllImport(LIB_OBJC)]
		static extern IMP3 method_setImplementation(IntPtr method, IMP3 imp);

		[DllImport(LIB_OBJC)]
		static extern IntPtr method_getImplementation(IntPtr method);

		[DllImport(LIB_OBJC)]
		static extern IntPtr class_getClassMethod(IntPtr aClass, IntPtr aSelector);
		[DllImport(LIB_OBJC)]
		static extern IntPtr class_getInstanceMethod(IntPtr aClass, IntPtr aSelector);


		/// <summary>
		/// Removes overriding of the instance method defined in class' superclass that overriden said method.
		/// </summary>
		/// <remarks>
		/// This is particularly useful for restoring virtual methods that were overriden at one point, and
		/// are now overriden in a custom class that contains useful implementation as well.
		/// In this case, removing the override restores the original implementation, while still providing
		/// all methods.
		/// </remarks>
		public static void RemoveOverride(this Type type, Selector sel)
		{
			// Requires that the class itself has the method, including by inheritance; a class
			// without it throws MissingMethodException.
			var klass = new Class (type);
			var methodHandle = class_getInstanceMethod (klass.Handle, sel.Handle);
			if (methodHandle == IntPtr.Zero)
				throw new MissingMethodException (String.Format ("Class '{0}' doesn't have instance method '{1}'", klass.Name, sel.Name));

			// Super class with the actual method
			do {
				// Walks the managed base type and the native superclass together, at least one
				// step, until the type comes from a binding assembly.
				type = type.BaseType;
				klass = new Class (klass.SuperClass);
			} while (!type.IsDeclaredInMonoTouch ());

			IntPtr superMethodHandle = class_getInstanceMethod (klass.Handle, sel.Handle);
			// Nothing changes when the binding class lacks the method or already shares the same
			// method entry.
			if (superMethodHandle == IntPtr.Zero || superMethodHandle == methodHandle)
				return;

			// Copies the binding class's implementation into the subclass's method entry, so calls
			// skip the managed override.
			method_setImplementation (methodHandle, method_getImplementation (superMethodHandle));
		}

		public static bool SwizzleClassMethod(this Class klass, IntPtr sel, ReplacementMethod1 replacement)
		{
			// Returns false and changes nothing when the class has no class method for the
			// selector.
			IntPtr methodHandle = class_getClassMethod(klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleClassMethod(this Class klass, IntPtr sel, ReplacementMethod3 replacement)
		{
			IntPtr methodHandle = class_getClassMethod(klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod(this Class klass, IntPtr sel, ReplacementMethod0 replacement)
		{
			// Looks up an instance method, which may be inherited; a selector with no
			// implementation returns false.
			IntPtr methodHandle = class_getInstanceMethod(klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
                return true;
            }
			return false;
		}

        public static bool SwizzleInstanceMethod(this Class klass, IntPtr sel, ReplacementMethod0CGSize replacement)
        {
            IntPtr methodHandle = class_getInstanceMethod(klass.Handle, sel);
            if (methodHandle != IntPtr.Zero) {
                SwizzleCore (methodHandle, replacement);
                return true;
            }
            return false;
        }

        public static bool SwizzleInstanceMethod(this Class klass, IntPtr sel, ReplacementMethod1 replacement)
		{
			IntPtr methodHandle = class_getInstanceMethod(klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod(this Class klass, IntPtr sel, ReplacementMethod3 replacement)
		{
			IntPtr methodHandle = class_getInstanceMethod(klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The new implementation calls the replacement with the previous implementation as its
		/// first argument, so the replacement can chain to it.
		/// </summary>
		static void SwizzleCore(IntPtr methodHandle, ReplacementMethod0 replacement)
		{
			IMP0 original = null;

			// The closure reads original when it runs, so it sees the value assigned below rather
			// than the initial null.
			IMP0 imp = (id, sel) => replacement (original, id, sel);
			GCHandle.Alloc (imp, GCHandleType.Normal); // IMP never dies.
			// method_setImplementation returns the implementation it replaced, and that becomes
			// the one the replacement can call.
			original = method_setImplementation (methodHandle, imp);
		}

        static void SwizzleCore (IntPtr methodHandle, ReplacementMethod0CGSize replacement)
        {
            IMP0CGSize original = null;

            IMP0CGSize imp = (id, sel) => replacement (original, id, sel);
            GCHandle.Alloc (imp, GCHandleType.Normal); // IMP never dies.
            original = method_setImplementation (methodHandle, imp);
        }

        static void SwizzleCore(IntPtr methodHandle, ReplacementMethod1 replacement)
		{
			IMP1 original = null;

			IMP1 imp = (id, sel, arg1) => replacement (original, id, sel, arg1);
			GCHandle.Alloc (imp, GCHandleType.Normal); // IMP never dies.
			original = method_setImplementation (methodHandle, imp);
		}

		static void SwizzleCore(IntPtr methodHandle, ReplacementMethod3 replacement)
		{
			IMP3 original = null;

			IMP3 imp = (id, sel, arg1, arg2, arg3) => replacement (original, id, sel, arg1, arg2, arg3);
			GCHandle.Alloc (imp, GCHandleType.Normal); // IMP never dies.
			original = method_setImplementation (methodHandle, imp);
		}
		#endregion
	}
}
