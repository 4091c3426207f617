using System;

namespace MonoTouch.Design.Proxies
{
	/// <summary>
	/// The model of a WatchKit interface image.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceImage : ProxiedView
	{
	}
}
