// Stand-in for Foundation's NSError (the iOS platform cannot run here): no call of the stand-in fails with one, so none is ever made.
namespace Foundation
{
	[Register ("NSError", true)]
	public class NSError : NSObject
	{
		NSError ()
		{
		}

		public string LocalizedDescription { get; }
	}
}
