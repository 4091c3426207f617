// Stand-in for iAd's ADBannerView (the iOS platform cannot run here): an empty view, as no ad is served.
using System;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace iAd
{
	[Register ("ADBannerView")]
	public class ADBannerView : UIView
	{
		public ADBannerView ()
		{
		}

		protected internal ADBannerView (IntPtr handle) : base (handle)
		{
		}
	}
}
