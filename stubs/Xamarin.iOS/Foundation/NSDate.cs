// Stand-in for Foundation's NSDate and NSTimeZone (the iOS platform cannot run here): plain values.
using System;

namespace Foundation
{
	[Register ("NSDate", true)]
	public class NSDate : NSObject
	{
		NSDate (double seconds)
		{
			SecondsSinceReferenceDate = seconds;
		}

		// Seconds since 2001-01-01 00:00:00 UTC.
		public double SecondsSinceReferenceDate { get; }

		public static NSDate FromTimeIntervalSinceReferenceDate (double secs) => new NSDate (secs);
	}

	[Register ("NSTimeZone", true)]
	public class NSTimeZone : NSObject
	{
		// A time zone by name; neither the name nor its tzfile data is kept.
		public NSTimeZone (string name, NSData data)
		{
			if (name == null)
				throw new ArgumentNullException (nameof (name));
		}
	}
}
