using System;
using System.Drawing;
using MonoTouch.Design;

namespace MonoTouch.Designer
{
	/// <summary>
	/// A device the designer can lay a document out for, with its screen resolution.
	/// </summary>
	public class DeviceTrait
	{
		public static readonly DeviceTrait IPhone35 = new DeviceTrait ("iPhone 3.5-inch", DeviceFamily.iPhone, new SizeF (320, 480), 2);
		public static readonly DeviceTrait IPhoneRetina4 = new DeviceTrait ("iPhone 4-inch", DeviceFamily.iPhone, new SizeF (320, 568), 2);
		public static readonly DeviceTrait IPhoneRetina47 = new DeviceTrait ("iPhone 4.7-inch", DeviceFamily.iPhone, new SizeF (375, 667), 2);
		public static readonly DeviceTrait IPhoneRetina55 = new DeviceTrait ("iPhone 5.5-inch", DeviceFamily.iPhone, new SizeF (414, 736), 3);
		public static readonly DeviceTrait IPadOriginal = new DeviceTrait ("iPad", DeviceFamily.iPad, new SizeF (768, 1024), 1);
		public static readonly DeviceTrait AppleTV1080p = new DeviceTrait ("Apple TV 1080p", DeviceFamily.AppleTV, new SizeF (1920, 1080), 1);

		public DeviceTrait (string name, DeviceFamily family, SizeF pointSize, float scale)
		{
			Name = name;
			Family = family;
			Resolution = new DeviceResolution (pointSize, scale);
		}

		public string Name { get; private set; }

		public DeviceFamily Family { get; private set; }

		public DeviceResolution Resolution { get; private set; }

		public override string ToString ()
		{
			return Name;
		}
	}

	/// <summary>
	/// A screen resolution: its size in points and the pixels per point.
	/// </summary>
	public class DeviceResolution
	{
		public DeviceResolution (SizeF pointSize, float scale)
		{
			PointSize = pointSize;
			Scale = scale;
		}

		public SizeF PointSize { get; private set; }

		public float Scale { get; private set; }

		public SizeF PixelSize {
			get { return new SizeF (PointSize.Width * Scale, PointSize.Height * Scale); }
		}
	}
}
