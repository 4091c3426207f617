/*
 * Serves a UITableView from cells that were built beforehand. Sections holds the cell list for
 * each section, SectionNames holds each section's header and footer titles, and CustomRowHeight
 * overrides individual row heights. The section count comes from SectionNames while rows are read
 * from Sections, so callers must keep both lists the same length.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace MonoTouch.Design {
	public class DesignTableViewSource : UITableViewSource {
		public DesignTableViewSource ()
		{
			SectionNames = new List<Tuple<string, string>> ();
			Sections = new List<List<UITableViewCell>> ();
			CustomRowHeight = new Dictionary<UITableViewCell, float> ();
		}

		public List<List<UITableViewCell>> Sections { get; set; }
		/// <summary>
		/// Item1 is the header title and Item2 is the footer title.
		/// </summary>
		public List<Tuple<string, string>> SectionNames { get; private set; }
		public Dictionary<UITableViewCell, float> CustomRowHeight { get; private set; }

		public override nint RowsInSection (UITableView tableview, nint section)
		{
			return Sections[(int) section].Count;
		}

		public override nfloat GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			var cell = Sections[indexPath.Section][indexPath.Row];

			float height;
			// The height lookup is keyed by the cell instance. A cell with no entry uses its
			// current frame height.
			if (!CustomRowHeight.TryGetValue (cell, out height)) {
				return cell.Frame.Height;
			}

			return height;
		}

		public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			return Sections[indexPath.Section][indexPath.Row];
		}

		public override nint NumberOfSections (UITableView tableView)
		{
			return SectionNames.Count;
		}

		public override string TitleForHeader (UITableView tableView, nint section)
		{
			return SectionNames[(int) section].Item1;
		}

		public override string TitleForFooter (UITableView tableView, nint section)
		{
			return SectionNames[(int) section].Item2;
		}
	}
}
