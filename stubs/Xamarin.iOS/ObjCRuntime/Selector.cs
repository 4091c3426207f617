// Stand-in for ObjCRuntime's Selector (the iOS platform cannot run here): selector names interned to unique handles.
using System;
using System.Collections.Generic;

namespace ObjCRuntime
{
	public class Selector : INativeObject
	{
		static readonly Dictionary<string, IntPtr> handles = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> names = new Dictionary<IntPtr, string> ();

		public Selector (string name)
		{
			Name = name ?? throw new ArgumentNullException (nameof (name));
			Handle = GetHandle (name);
		}

		internal Selector (IntPtr handle)
		{
			Handle = handle;
			Name = GetName (handle);
		}

		public IntPtr Handle { get; }

		public string Name { get; }

		// The same name always gives the same handle.
		public static IntPtr GetHandle (string name)
		{
			lock (handles) {
				if (!handles.TryGetValue (name, out var handle)) {
					handles [name] = handle = Runtime.NewHandle ();
					names [handle] = name;
				}
				return handle;
			}
		}

		// Null for a handle that is not a selector.
		internal static string GetName (IntPtr handle)
		{
			lock (handles)
				return names.TryGetValue (handle, out var name) ? name : null;
		}
	}
}
