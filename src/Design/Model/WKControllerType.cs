using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The kind of a WatchKit controller; it picks the interface plist ("Interface.plist" for Base,
	/// "Interface-glance.plist"...).
	/// </summary>
	[Serializable]
	public enum WKControllerType
	{
		Base,
		Glance,
		Notification,
	}
}
