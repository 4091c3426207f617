namespace Xamarin.Designer
{
	/// <summary>
	/// How the IDE asks the server (through VIEW_AS) to emulate the device; Default changes nothing.
	/// </summary>
	public enum ViewAs
	{
		Default,
		Device32,
		WatchDevice,
	}
}
