// Stand-in for UIKit's UIDevice (the iOS platform cannot run here): the simulated device, an iPhone with iOS 10.3.
using System;
using Foundation;

namespace UIKit
{
	public enum UIUserInterfaceIdiom : long
	{
		Unspecified = -1, Phone, Pad, TV, CarPlay,
	}

	public class UIDevice : NSObject
	{
		static readonly Lazy<UIDevice> current = new Lazy<UIDevice> (() => new UIDevice ());
		static readonly Version version = new Version (10, 3);

		UIDevice ()
		{
		}

		protected internal UIDevice (IntPtr handle) : base (handle)
		{
		}

		public static UIDevice CurrentDevice => current.Value;

		public string SystemName => "iOS";

		public string SystemVersion => version.ToString ();

		public UIUserInterfaceIdiom UserInterfaceIdiom => UIUserInterfaceIdiom.Phone;

		public bool CheckSystemVersion (int major, int minor) => version >= new Version (major, minor);
	}
}
