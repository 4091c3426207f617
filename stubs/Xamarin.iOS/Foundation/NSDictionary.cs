// Stand-in for Foundation's NSDictionary and NSMutableDictionary (the iOS platform cannot run here): keys compared as NSObjects compare.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation
{
	[Register ("NSDictionary", true)]
	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		readonly Dictionary<NSObject, NSObject> items = new Dictionary<NSObject, NSObject> ();

		public NSDictionary ()
		{
		}

		public static NSDictionary FromObjectAndKey (NSObject obj, NSObject key)
		{
			// A null obj leaves the dictionary empty here, because the setter removes on null;
			// Foundation refuses a nil object instead.
			var dict = new NSDictionary ();
			dict [key] = obj;
			return dict;
		}

		// Setting null removes the entry.
		public NSObject this [NSObject key] {
			get => items.TryGetValue (key ?? throw new ArgumentNullException (nameof (key)), out var value) ? value : null;
			set {
				if (value == null)
					items.Remove (key ?? throw new ArgumentNullException (nameof (key)));
				else
					items [key ?? throw new ArgumentNullException (nameof (key))] = value;
			}
		}

		public NSObject this [NSString key] {
			get => this [(NSObject) key];
			set => this [(NSObject) key] = value;
		}

		public NSObject this [string key] {
			get => this [(NSObject) new NSString (key)];
			set => this [(NSObject) new NSString (key)] = value;
		}

		public bool ContainsKey (NSObject key) => items.ContainsKey (key);

		public bool TryGetValue (NSObject key, out NSObject value) => items.TryGetValue (key, out value);

		internal bool RemoveKey (NSObject key) => items.Remove (key);

		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator () => items.GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
	}

	[Register ("NSMutableDictionary", true)]
	public class NSMutableDictionary : NSDictionary
	{
		public NSMutableDictionary ()
		{
		}

		public bool Remove (NSObject key) => RemoveKey (key);
	}
}
