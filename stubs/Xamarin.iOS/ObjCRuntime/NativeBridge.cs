// Stand-in for the native libraries src P/Invokes (the iOS platform cannot run here): libxamarinios_native.so forwards each entry point here.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using CoreGraphics;
using Foundation;
using UIKit;

namespace ObjCRuntime
{
	/// <summary>
	/// Loads libxamarinios_native.so from beside the assembly before any other code of the module
	/// runs, resolves the listed Apple library names to it, and registers seventeen managed entry
	/// points with it by index. The entry points pass messages, method lookups and associated
	/// objects on to Runtime and Class, render the screen and the watch hierarchy, and answer the
	/// system-log calls with empty results; most run inside Guard.
	/// </summary>
	internal static unsafe class NativeBridge
	{
		internal const string LibraryName = "libxamarinios_native.so";

		// The Apple libraries whose entry points the forwarder exports.
		static readonly string [] libraries = {
			"/usr/lib/libobjc.dylib", "libobjc.dylib", "/usr/lib/libSystem.dylib", "libSystem.dylib", Constants.UIKitLibrary,
			"/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics",
			"/System/Library/PrivateFrameworks/SockPuppetGizmo.framework/SockPuppetGizmo",
		};

		static IntPtr library;

		// The forwarder's handle (zero when it is not beside the assembly).
		internal static IntPtr Library => library;

		internal static bool IsForwarded (string name) => Array.IndexOf (libraries, name) >= 0;

#pragma warning disable CA2255 // the stand-in must hook the library paths before src's first P/Invoke
		[ModuleInitializer]
		internal static void Initialize ()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => IsForwarded (name) ? library : IntPtr.Zero;
			var folder = Path.GetDirectoryName (typeof (NativeBridge).Assembly.Location);
			if (!NativeLibrary.TryLoad (Path.Combine (string.IsNullOrEmpty (folder) ? AppContext.BaseDirectory : folder, LibraryName), out library))
				return;
			var register = (delegate* unmanaged<int, IntPtr, void>) NativeLibrary.GetExport (library, "xamarinios_register");
			register (0, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) &MsgSend);
			register (1, (IntPtr) (delegate* unmanaged<CGRect*, IntPtr, IntPtr, IntPtr, void>) &MsgSendStret);
			register (2, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetInstanceMethod);
			register (3, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetClassMethod);
			register (4, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &GetImplementation);
			register (5, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &SetImplementation);
			register (6, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, void>) &SetAssociatedObject);
			register (7, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetAssociatedObject);
			register (8, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &Retain);
			register (9, (IntPtr) (delegate* unmanaged<IntPtr>) &CreateScreenImage);
			register (10, (IntPtr) (delegate* unmanaged<uint, IntPtr>) &AslNew);
			register (11, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &AslSearch);
			register (12, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &AslGet);
			register (13, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &AslNext);
			register (14, (IntPtr) (delegate* unmanaged<IntPtr, void>) &AslFree);
			register (15, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, uint, void>) &AslSetQuery);
			register (16, (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, long, IntPtr, IntPtr, IntPtr>) &GenerateViewHierarchy);
		}
#pragma warning restore CA2255

		// An exception cannot unwind through the forwarder's C frame: it is reported and the call answers zero.
		static T Guard<T> (Func<T> body)
		{
			try {
				return body ();
			} catch (Exception e) {
				Console.Error.WriteLine ("Xamarin.iOS stand-in: unhandled exception in a native call: {0}", e);
				return default;
			}
		}

		/// <summary>
		/// Unlike objc_msgSend, which is variadic, this entry point receives only four arguments
		/// after the selector, and Runtime.Send reads only integer-register values.
		/// </summary>
		[UnmanagedCallersOnly]
		static IntPtr MsgSend (IntPtr self, IntPtr sel, IntPtr a1, IntPtr a2, IntPtr a3, IntPtr a4) => Guard (() => Runtime.ToNative (Runtime.Send (self, sel, a1, a2, a3, a4)));

		[UnmanagedCallersOnly]
		static void MsgSendStret (CGRect* result, IntPtr self, IntPtr sel, IntPtr a1) => *result = Guard (() => Runtime.Send (self, sel, a1) is CGRect rect ? rect : default);

		[UnmanagedCallersOnly]
		static IntPtr GetInstanceMethod (IntPtr cls, IntPtr sel) => Guard (() => Class.Get (cls)?.LookupMethod (sel, false)?.Handle ?? IntPtr.Zero);

		[UnmanagedCallersOnly]
		static IntPtr GetClassMethod (IntPtr cls, IntPtr sel) => Guard (() => Class.Get (cls)?.LookupMethod (sel, true)?.Handle ?? IntPtr.Zero);

		[UnmanagedCallersOnly]
		static IntPtr GetImplementation (IntPtr method) => Guard (() => Class.GetMethod (method)?.Imp ?? IntPtr.Zero);

		[UnmanagedCallersOnly]
		static IntPtr SetImplementation (IntPtr method, IntPtr imp) => Guard (() => Class.GetMethod (method)?.SetImplementation (imp) ?? IntPtr.Zero);

		[UnmanagedCallersOnly]
		static void SetAssociatedObject (IntPtr obj, IntPtr key, IntPtr value, int policy) => Guard (() => { Runtime.SetAssociatedObject (obj, key, value); return 0; });

		[UnmanagedCallersOnly]
		static IntPtr GetAssociatedObject (IntPtr obj, IntPtr key) => Guard (() => Runtime.GetAssociatedObject (obj, key));

		// CGFontRetain, CGDataProviderRetain: the managed objects live as long as they are referenced; retain answers its argument.
		[UnmanagedCallersOnly]
		static IntPtr Retain (IntPtr obj) => obj;

		// _UICreateScreenUIImage: the key window drawn at the main screen's size and scale.
		[UnmanagedCallersOnly]
		static IntPtr CreateScreenImage () => Guard (() => Runtime.Keep (UIScreen.MainScreen.Capture ()));

		// The system log is empty: a query can be made, a search finds nothing.
		[UnmanagedCallersOnly]
		static IntPtr AslNew (uint type) => Runtime.NewHandle ();

		[UnmanagedCallersOnly]
		static void AslSetQuery (IntPtr query, IntPtr key, IntPtr value, uint op)
		{
		}

		[UnmanagedCallersOnly]
		static IntPtr AslSearch (IntPtr client, IntPtr query) => IntPtr.Zero;

		[UnmanagedCallersOnly]
		static IntPtr AslNext (IntPtr response) => IntPtr.Zero;

		[UnmanagedCallersOnly]
		static IntPtr AslGet (IntPtr message, IntPtr key) => IntPtr.Zero;

		[UnmanagedCallersOnly]
		static void AslFree (IntPtr obj)
		{
		}

		// SPGenerateViewHierarchyFromPlist (SockPuppetGizmo): the watch interface's view hierarchy, an NSDictionary.
		[UnmanagedCallersOnly]
		static IntPtr GenerateViewHierarchy (IntPtr plist, IntPtr fileName, long deviceVariant, IntPtr rootControllerId, IntPtr bundle) =>
			Guard (() => Runtime.Keep (UIView.GenerateViewHierarchyFromPlist (Runtime.GetNSObject<NSDictionary> (plist), Runtime.GetNSObject (fileName)?.ToString (), deviceVariant, Runtime.GetNSObject (rootControllerId))));
	}
}
