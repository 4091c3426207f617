/*
 * Turns an interface plist into a view hierarchy dictionary by calling a native function in a
 * system private framework. It passes the plist, a file name chosen from the controller type, and
 * the object stored under the 'root' key.
 */
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System;
using System.Runtime.InteropServices;
using UIKit;

namespace MonoTouch.Design {
	public class SPViewHierarchy {
		[DllImport ("/System/Library/PrivateFrameworks/SockPuppetGizmo.framework/SockPuppetGizmo")]
		extern static IntPtr SPGenerateViewHierarchyFromPlist (IntPtr plist, IntPtr plistFileName, long deviceVariant, IntPtr rootViewControllerId, IntPtr bundle = default (IntPtr));

		public static readonly NSString RootKey = new NSString ("root");
		public static readonly NSString RootViewKey = new NSString ("ROOT_VIEW");
		public static readonly NSString RootControllerKey = new NSString ("ROOT_CONTROLLER");
		public static readonly NSString StatusBarKey = new NSString ("STATUS_BAR");

		public static NSDictionary FromPlist (NSDictionary plist, WKControllerType controllerType)
		{
			NSObject rootView;
			if (!plist.TryGetValue (RootKey, out rootView))
				throw new ArgumentException ("plist expected to contain 'root' key");

			// Base gives Interface.plist. Any other controller type appends a hyphen and its
			// lowercased enum name, as in Interface-<name>.plist.
			var fileSuffix = string.Empty;
			if (controllerType != WKControllerType.Base)
				fileSuffix = "-" + controllerType.ToString ().ToLowerInvariant ();

			var plistFileName = new NSString (string.Format ("Interface{0}.plist", fileSuffix));
			// The device variant is passed as 0, and the bundle argument is left at its default.
			var hierarchy = SPGenerateViewHierarchyFromPlist (plist.Handle, plistFileName.Handle, 0,
				rootView.Handle);

			return Runtime.GetNSObject<NSDictionary> (hierarchy);
		}
	}
}
