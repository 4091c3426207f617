// Stand-in for Foundation's NSIndexPath (the iOS platform cannot run here): a section and a row (or item).
namespace Foundation
{
	[Register ("NSIndexPath", true)]
	public class NSIndexPath : NSObject
	{
		NSIndexPath (int row, int section)
		{
			Row = row;
			Section = section;
		}

		public int Section { get; }
		public int Row { get; }
		public int Item => Row;

		public static NSIndexPath FromItemSection (nint item, nint section) => new NSIndexPath ((int) item, (int) section);

		public override bool IsEqual (NSObject anObject) => anObject is NSIndexPath other && other.Row == Row && other.Section == Section;

		public override nuint GetNativeHash () => (nuint) (uint) (Section * 65599 + Row);
	}
}
