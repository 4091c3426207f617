// Stand-in for MapKit's MKMapView (the iOS platform cannot run here): no map is drawn, the settings are kept.
using System;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MapKit
{
	public enum MKMapType : ulong { Standard = 0, Satellite = 1, Hybrid = 2, SatelliteFlyover = 3, HybridFlyover = 4, MutedStandard = 5 }

	[Register ("MKMapView")]
	public class MKMapView : UIView
	{
		public MKMapView ()
		{
		}

		protected internal MKMapView (IntPtr handle) : base (handle)
		{
		}

		public MKMapType MapType { get; set; }

		public bool ZoomEnabled { get; set; } = true;

		public bool ScrollEnabled { get; set; } = true;

		public bool RotateEnabled { get; set; } = true;

		public bool PitchEnabled { get; set; } = true;

		public bool ShowsUserLocation { get; set; }
	}
}
