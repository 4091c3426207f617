// Stand-in for Foundation's NSArray (the iOS platform cannot run here): an immutable list of objects.
using System;
using ObjCRuntime;

namespace Foundation
{
	[Register ("NSArray", true)]
	public class NSArray : NSObject
	{
		readonly NSObject [] items;

		NSArray (NSObject [] items)
		{
			this.items = items;
		}

		public static NSArray FromNSObjects (params NSObject [] items) => new NSArray ((NSObject []) (items ?? Array.Empty<NSObject> ()).Clone ());

		public nuint Count => (nuint) items.Length;

		public IntPtr ValueAt (nuint idx) => items [(int) idx]?.Handle ?? IntPtr.Zero;

		public T GetItem<T> (nuint index) where T : class, INativeObject => items [(int) index] as T;
	}
}
