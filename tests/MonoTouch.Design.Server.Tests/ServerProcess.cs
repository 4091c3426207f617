/*
 * Starts the server as a child dotnet process, passing its paths and listening endpoint in
 * environment variables, and merges its standard output and error into one log. The constructor
 * blocks until that log shows the server is listening. Requests are binary-serialized
 * CommandRequest objects. In socket mode they go over one Unix domain socket, opened on first use
 * and kept for the instance's life; in HTTP mode each request is posted in its own HTTP call.
 * Dispose closes the connection, kills the process tree if it is still running and removes the
 * socket file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	/// <summary>
	/// The program started from its own Main as a separate process, as the IDE starts it, and a
	/// caller that sends it serialized commands over its Unix socket or over HTTP.
	/// </summary>
	public sealed class ServerProcess : IDisposable
	{
		/// <summary>
		/// Ports start from a base taken from the test process id, so parallel test runs on one
		/// machine use different ranges, and each HTTP instance takes the next port. For example,
		/// process 4321 gives 18000 + 321 * 20 = 24420, and its first HTTP server gets 24421.
		/// </summary>
		static int nextPort = 18000 + Environment.ProcessId % 1000 * 20;
		readonly Process process;
		readonly StringBuilder log = new StringBuilder ();
		readonly string socketPath;
		readonly int httpPort;
		Socket socket;
		NetworkStream stream;

		public static string RepositoryRoot {
			get {
				var dir = AppContext.BaseDirectory;
				// Walks up from the output folder to the first ancestor holding the stubs
				// application bundle, which serves as the repository root.
				while (!Directory.Exists (Path.Combine (dir, "stubs", "Xcode.app")))
					dir = Path.GetDirectoryName (dir);
				return dir;
			}
		}

		public ServerProcess (bool http = false, IDictionary<string, string> environment = null)
		{
			var info = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "MonoTouch.Design.Server.dll")) {
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			info.Environment ["XCODE_APP_ROOT"] = Path.Combine (RepositoryRoot, "stubs", "Xcode.app");
			info.Environment ["MONOTOUCH_ASSEMBLY_ROOT"] = AppContext.BaseDirectory;
			// The two modes exclude each other: socketPath stays null in HTTP mode, and that null
			// is how Send picks the transport.
			if (http) {
				httpPort = Interlocked.Increment (ref nextPort);
				info.Environment ["HTTP_PORT"] = httpPort.ToString ();
			} else {
				socketPath = Path.Combine (Path.GetTempPath (), "designer-" + Guid.NewGuid ().ToString ("N") + ".sock");
				info.Environment ["UNIX_PORT"] = socketPath;
			}
			// Extra variables are applied last, so they can override the defaults set above.
			foreach (var kv in environment ?? new Dictionary<string, string> ())
				info.Environment [kv.Key] = kv.Value;
			process = Process.Start (info);
			// Output arrives on background threads, so every append and read of the log takes the
			// same lock.
			process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine (e.Data); };
			process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine (e.Data); };
			process.BeginErrorReadLine ();
			process.BeginOutputReadLine ();
			// The constructor returns only once the server has logged that it is listening;
			// otherwise WaitForLog throws TimeoutException.
			WaitForLog ("Listening");
		}

		public string Log {
			get { lock (log) return log.ToString (); }
		}

		/// <summary>
		/// Waits up to 100 ms for the process to end, so a caller can check shortly after a request
		/// whether the server died.
		/// </summary>
		public bool HasExited => process.WaitForExit (100);

		public void WaitForLog (string text, int seconds = 60)
		{
			var end = DateTime.UtcNow.AddSeconds (seconds);
			while (!Log.Contains (text)) {
				// After exit, the parameterless wait lets the redirected output finish draining
				// into the log before the final check.
				if (process.HasExited)
					process.WaitForExit ();
				// Fails on timeout, or once the process has exited without the text; the message
				// carries the whole log.
				if (DateTime.UtcNow > end || process.HasExited)
					throw new TimeoutException ("The server did not log '" + text + "':\n" + Log);
				Thread.Sleep (50);
			}
		}

		public CommandResponse Send (CommandRequest request)
		{
			var formatter = new BinaryFormatter ();
			if (socketPath == null) {
				var body = new MemoryStream ();
				formatter.Serialize (body, request);
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds (120) }) {
					// Blocks on the HTTP call; each reply body holds one serialized response.
					var reply = client.PostAsync ("http://localhost:" + httpPort + "/", new ByteArrayContent (body.ToArray ())).Result;
					return (CommandResponse)formatter.Deserialize (reply.Content.ReadAsStream ());
				}
			}
			if (socket == null) {
				socket = new Socket (AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
				socket.Connect (new UnixDomainSocketEndPoint (socketPath));
				stream = new NetworkStream (socket);
			}
			// Request and reply share the one stream, so calls must not overlap on the same
			// instance.
			formatter.Serialize (stream, request);
			return (CommandResponse)formatter.Deserialize (stream);
		}

		public CommandResponse<T> Send<T> (RequestVerb verb, string path, object payload = null, Dictionary<string, string> parameters = null)
		{
			// Builds CommandRequest<T> for the payload's runtime type, so an ImageResource array
			// is sent as CommandRequest<ImageResource[]>, and sets Payload by reflection because
			// that type is only known at run time. With no payload, a plain CommandRequest is
			// sent.
			CommandRequest request = payload == null ? new CommandRequest () : (CommandRequest)Activator.CreateInstance (typeof (CommandRequest<>).MakeGenericType (payload.GetType ()));
			request.Verb = verb;
			request.Path = path;
			request.Parameters = parameters;
			if (payload != null)
				request.GetType ().GetProperty ("Payload").SetValue (request, payload);
			var response = Send (request);
			// A reply of any other type, such as an error response, fails the test with its
			// status, its exception and the server log.
			Assert.True (response is CommandResponse<T>, "Unexpected response " + response.Status + " " + response.Exception + "\n" + Log);
			return (CommandResponse<T>)response;
		}

		public string CreateSession ()
		{
			// Returns the Id of the DesignSession that a GET on the session path answers with.
			return Send<DesignSession> (RequestVerb.GET, "/1/session").Payload.Id;
		}

		public void Dispose ()
		{
			stream?.Dispose ();
			socket?.Dispose ();
			// Kill(true) ends the whole process tree, not just the dotnet process.
			if (!process.HasExited)
				process.Kill (true);
			process.Dispose ();
			// Only socket mode created a socket file to delete.
			if (socketPath != null)
				File.Delete (socketPath);
		}
	}
}
