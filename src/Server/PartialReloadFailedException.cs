using System;

namespace MonoTouch.Design.Server
{
	/// <summary>
	/// An optimised (partial) reload could not be done; the IDE answers with a full reload.
	/// </summary>
	public class PartialReloadFailedException : Exception
	{
		public PartialReloadFailedException () : base ("A full reload is required")
		{
		}

		public PartialReloadFailedException (string message) : base (message)
		{
		}
	}
}
