using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Mono.Unix;

namespace MonoTouch.Design.Server
{
	/// <summary>
	/// Listens on a Unix stream socket; each connection carries requests back to back: one
	/// serialized CommandRequest in, one serialized CommandResponse out, until the peer closes it.
	/// </summary>
	public class UnixCommandListener : CommandListener
	{
		readonly string path;
		Socket socket;

		public UnixCommandListener (string path)
		{
			this.path = path;
		}

		public override void Listen ()
		{
			// A socket file left by an earlier run would make Bind fail.
			if (File.Exists (path))
				File.Delete (path);
			socket = new Socket (AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
			socket.Bind (new UnixEndPoint (path));
			socket.Listen (16);
			LoggingService.LogInfo ("Listening for commands on the unix socket {0}", path);
			new Thread (Accept) { IsBackground = true, Name = "UnixCommandListener" }.Start ();
		}

		void Accept ()
		{
			while (true) {
				var client = socket.Accept ();
				new Thread (() => Serve (client)) { IsBackground = true }.Start ();
			}
		}

		void Serve (Socket client)
		{
			try {
				using (client)
				using (var stream = new NetworkStream (client)) {
					// Peeking zero bytes means the peer closed the connection between two requests.
					while (client.Receive (new byte [1], SocketFlags.Peek) > 0) {
						var ctx = new StreamRequestContext (stream, stream);
						ctx.Run (HandleRequestOnMainThread);
						// After an unreadable request the stream is out of step: drop the connection.
						if (ctx.BadRequest != null)
							break;
					}
				}
			} catch (Exception ex) {
				LoggingService.LogError ("Connection on {0} failed:", path, ex);
			}
		}
	}
}
