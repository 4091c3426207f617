/*
 * Serves commands on localhost over HTTP: Listen starts the listener and one background thread
 * that takes requests one at a time, runs each through StreamRequestContext and
 * HandleRequestOnMainThread, and sends back the buffered response.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace MonoTouch.Design.Server
{
	/// <summary>
	/// Listens on http://localhost:{port}/; each HTTP request's body is one serialized
	/// CommandRequest, the response's body one serialized CommandResponse.
	/// </summary>
	public class HttpCommandListener : CommandListener
	{
		readonly HttpListener listener = new HttpListener ();
		readonly string prefix;

		public HttpCommandListener (string port)
		{
			prefix = string.Format ("http://localhost:{0}/", port);
			listener.Prefixes.Add (prefix);
		}

		public override void Listen ()
		{
			listener.Start ();
			LoggingService.LogInfo ("Listening for commands on {0}", prefix);
			new Thread (Accept) { IsBackground = true, Name = "HttpCommandListener" }.Start ();
		}

		void Accept ()
		{
			while (listener.IsListening) {
				var http = listener.GetContext ();
				try {
					// The response is buffered so that ContentLength64 can be set before the body
					// is written, which HttpListener requires.
					using (var body = new MemoryStream ()) {
						new StreamRequestContext (http.Request.InputStream, body).Run (HandleRequestOnMainThread);
						http.Response.ContentType = "application/octet-stream";
						http.Response.ContentLength64 = body.Length;
						body.WriteTo (http.Response.OutputStream);
					}
				} catch (Exception ex) {
					LoggingService.LogError ("HTTP request {0} failed:", http.Request.Url, ex);
				} finally {
					// Closed in finally so the client gets a reply even when handling failed.
					http.Response.Close ();
				}
			}
		}
	}
}
