using System;
using System.IO;
using MonoTouch.Design.Server.Commands;
using Xamarin.Designer;

namespace MonoTouch.Design.Server
{
	/// <summary>
	/// A request read from a stream, answered on another stream, as both listeners carry them.
	/// </summary>
	class StreamRequestContext : RequestContext
	{
		readonly Stream output;
		bool responded;

		public StreamRequestContext (Stream input, Stream output)
		{
			this.output = output;
			try {
				DeserializeRequest (input);
			} catch (Exception ex) {
				BadRequest = ex;
			}
		}

		/// <summary>
		/// Why the request could not be read, if it could not.
		/// </summary>
		public Exception BadRequest { get; private set; }

		public override void SendResponse (CommandResponse response)
		{
			// Serialized whole before anything is written: a response that fails half way must
			// not leave part of itself in the stream, ahead of the 500 that Run then sends.
			var buffer = new MemoryStream ();
			SerializeResponse (buffer, response);
			responded = true;
			buffer.WriteTo (output);
			output.Flush ();
		}

		/// <summary>
		/// Handles the request; one that could not be read gets a 400, one whose handling failed
		/// before it was answered a 500, so the IDE never waits for an answer that will not come.
		/// </summary>
		public void Run (Action<IRequestContext> handle)
		{
			var error = BadRequest;
			if (error == null) {
				try {
					handle (this);
				} catch (Exception ex) {
					error = ex;
				}
			}
			if (error != null)
				LoggingService.LogError ("Could not handle the request {0}:", Request, error);
			if (!responded)
				SendResponse (new CommandResponse {
					Status = BadRequest != null ? 400 : 500,
					Exception = new ProxiedException (error ?? new InvalidOperationException ("The request was not answered")),
				});
		}
	}
}
