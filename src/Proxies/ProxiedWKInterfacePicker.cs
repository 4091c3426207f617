using System;

namespace MonoTouch.Design.Proxies
{
	/// <summary>
	/// The model of a WatchKit interface picker.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfacePicker : ProxiedView
	{
	}
}
