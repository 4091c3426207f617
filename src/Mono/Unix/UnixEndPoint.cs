/*
 * Represents a Unix domain socket endpoint as a path string, and converts it to and from the
 * SocketAddress byte layout: two family bytes, then the path bytes, then a zero terminator. Create
 * rebuilds an endpoint from that layout, and equality and hashing compare the path alone.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Mono.Unix
{
	[Serializable]
	public class UnixEndPoint : EndPoint
	{
		string filename;

		public UnixEndPoint (string filename)
		{
			if (filename == null)
				throw new ArgumentNullException ("filename");
			if (filename == String.Empty)
				throw new ArgumentException ("Cannot be empty.", "filename");

			this.filename = filename;
		}

		public string Filename {
			get { return filename; }
			set { filename = value; }
		}

		public override AddressFamily AddressFamily {
			get { return AddressFamily.Unix; }
		}

		public override EndPoint Create (SocketAddress socketAddress)
		{
			// A size of 2 holds only the family bytes. The constructor rejects an empty name, so a
			// placeholder name is passed and the initializer then sets the field to empty.
			if (socketAddress.Size == 2) // UnixEndPoints without any name, not even String.Empty
				return new UnixEndPoint ("a") { filename = String.Empty };

			// Drops the two family bytes and the trailing terminator. For example, "/tmp/s"
			// serializes to 9 bytes, and 9 - 2 - 1 gives back the 6 path bytes.
			byte [] data = new byte [socketAddress.Size - 2 - 1];
			for (int i = 0; i < data.Length; i++)
				data [i] = socketAddress [i + 2];

			// byte representation
			string fn = Encoding.Default.GetString (data);
			return new UnixEndPoint (fn);
		}

		public override SocketAddress Serialize ()
		{
			byte [] data = Encoding.Default.GetBytes (filename);
			SocketAddress address = new SocketAddress (AddressFamily, 2 + data.Length + 1);

			for (int i = 0; i < data.Length; i++)
				address [2+i] = data [i];

			address [2 + data.Length] = (byte) 0; // NULL terminator
			return address;
		}

		public override string ToString ()
		{
			return filename;
		}

		public override int GetHashCode ()
		{
			return filename.GetHashCode ();
		}

		public override bool Equals (object o)
		{
			UnixEndPoint x = (o as UnixEndPoint);
			if (x == null)
				return false;

			return (x.filename == filename);
		}
	}
}
