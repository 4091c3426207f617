// Stand-in for ObjCRuntime's Class (the iOS platform cannot run here): one class per NSObject type, with its method table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;

namespace ObjCRuntime
{
	public class Class : INativeObject
	{
		static readonly object gate = new object ();
		static readonly Dictionary<Type, Data> byType = new Dictionary<Type, Data> ();
		static readonly Dictionary<IntPtr, Data> byHandle = new Dictionary<IntPtr, Data> ();
		static readonly Dictionary<string, Data> byName = new Dictionary<string, Data> ();
		static readonly Dictionary<IntPtr, Method> methods = new Dictionary<IntPtr, Method> ();
		static Dictionary<string, Type> standInTypes;

		readonly Data data;

		// A class of the stand-in, or a [Register] class of a loaded assembly; a zero Handle when there is none.
		public Class (string name)
		{
			// Xamarin's Class constructor throws ArgumentException for a name the runtime does not
			// know; this one goes on with a zero Handle and a null Name.
			data = Find (name);
			Handle = data?.Handle ?? IntPtr.Zero;
		}

		public Class (IntPtr handle)
		{
			Handle = handle;
			data = Get (handle);
		}

		// A zero Handle for a type that is not an NSObject.
		public Class (Type type)
		{
			data = Get (type);
			Handle = data?.Handle ?? IntPtr.Zero;
		}

		public IntPtr Handle { get; }

		public string Name => data?.Name;

		public IntPtr SuperClass => data?.Super?.Handle ?? IntPtr.Zero;

		internal static Data Get (Type type)
		{
			if (type == null || !typeof (NSObject).IsAssignableFrom (type))
				return null;
			lock (gate) {
				if (byType.TryGetValue (type, out var data))
					return data;
				var register = type.GetCustomAttribute<RegisterAttribute> (false);
				data = new Data (type, register?.Name ?? type.Name, type == typeof (NSObject) ? null : Get (type.BaseType));
				byType [type] = data;
				byHandle [data.Handle] = data;
				byName.TryAdd (data.Name, data);
				Messaging.Seed (data);
				return data;
			}
		}

		internal static Data Get (IntPtr handle)
		{
			lock (gate)
				return byHandle.TryGetValue (handle, out var data) ? data : null;
		}

		internal static Method GetMethod (IntPtr handle)
		{
			lock (gate)
				return methods.TryGetValue (handle, out var method) ? method : null;
		}

		static Data Find (string name)
		{
			if (name == null)
				return null;
			lock (gate) {
				if (byName.TryGetValue (name, out var data))
					return data;
				if (standInTypes == null) {
					standInTypes = new Dictionary<string, Type> ();
					foreach (var t in typeof (NSObject).Assembly.GetTypes ().Where (t => typeof (NSObject).IsAssignableFrom (t)))
						standInTypes.TryAdd (t.GetCustomAttribute<RegisterAttribute> (false)?.Name ?? t.Name, t);
				}
				if (standInTypes.TryGetValue (name, out var type))
					return Get (type);
			}
			// User classes: the [Register] types of the loaded assemblies built against the stand-in.
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly == typeof (NSObject).Assembly || assembly.IsDynamic || !assembly.GetReferencedAssemblies ().Any (a => a.Name == "Xamarin.iOS"))
					continue;
				Type [] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (var t in types) {
					if (t != null && typeof (NSObject).IsAssignableFrom (t) && (t.GetCustomAttribute<RegisterAttribute> (false) is RegisterAttribute r) && (r.Name ?? t.Name) == name)
						return Get (t);
				}
			}
			return null;
		}

		internal enum ImpKind { Void, IntPtr, CGSize }

		// An entry of a method table: its handle is what class_get*Method give, its IMP a native function pointer.
		internal sealed class Method
		{
			internal Method (IntPtr imp, ImpKind kind)
			{
				Handle = Runtime.NewHandle ();
				Imp = imp;
				Kind = kind;
			}

			internal readonly IntPtr Handle;
			internal readonly ImpKind Kind;
			internal IntPtr Imp;

			// method_setImplementation: returns the implementation it displaced.
			internal IntPtr SetImplementation (IntPtr imp)
			{
				lock (gate) {
					var old = Imp;
					Imp = imp;
					return old;
				}
			}
		}

		internal sealed class Data
		{
			readonly Dictionary<IntPtr, Method> [] table = { new Dictionary<IntPtr, Method> (), new Dictionary<IntPtr, Method> () };
			readonly Dictionary<string, MethodBase> [] exports = new Dictionary<string, MethodBase> [2];

			internal Data (Type type, string name, Data super)
			{
				Type = type;
				Name = name;
				Super = super;
				Handle = Runtime.NewHandle ();
			}

			internal readonly Type Type;
			internal readonly string Name;
			internal readonly Data Super;
			internal readonly IntPtr Handle;

			internal void AddMethod (string selector, bool classSide, IntPtr imp, ImpKind kind)
			{
				var method = new Method (imp, kind);
				lock (gate) {
					table [classSide ? 1 : 0] [Selector.GetHandle (selector)] = method;
					methods [method.Handle] = method;
				}
			}

			// class_getInstanceMethod / class_getClassMethod: the nearest class defining the selector.
			internal Method LookupMethod (IntPtr selector, bool classSide)
			{
				lock (gate) {
					// Class-side lookups stop at the root's class-side table here; in the
					// Objective-C runtime the root metaclass inherits from the root class, so
					// class_getClassMethod also finds the root's instance methods.
					for (var c = this; c != null; c = c.Super) {
						if (c.table [classSide ? 1 : 0].TryGetValue (selector, out var method))
							return method;
					}
				}
				return null;
			}

			// The member carrying [Export (selector)]: static members for the class side, instance members and constructors otherwise.
			internal MethodBase LookupExport (string selector, bool classSide)
			{
				for (var c = this; c != null; c = c.Super) {
					if (c.Exports (classSide).TryGetValue (selector, out var member))
						return member;
				}
				return null;
			}

			Dictionary<string, MethodBase> Exports (bool classSide)
			{
				lock (gate) {
					var map = exports [classSide ? 1 : 0];
					if (map != null)
						return map;
					map = new Dictionary<string, MethodBase> ();
					var flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | (classSide ? BindingFlags.Static : BindingFlags.Instance);
					IEnumerable<MethodBase> members = Type.GetMethods (flags).Where (m => !m.IsGenericMethodDefinition);
					if (!classSide)
						members = members.Concat (Type.GetConstructors (flags));
					foreach (var member in members) {
						if (member.GetCustomAttribute<ExportAttribute> (false) is ExportAttribute export)
							map.TryAdd (export.Selector ?? member.Name, member);
					}
					return exports [classSide ? 1 : 0] = map;
				}
			}
		}
	}
}
