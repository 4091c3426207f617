using System;

namespace MonoTouch.Design.Proxies
{
	/// <summary>
	/// The model of a WatchKit interface group; its items are its subviews.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceGroup : ProxiedView
	{
	}
}
