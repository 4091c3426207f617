// Stand-in for Foundation's NSUserDefaults (the iOS platform cannot run here): the registered defaults of the process, kept in memory.
namespace Foundation
{
	[Register ("NSUserDefaults", true)]
	public class NSUserDefaults : NSObject
	{
		static readonly NSUserDefaults standard = new NSUserDefaults ();
		readonly NSMutableDictionary registered = new NSMutableDictionary ();

		NSUserDefaults ()
		{
		}

		public static NSUserDefaults StandardUserDefaults => standard;

		// Later registrations replace earlier values of the same keys.
		public void RegisterDefaults (NSDictionary registrationDictionary)
		{
			lock (registered) {
				foreach (var pair in registrationDictionary)
					registered [pair.Key] = pair.Value;
			}
		}
	}
}
