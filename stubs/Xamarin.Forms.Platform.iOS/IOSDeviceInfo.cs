// Stand-in for Xamarin.Forms' iOS device info (the iOS platform layer is not served for this target): the main screen's sizes.
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	class IOSDeviceInfo : DeviceInfo
	{
		public override Size ScaledScreenSize {
			get { return new Size ((double)UIScreen.MainScreen.Bounds.Width, (double)UIScreen.MainScreen.Bounds.Height); }
		}

		public override Size PixelScreenSize {
			get { return new Size (ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor); }
		}

		public override double ScalingFactor {
			get { return (double)UIScreen.MainScreen.Scale; }
		}
	}
}
