/*
 * Typed P/Invoke bindings to the Objective-C runtime's message-send function. Each binding fixes
 * one argument and return layout, so the marshaller places values where the callee expects them.
 * Callers pass a receiver object pointer and a selector handle, then any arguments. Method names
 * read as return type, then argument types.
 */
using System;
using System.Runtime.InteropServices;
using CoreGraphics;

namespace MonoTouch.Design
{
	/// <summary>
	/// Typed entry points to objc_msgSend: one per signature the server sends.
	/// </summary>
	static class MessagingCompat
	{
		/// <summary>
		/// The system Objective-C runtime; every binding below resolves its entry point in this
		/// library.
		/// </summary>
		const string LIB_OBJC = "/usr/lib/libobjc.dylib";

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_nint (IntPtr receiver, IntPtr selector, nint arg1);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);

		/// <summary>
		/// Both flags are marshalled as one byte (I1) to match an Objective-C BOOL; without this
		/// the marshaller would pass four-byte values.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_bool_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1, [MarshalAs (UnmanagedType.I1)] bool arg2);

		/// <summary>
		/// The CGRect is passed by value, after the receiver and selector and before the pointer
		/// argument.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_CGRect_IntPtr (IntPtr receiver, IntPtr selector, CGRect arg1, IntPtr arg2);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		[return: MarshalAs (UnmanagedType.I1)]
		public static extern bool bool_objc_msgSend (IntPtr receiver, IntPtr selector);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		[return: MarshalAs (UnmanagedType.I1)]
		public static extern bool bool_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern int int_objc_msgSend (IntPtr receiver, IntPtr selector);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend (IntPtr receiver, IntPtr selector);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, [MarshalAs (UnmanagedType.I1)] bool arg1);

		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend")]
		public static extern void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, [MarshalAs (UnmanagedType.I1)] bool arg2);

		/// <summary>
		/// The stret variant returns a struct through a pointer given as the first argument, which
		/// is why retval comes before the receiver here.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint = "objc_msgSend_stret")]
		public static extern void CGRect_objc_msgSend_stret_IntPtr (out CGRect retval, IntPtr receiver, IntPtr selector, IntPtr arg1);
	}
}
