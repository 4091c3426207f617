// Stand-in for Foundation's NSAttributedString and NSMutableAttributedString (the iOS platform cannot run here): text in runs of attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	[Register ("NSAttributedString", true)]
	public class NSAttributedString : NSObject
	{
		// Each run: its text and its attributes (null for none).
		internal readonly List<(string Text, NSDictionary Attributes)> Runs = new List<(string, NSDictionary)> ();

		public NSAttributedString ()
		{
		}

		public NSAttributedString (string str, NSDictionary attributes)
		{
			Runs.Add ((str ?? throw new ArgumentNullException (nameof (str)), attributes));
		}
	}

	[Register ("NSMutableAttributedString", true)]
	public class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableAttributedString ()
		{
		}

		public void Append (NSAttributedString attrString) => Runs.AddRange ((attrString ?? throw new ArgumentNullException (nameof (attrString))).Runs.ToList ());
	}
}
