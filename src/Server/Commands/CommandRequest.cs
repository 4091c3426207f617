using System;
using System.Collections.Generic;

namespace MonoTouch.Design.Server.Commands
{
	/// <summary>
	/// One command from the IDE, routed by verb and path (e.g. POST /1/session/{id}/xml).
	/// </summary>
	[Serializable]
	public class CommandRequest
	{
		public RequestVerb Verb { get; set; }
		public string Path { get; set; }
		public Dictionary<string, string> Parameters { get; set; }

		public override string ToString ()
		{
			return string.Format ("{0} {1}", Verb, Path);
		}
	}

	[Serializable]
	public class CommandRequest<T> : CommandRequest
	{
		public T Payload { get; set; }
	}
}
