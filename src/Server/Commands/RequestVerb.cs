/*
 * Two request verbs, GET and POST, numbered 0 and 1 in declaration order.
 */
namespace MonoTouch.Design.Server.Commands
{
	public enum RequestVerb
	{
		GET,
		POST,
	}
}
