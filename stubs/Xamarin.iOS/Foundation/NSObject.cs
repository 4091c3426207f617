// Stand-in for Foundation's NSObject (the iOS platform cannot run here): a unique handle registered with the runtime.
using System;
using ObjCRuntime;

namespace Foundation
{
	[Register ("NSObject", true)]
	public partial class NSObject : INativeObject, IDisposable, IEquatable<NSObject>
	{
		readonly IntPtr handle;

		public NSObject ()
		{
			handle = Runtime.Adopt (this, IntPtr.Zero);
		}

		// Adopts a handle made by alloc (or registers the given one); zero makes a new one.
		protected internal NSObject (IntPtr handle)
		{
			this.handle = Runtime.Adopt (this, handle);
		}

		public virtual IntPtr Handle => handle;

		public Class Class => new Class (GetType ());

		public virtual string Description => string.Format ("<{0}: 0x{1:x}>", Class.Name, (long) Handle);

		public override string ToString () => Description;

		public virtual bool IsEqual (NSObject anObject) => anObject != null && anObject.Handle == Handle;

		public virtual nuint GetNativeHash () => (nuint) (ulong) (long) Handle;

		public override bool Equals (object obj) => obj is NSObject other && IsEqual (other);

		public bool Equals (NSObject obj) => IsEqual (obj);

		public override int GetHashCode () => GetNativeHash ().GetHashCode ();

		public virtual bool RespondsToSelector (Selector sel) => sel != null && Runtime.RespondsTo (Handle, sel.Handle);

		public virtual void AwakeFromNib ()
		{
		}

		public void InvokeOnMainThread (Action action) => MainLoop.Invoke (action);

		public void BeginInvokeOnMainThread (Action action) => MainLoop.BeginInvoke (action);

		// Strings, booleans, numbers and enums become NSString/NSNumber, other structs an NSValue.
		public static NSObject FromObject (object obj)
		{
			switch (obj) {
			case null: return null;
			case NSObject o: return o;
			case string s: return new NSString (s);
			case bool b: return NSNumber.FromBoolean (b);
			case Enum e: return new NSNumber (Convert.ToInt64 (e));
			case nfloat f: return new NSNumber ((double) f);
			}
			var type = obj.GetType ();
			if (type.IsPrimitive)
				return new NSNumber (obj);
			if (type.IsValueType)
				return new NSValue (obj);
			throw new ArgumentException (string.Format ("Can not box a {0} as an NSObject", type), nameof (obj));
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
		}
	}
}
