using MonoTouch.Design.Server.Commands;

namespace MonoTouch.Design.Server
{
	/// <summary>
	/// One request received by a listener, and the way back to the IDE for its response.
	/// </summary>
	public interface IRequestContext
	{
		CommandRequest Request { get; }
		void SendResponse (CommandResponse response);
	}
}
