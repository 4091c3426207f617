// Stand-in for Foundation's NSData (the iOS platform cannot run here): a byte buffer, pinned while its Bytes are in use.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Foundation
{
	[Register ("NSData", true)]
	public class NSData : NSObject
	{
		readonly byte [] bytes;
		GCHandle pin;

		NSData (byte [] bytes)
		{
			this.bytes = bytes;
		}

		~NSData ()
		{
			Dispose (false);
		}

		public static NSData FromArray (byte [] buffer) => new NSData ((byte []) (buffer ?? throw new ArgumentNullException (nameof (buffer))).Clone ());

		// The rest of the stream, from its current position.
		public static NSData FromStream (Stream stream)
		{
			using (var copy = new MemoryStream ()) {
				stream.CopyTo (copy);
				return new NSData (copy.ToArray ());
			}
		}

		public static NSData FromString (string s) => new NSData (Encoding.UTF8.GetBytes (s ?? throw new ArgumentNullException (nameof (s))));

		public nuint Length => (nuint) bytes.Length;

		// Valid until the data is disposed.
		public IntPtr Bytes {
			get {
				lock (bytes) {
					if (!pin.IsAllocated)
						pin = GCHandle.Alloc (bytes, GCHandleType.Pinned);
					return pin.AddrOfPinnedObject ();
				}
			}
		}

		public byte [] ToArray () => (byte []) bytes.Clone ();

		protected override void Dispose (bool disposing)
		{
			lock (bytes) {
				if (pin.IsAllocated)
					pin.Free ();
			}
			base.Dispose (disposing);
		}
	}
}
