/*
 * Picks each collection view item's size: an item whose XML cell element has a "customSize" child
 * is sized by parsing that child into a SizeF. Any other item gets the flow layout's ItemSize.
 */
using UIKit;

namespace MonoTouch.Design {
	public class DesignCollectionViewDelegateFlowLayout : UICollectionViewDelegateFlowLayout {
		ParseContext context;

		public DesignCollectionViewDelegateFlowLayout (ParseContext context)
		{
			this.context = context;
		}

		public override CoreGraphics.CGSize GetSizeForItem (UICollectionView collectionView, UICollectionViewLayout layout, Foundation.NSIndexPath indexPath)
		{
			var cell = context.CellElement (indexPath);
			var customSizeElement = cell.ElementByKey ("customSize");
			if (customSizeElement != null) {
				var size = (System.Drawing.SizeF) context.Parser.ParseCore (new ParseContext (context, customSizeElement));
				return new CoreGraphics.CGSize (size.Width, size.Height);
			} else {
				// The cast assumes the collection view uses a flow layout. Any other layout type
				// throws InvalidCastException here.
				var flowLayout = (UICollectionViewFlowLayout) layout;
				return flowLayout.ItemSize;
			}
		}
	}
}
