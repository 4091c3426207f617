/*
 * Feeds a UICollectionView from its XML description, using one section. Each child of the "cells"
 * element is one item, and the header and footer come from the "sectionHeaderView" and
 * "sectionFooterView" children. Every dequeued cell or view is reparsed from its XML onto the
 * recycled native view. A missing reuse identifier does not stop rendering: it is recorded as an
 * error on the matching model object. The extension class at the end finds cell elements by index
 * and is shared with the flow layout delegate.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design {
	public class DesignCollectionViewSource : UICollectionViewDataSource {
		/// <summary>
		/// These are the fallback identifiers for elements that lack a usable reuse identifier. The
		/// placeholder identifiers are registered on demand when a section has no header or footer
		/// element.
		/// </summary>
		public const string DefaultCellId = "__defaultCell";
		public const string DefaultHeaderId = "__defaultHeader";
		public const string DefaultFooterId = "__defaultFooter";
		public const string PlaceholderHeaderId = "__placeholderHeader";
		public const string PlaceholderFooterId = "__placeholderFooter";

		ParseContext context;

		public DesignCollectionViewSource (ParseContext context)
		{
			this.context = context;
		}

		public override UICollectionViewCell GetCell (UICollectionView collectionView, NSIndexPath indexPath)
		{
			// The problem is not thrown. It is passed into the parse and set on the model cell, so
			// the cell still renders under the default identifier.
			ProxiedException exception = null;

			var cellElement = context.CellElement (indexPath);

			var reuseIdentifier = cellElement.AttributeOrDefault ("reuseIdentifier");

			if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
				exception = new ProxiedException ("Collection view cells must have reuse identifiers.");
				reuseIdentifier = DefaultCellId;
			}

			var nativeCell = (UICollectionViewCell) collectionView.DequeueReusableCell ((NSString) reuseIdentifier, indexPath);

			Reparse (cellElement, nativeCell, exception);

			// The model's Subviews are indexed by item number, so they must stay in the same order
			// as the children of "cells".
			var cell = ((ProxiedCollectionView) context.ModelObject).Subviews [indexPath.Item];
			cell.SetError (exception);

			AddWhiteBorder (nativeCell);

			return nativeCell;
		}

		public override UICollectionReusableView GetViewForSupplementaryElement (UICollectionView collectionView, NSString elementKind, NSIndexPath indexPath)
		{
			XElement element;
			string reuseIdentifier = null;
			string defaultReuseIdentifier = null;
			ProxiedException exception = null;
			UICollectionElementKindSection section;

			if (elementKind == UICollectionElementKindSectionKey.Header) {
				section = UICollectionElementKindSection.Header;

				// With no header element, a plain UICollectionReusableView is registered under the
				// placeholder id so the dequeue below returns an empty view. In that case
				// defaultReuseIdentifier stays null.
				element = context.AsXElement.ElementByKey ("sectionHeaderView");
				if (element == null) {
					reuseIdentifier = PlaceholderHeaderId;
					collectionView.RegisterClassForSupplementaryView (typeof (UICollectionReusableView), UICollectionElementKindSection.Header, (NSString) reuseIdentifier);
				} else {
					defaultReuseIdentifier = DefaultHeaderId;
				}
			} else if (elementKind == UICollectionElementKindSectionKey.Footer) {
				section = UICollectionElementKindSection.Footer;

				element = context.AsXElement.ElementByKey ("sectionFooterView");
				if (element == null) {
					reuseIdentifier = PlaceholderFooterId;
					collectionView.RegisterClassForSupplementaryView (typeof (UICollectionReusableView), UICollectionElementKindSection.Footer, (NSString) reuseIdentifier);
				} else {
					defaultReuseIdentifier = DefaultFooterId;
				}
			} else {
				// This method handles only header and footer kinds.
				throw new NotImplementedException (elementKind.ToString ());
			}

			// reuseIdentifier is set only in the placeholder branches. So this block runs only
			// when an XML element exists, and reading its attribute cannot hit a null element.
			if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
				reuseIdentifier = element.AttributeOrDefault ("reuseIdentifier");
				if (string.IsNullOrWhiteSpace (reuseIdentifier)) {
					exception = new ProxiedException ("Collection view header or footer views must have reuse identifiers.");
					reuseIdentifier = defaultReuseIdentifier;
				}
			}

			var nativeView = (UICollectionReusableView) collectionView.DequeueReusableSupplementaryView (section, (NSString) reuseIdentifier, indexPath);

			// Placeholder views are returned unparsed, with no border and no model error.
			if (element != null) {
				Reparse (element, nativeView, exception);

				ProxiedCollectionReusableView modelView = null;
				// Both cases set modelView, because any other kind already threw above.
				switch (section) {
					case UICollectionElementKindSection.Header:
						modelView = ((ProxiedCollectionView) context.ModelObject).HeaderView;
						break;
					case UICollectionElementKindSection.Footer:
						modelView = ((ProxiedCollectionView) context.ModelObject).FooterView;
						break;
				}
				modelView.SetError (exception);

				AddWhiteBorder (nativeView);
			}

			return nativeView;
		}

		public override nint NumberOfSections (UICollectionView collectionView)
		{
			// There is always a single section, which is why GetItemsCount ignores its section
			// argument.
			return 1;
		}

		public override nint GetItemsCount (UICollectionView collectionView, nint section)
		{
			return context.CellCount ();
		}

		/// <summary>
		/// Before parsing, the cache entry is removed for every element in the subtree that has an
		/// id. This makes the parse rebuild its objects for the recycled native view instead of
		/// reusing cached ones.
		/// </summary>
		void Reparse (XElement cell, UIView native, ProxiedException error)
		{
			foreach (var element in cell.DescendantsAndSelf ()) {
				var key = element.GetId ();
				if (key != null) {
					context.Cache.Remove (key);
				}
			}

			// This removes the "frame" child from the XML itself, and the change persists. As a
			// result the parse applies no stored frame, and the view keeps the position and size
			// the collection view gives it.
			cell.RemoveByKey ("frame");

			var cellContext = new ParseContext (context, cell);
			// The parse runs in a child context rooted at this element. It targets the existing
			// native view and carries the identifier error along.
			context.Parser.ParseCore (cellContext, native, error);
		}

		/// <summary>
		/// Draws a 1-point white border around each parsed cell or supplementary view.
		/// </summary>
		static void AddWhiteBorder (UIView view)
		{
			view.Layer.BorderColor = UIColor.White.CGColor;
			view.Layer.BorderWidth = 1;
		}
	}

	static class ParseContextCollectionViewEx {
		public static XElement CellsElement (this ParseContext context)
		{
			return context.AsXElement.Element ("cells");
		}

		/// <summary>
		/// Returns 0 when there is no "cells" element. Otherwise it counts only the direct
		/// children, so nested elements are not counted.
		/// </summary>
		public static int CellCount (this ParseContext context)
		{
			var cells = context.CellsElement ();
			if (cells == null) {
				return 0;
			} else {
				return cells.Elements ().Count ();
			}
		}

		/// <summary>
		/// This expects a "cells" element and an in-range item. Without "cells" it throws
		/// NullReferenceException, and an item past the last child makes ElementAt throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static XElement CellElement (this ParseContext context, NSIndexPath indexPath)
		{
			var cells = context.CellsElement ();
			return cells.Elements ().ElementAt ((int) indexPath.Item);
		}
	}
}
