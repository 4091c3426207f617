// Stand-in for Foundation's NSError (the iOS platform cannot run here): a domain, a code and a user-info dictionary.
using System;

namespace Foundation
{
	[Register ("NSError", true)]
	public class NSError : NSObject
	{
		readonly NSString domain;
		readonly nint code;
		readonly NSDictionary userInfo;

		public NSError (NSString domain, nint code, NSDictionary userInfo)
		{
			this.domain = domain ?? throw new ArgumentNullException (nameof (domain));
			this.code = code;
			this.userInfo = userInfo;
		}

		// The user info's NSLocalizedDescription, else Foundation's generic sentence.
		public string LocalizedDescription => userInfo? ["NSLocalizedDescription"]?.ToString ()
			?? string.Format ("The operation couldn’t be completed. ({0} error {1}.)", domain, code);
	}
}
