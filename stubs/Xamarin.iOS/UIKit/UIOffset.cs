// Stand-in for UIKit's UIOffset (the iOS platform cannot run here): a plain value.
namespace UIKit
{
	public struct UIOffset
	{
		public static readonly UIOffset Zero;

		public nfloat Horizontal, Vertical;

		public UIOffset (nfloat horizontal, nfloat vertical)
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}
	}
}
