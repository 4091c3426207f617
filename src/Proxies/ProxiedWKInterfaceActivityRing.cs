using System;

namespace MonoTouch.Design.Proxies
{
	/// <summary>
	/// The model of a WatchKit interface activity ring.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceActivityRing : ProxiedView
	{
	}
}
