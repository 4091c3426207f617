// Stand-in for the Objective-C messaging the bindings do (the iOS platform cannot run here): sends through the method tables.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using UIKit;

namespace ObjCRuntime
{
	// The stand-in's own sends: each goes through the receiver's method table, so a swizzle installed by src takes effect.
	internal static unsafe class Messaging
	{
		internal static void SendVoid (NSObject receiver, string selector) => Send (receiver, selector);

		internal static CGSize SendCGSize (NSObject receiver, string selector) => Send (receiver, selector) is CGSize size ? size : default;

		internal static IntPtr SendIntPtr (NSObject receiver, string selector) => Runtime.ToNative (Send (receiver, selector));

		internal static IntPtr SendIntPtr (NSObject receiver, string selector, IntPtr arg) => Runtime.ToNative (Send (receiver, selector, arg));

		internal static IntPtr SendClassIntPtr (Type cls, string selector, IntPtr arg) => Runtime.ToNative (Runtime.Send (new Class (cls).Handle, Selector.GetHandle (selector), arg));

		internal static void SendVoid3 (NSObject receiver, string selector, IntPtr a1, IntPtr a2, IntPtr a3) => Send (receiver, selector, a1, a2, a3);

		static object Send (NSObject receiver, string selector, params IntPtr [] args)
		{
			// Sends go through the managed Runtime.Send and its method tables, whereas
			// Xamarin.iOS's bindings call the native objc_msgSend.
			var result = Runtime.Send (receiver.Handle, Selector.GetHandle (selector), args);
			GC.KeepAlive (receiver);
			return result;
		}

		// The default implementations of the selectors that src swizzles or un-overrides.
		internal static void Seed (Class.Data cls)
		{
			var type = cls.Type;
			if (type == typeof (NSObject)) {
				cls.AddMethod ("init", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &Init, Class.ImpKind.IntPtr);
			} else if (type == typeof (UIViewController)) {
				cls.AddMethod ("loadView", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, void>) &LoadView, Class.ImpKind.Void);
			} else if (type == typeof (UIView) || type == typeof (UIWindow)) {
				if (type == typeof (UIView))
					cls.AddMethod ("intrinsicContentSize", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, CGSize>) &IntrinsicContentSize, Class.ImpKind.CGSize);
				cls.AddMethod ("engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, void>) &WillBreakConstraint, Class.ImpKind.Void);
			} else if (type == typeof (UIImage)) {
				cls.AddMethod ("imageNamed:", true, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) &ImageNamed, Class.ImpKind.IntPtr);
				cls.AddMethod ("fromBundle:", true, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) &ImageNamed, Class.ImpKind.IntPtr);
				cls.AddMethod ("imageWithContentsOfFile:", true, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) &ImageWithContentsOfFile, Class.ImpKind.IntPtr);
				cls.AddMethod ("initWithContentsOfFile:", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) &InitWithContentsOfFile, Class.ImpKind.IntPtr);
			} else if (type == typeof (UIImageView)) {
				cls.AddMethod ("image", false, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &Image, Class.ImpKind.IntPtr);
			} else if (type.Assembly != typeof (NSObject).Assembly && type.GetConstructor (Type.EmptyTypes)?.GetCustomAttribute<ExportAttribute> ()?.Selector == "init") {
				// A user class's [Export ("init")] constructor overrides init, as the registrar makes it do.
				cls.AddMethod ("init", false, ExportedInit, Class.ImpKind.IntPtr);
			}
		}

		// The IMP of a user class's init override: Runtime.Send runs the constructor itself; a native caller gets nil.
		internal static readonly IntPtr ExportedInit = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &Nil;

		[UnmanagedCallersOnly]
		static IntPtr Nil (IntPtr self, IntPtr sel) => IntPtr.Zero;

		static T Self<T> (IntPtr self) where T : NSObject => (T) Runtime.GetNSObject (self);

		static string Text (IntPtr str) => Runtime.GetNSObject (str)?.ToString ();

		[UnmanagedCallersOnly]
		static IntPtr Init (IntPtr self, IntPtr sel) => self;

		[UnmanagedCallersOnly]
		static void LoadView (IntPtr self, IntPtr sel) => Self<UIViewController> (self).DefaultLoadView ();

		[UnmanagedCallersOnly]
		static CGSize IntrinsicContentSize (IntPtr self, IntPtr sel) => Self<UIView> (self).DefaultIntrinsicContentSize ();

		// Nothing is logged: the engine simply breaks the constraint.
		[UnmanagedCallersOnly]
		static void WillBreakConstraint (IntPtr self, IntPtr sel, IntPtr engine, IntPtr constraint, IntPtr conflicting)
		{
		}

		[UnmanagedCallersOnly]
		static IntPtr ImageNamed (IntPtr self, IntPtr sel, IntPtr name) => Runtime.Keep (UIImage.DefaultImageNamed (Text (name)));

		[UnmanagedCallersOnly]
		static IntPtr ImageWithContentsOfFile (IntPtr self, IntPtr sel, IntPtr path) => Runtime.Keep (UIImage.DefaultFromFile (Text (path)));

		[UnmanagedCallersOnly]
		static IntPtr InitWithContentsOfFile (IntPtr self, IntPtr sel, IntPtr path) => Runtime.Keep (Self<UIImage> (self).DefaultInitWithContentsOfFile (Text (path)));

		[UnmanagedCallersOnly]
		static IntPtr Image (IntPtr self, IntPtr sel) => Runtime.Keep (Self<UIImageView> (self).DefaultImage ());
	}
}
