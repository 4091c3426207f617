// Stand-in for UIKit's UIEdgeInsets (the iOS platform cannot run here): a plain value.
namespace UIKit
{
	public struct UIEdgeInsets
	{
		public static readonly UIEdgeInsets Zero;

		public nfloat Top, Left, Bottom, Right;

		public UIEdgeInsets (nfloat top, nfloat left, nfloat bottom, nfloat right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public override string ToString () => string.Format ("{{{0}, {1}, {2}, {3}}}", Top, Left, Bottom, Right);
	}
}
