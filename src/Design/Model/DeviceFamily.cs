using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The device family a document targets. Raw values are those of UIDeviceFamily; TV and Watch
	/// are other names of AppleTV and AppleWatch.
	/// </summary>
	[Serializable]
	public enum DeviceFamily
	{
		iPhone = 1,
		iPad = 2,
		AppleTV = 3,
		AppleWatch = 4,
		TV = AppleTV,
		Watch = AppleWatch,
	}
}
