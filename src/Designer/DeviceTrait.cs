using System.Drawing;

namespace MonoTouch.Designer
{
	/// <summary>
	/// A device the designer can lay a document out for, with its screen resolution.
	/// </summary>
	public class DeviceTrait
	{
		public static readonly DeviceTrait IPhone35 = new DeviceTrait (new SizeF (320, 480));
		public static readonly DeviceTrait IPhoneRetina4 = new DeviceTrait (new SizeF (320, 568));
		public static readonly DeviceTrait IPhoneRetina47 = new DeviceTrait (new SizeF (375, 667));
		public static readonly DeviceTrait IPhoneRetina55 = new DeviceTrait (new SizeF (414, 736));
		public static readonly DeviceTrait IPadOriginal = new DeviceTrait (new SizeF (768, 1024));
		public static readonly DeviceTrait AppleTV1080p = new DeviceTrait (new SizeF (1920, 1080));

		public DeviceTrait (SizeF pointSize)
		{
			Resolution = new DeviceResolution (pointSize);
		}

		public DeviceResolution Resolution { get; private set; }
	}

	/// <summary>
	/// A screen resolution: its size in points.
	/// </summary>
	public class DeviceResolution
	{
		public DeviceResolution (SizeF pointSize)
		{
			PointSize = pointSize;
		}

		public SizeF PointSize { get; private set; }
	}
}
