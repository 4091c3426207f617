// Stand-in for ObjCRuntime's Runtime (the iOS platform cannot run here): the handle registry and the managed objc_msgSend.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CoreGraphics;
using Foundation;

namespace ObjCRuntime
{
	public static class Runtime
	{
		static long lastHandle = 0x600000000000;
		static readonly object gate = new object ();
		static readonly Dictionary<IntPtr, WeakReference<NSObject>> objects = new Dictionary<IntPtr, WeakReference<NSObject>> ();
		static readonly Dictionary<IntPtr, Class.Data> allocated = new Dictionary<IntPtr, Class.Data> ();
		// Each object's associated objects by key, held as long as the object lives.
		static readonly ConditionalWeakTable<NSObject, Dictionary<IntPtr, NSObject>> associated = new ConditionalWeakTable<NSObject, Dictionary<IntPtr, NSObject>> ();
		static readonly NSObject [] kept = new NSObject [1024];
		static int keptNext, sweepAt = 4096;
		[ThreadStatic] static IntPtr adoptable;

		// Handles of objects, classes, selectors and methods: unique, non-zero, never reused.
		internal static IntPtr NewHandle () => (IntPtr) Interlocked.Add (ref lastHandle, 16);

		// The managed object that owns the handle (null for zero, an unknown handle or one only alloc'd).
		public static NSObject GetNSObject (IntPtr handle)
		{
			lock (gate)
				return objects.TryGetValue (handle, out var weak) && weak.TryGetTarget (out var obj) ? obj : null;
		}

		public static T GetNSObject<T> (IntPtr handle) where T : NSObject => GetNSObject (handle) as T;

		// Called by the NSObject constructors: the handle given, else the one alloc'd for this type, else a new one.
		// The latest object registered under a handle owns it. The registry holds objects weakly, the latest ones strongly
		// (as native code would hold them until its autorelease pool drains), so a handle passed on at once stays valid.
		internal static IntPtr Adopt (NSObject obj, IntPtr handle)
		{
			if (handle == IntPtr.Zero && adoptable != IntPtr.Zero && Allocated (adoptable)?.Type == obj.GetType ()) {
				handle = adoptable;
				adoptable = IntPtr.Zero;
			}
			if (handle == IntPtr.Zero)
				handle = NewHandle ();
			lock (gate) {
				allocated.Remove (handle);
				objects [handle] = new WeakReference<NSObject> (obj);
				if (objects.Count > sweepAt) {
					foreach (var pair in new List<KeyValuePair<IntPtr, WeakReference<NSObject>>> (objects)) {
						if (!pair.Value.TryGetTarget (out _))
							objects.Remove (pair.Key);
					}
					sweepAt = Math.Max (4096, objects.Count * 2);
				}
			}
			Keep (obj);
			return handle;
		}

		// Keeps an object handed out by handle alive until its receiver had time to look it up.
		internal static IntPtr Keep (NSObject obj)
		{
			if (obj == null)
				return IntPtr.Zero;
			lock (kept) {
				kept [keptNext] = obj;
				keptNext = (keptNext + 1) % kept.Length;
			}
			return obj.Handle;
		}

		static Class.Data Allocated (IntPtr handle)
		{
			lock (gate)
				return allocated.TryGetValue (handle, out var data) ? data : null;
		}

		// An object that is not (or no longer) registered has no associated objects.
		internal static void SetAssociatedObject (IntPtr obj, IntPtr key, IntPtr value)
		{
			var owner = GetNSObject (obj);
			if (owner == null)
				return;
			var target = GetNSObject (value);
			lock (gate) {
				var values = associated.GetOrCreateValue (owner);
				if (target == null)
					values.Remove (key);
				else
					values [key] = target;
			}
		}

		internal static IntPtr GetAssociatedObject (IntPtr obj, IntPtr key)
		{
			var owner = GetNSObject (obj);
			lock (gate)
				return owner != null && associated.TryGetValue (owner, out var values) && values.TryGetValue (key, out var value) ? value.Handle : IntPtr.Zero;
		}

		// respondsToSelector: (or instancesRespondToSelector: with classSide false on a class).
		internal static bool RespondsTo (Class.Data cls, bool classSide, IntPtr selector)
		{
			var name = Selector.GetName (selector);
			if (cls == null || name == null)
				return false;
			switch (name) {
			case "alloc":
			case "instancesRespondToSelector:":
				return classSide;
			case "init":
				return !classSide;
			case "class":
			case "release":
			case "respondsToSelector:":
				return true;
			}
			return cls.LookupMethod (selector, classSide) != null || cls.LookupExport (name, classSide) != null;
		}

		internal static bool RespondsTo (IntPtr receiver, IntPtr selector)
		{
			var cls = Class.Get (receiver);
			return cls != null ? RespondsTo (cls, true, selector) : RespondsTo (ClassOf (receiver), false, selector);
		}

		static Class.Data ClassOf (IntPtr handle)
		{
			var obj = GetNSObject (handle);
			return obj != null ? Class.Get (obj.GetType ()) : Allocated (handle);
		}

		// objc_msgSend: the runtime's own selectors, then the method table (through its IMP), then the [Export]ed member.
		// Integer arguments only; the result is a handle (IntPtr), a value, or null for void and for nil receivers.
		internal static unsafe object Send (IntPtr receiver, IntPtr selector, params IntPtr [] args)
		{
			var name = Selector.GetName (selector);
			if (receiver == IntPtr.Zero || name == null)
				return null;
			IntPtr Arg (int i) => i < args.Length ? args [i] : IntPtr.Zero;
			var cls = Class.Get (receiver);
			bool classSide = cls != null;
			var obj = classSide ? null : GetNSObject (receiver);
			cls ??= obj != null ? Class.Get (obj.GetType ()) : Allocated (receiver);
			if (cls == null)
				return null;
			switch (name) {
			case "alloc" when classSide:
				var handle = NewHandle ();
				lock (gate)
					allocated [handle] = cls;
				return handle;
			case "class":
				return cls.Handle;
			case "release":
				return null;
			case "respondsToSelector:":
				return RespondsTo (cls, classSide, Arg (0));
			case "instancesRespondToSelector:" when classSide:
				return RespondsTo (cls, false, Arg (0));
			}
			var method = cls.LookupMethod (selector, classSide);
			if (method?.Imp == Messaging.ExportedInit)
				method = null;
			var export = method == null ? cls.LookupExport (name, classSide) : null;
			if (method == null && export == null && name != "init")
				return null;
			if (!classSide && obj == null && !(export is ConstructorInfo))
				obj = Materialize (receiver, cls);
			if (method != null) {
				var imp = method.Imp;
				switch (method.Kind) {
				case Class.ImpKind.CGSize:
					return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, CGSize>) imp) (receiver, selector, Arg (0), Arg (1), Arg (2), Arg (3));
				case Class.ImpKind.Void:
					((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) imp) (receiver, selector, Arg (0), Arg (1), Arg (2), Arg (3));
					return null;
				default:
					return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) imp) (receiver, selector, Arg (0), Arg (1), Arg (2), Arg (3));
				}
			}
			if (export == null)
				return obj?.Handle;
			var parameters = export.GetParameters ();
			var values = new object [parameters.Length];
			for (int i = 0, next = 0; i < parameters.Length; i++)
				values [i] = FromNative (parameters [i].ParameterType, ref next, args);
			if (export is ConstructorInfo ctor) {
				adoptable = receiver;
				try {
					return ctor.Invoke (BindingFlags.DoNotWrapExceptions, null, values, null);
				} finally {
					adoptable = IntPtr.Zero;
				}
			}
			return export.Invoke (classSide ? null : obj, BindingFlags.DoNotWrapExceptions, null, values, null);
		}

		// init on a handle that alloc reserved: the managed object, created through the type's (IntPtr) constructor
		// (or, lacking one, its parameterless constructor), adopts the handle.
		static NSObject Materialize (IntPtr handle, Class.Data cls)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var ctor = cls.Type.GetConstructor (flags, null, new [] { typeof (IntPtr) }, null);
			if (ctor != null)
				return (NSObject) ctor.Invoke (BindingFlags.DoNotWrapExceptions, null, new object [] { handle }, null);
			adoptable = handle;
			try {
				return (NSObject) Activator.CreateInstance (cls.Type, flags | BindingFlags.DoNotWrapExceptions, null, null, null);
			} finally {
				adoptable = IntPtr.Zero;
			}
		}

		// One argument from the integer registers; structs and floating-point values do not travel there and get their default.
		static object FromNative (Type type, ref int next, IntPtr [] args)
		{
			if (type == typeof (float) || type == typeof (double) || type == typeof (nfloat) || (type.IsValueType && !type.IsPrimitive && !type.IsEnum))
				return Activator.CreateInstance (type);
			var value = next < args.Length ? args [next] : IntPtr.Zero;
			next++;
			if (type == typeof (bool))
				return ((long) value & 0xff) != 0;
			if (type == typeof (IntPtr))
				return value;
			if (type == typeof (UIntPtr))
				return (UIntPtr) (ulong) (long) value;
			if (type.IsEnum)
				return Enum.ToObject (type, FromInteger (Enum.GetUnderlyingType (type), value));
			if (type.IsPrimitive)
				return FromInteger (type, value);
			if (type == typeof (string))
				return GetNSObject (value)?.ToString ();
			if (type == typeof (Selector))
				return value == IntPtr.Zero ? null : new Selector (value);
			if (type == typeof (Class))
				return value == IntPtr.Zero ? null : new Class (value);
			var obj = GetNSObject (value);
			return type.IsInstanceOfType (obj) ? obj : null;
		}

		static object FromInteger (Type type, IntPtr value)
		{
			switch (Type.GetTypeCode (type)) {
			case TypeCode.Int32: return (int) value;
			case TypeCode.UInt32: return (uint) value;
			case TypeCode.Int16: return (short) value;
			case TypeCode.UInt16: return (ushort) value;
			case TypeCode.Byte: return (byte) value;
			case TypeCode.SByte: return (sbyte) value;
			case TypeCode.Char: return (char) value;
			case TypeCode.UInt64: return (ulong) value;
			default: return (long) value;
			}
		}

		// A result as objc_msgSend returns it: a handle (kept alive for its caller), an integer or a boolean.
		internal static IntPtr ToNative (object value)
		{
			switch (value) {
			case null: return IntPtr.Zero;
			case IntPtr p: return p;
			case NSObject o: return Keep (o);
			case INativeObject n: return n.Handle;
			case string s: return Keep (new NSString (s));
			case bool b: return b ? (IntPtr) 1 : IntPtr.Zero;
			case UIntPtr u: return (IntPtr) (long) (ulong) u;
			case Enum e: return (IntPtr) Convert.ToInt64 (e);
			case ulong u: return (IntPtr) (long) u;
			}
			return value.GetType ().IsPrimitive && !(value is float || value is double) ? (IntPtr) Convert.ToInt64 (value) : IntPtr.Zero;
		}
	}
}
