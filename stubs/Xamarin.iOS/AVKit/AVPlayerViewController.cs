// Stand-in for AVKit's AVPlayerViewController (the iOS platform cannot run here): a controller with a plain view, no playback.
using System;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace AVKit
{
	[Register ("AVPlayerViewController")]
	public class AVPlayerViewController : UIViewController
	{
		public AVPlayerViewController ()
		{
		}

		protected internal AVPlayerViewController (IntPtr handle) : base (handle)
		{
		}

		public bool ShowsPlaybackControls { get; set; } = true;

		public string VideoGravity { get; set; } = "AVLayerVideoGravityResizeAspect";
	}
}
