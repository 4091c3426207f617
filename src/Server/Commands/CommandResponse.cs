using System;
using Xamarin.Designer;

namespace MonoTouch.Design.Server.Commands
{
	/// <summary>
	/// The answer to one CommandRequest: an HTTP-like status, and the error when there was one.
	/// </summary>
	[Serializable]
	public class CommandResponse
	{
		public int Status { get; set; }
		public string ContentType { get; set; }
		public ProxiedException Exception { get; set; }
	}

	[Serializable]
	public class CommandResponse<T> : CommandResponse
	{
		public T Payload { get; set; }
	}
}
