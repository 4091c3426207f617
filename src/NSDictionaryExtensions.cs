/*
 * Dictionary helpers: one replaces a string entry with the image a converter builds from it, and
 * drops the entry when no image results; the other writes a value only if its key is absent.
 */
using Foundation;
using System;
using UIKit;

namespace MonoTouch.Design {
	public static class NSDictionaryExtensions {
		public static void TryConvertImage (this NSMutableDictionary self, string key, Func<NSString, UIImage> converter)
		{
			var objKey = (NSString)key;
			UIImage image = null;
			var file = (NSString)self [objKey];
			if (file != null)
				image = converter (file);
			if (image == null)
				self.Remove (objKey);
			else
				self [objKey] = image;
		}

		public static void TrySetValue (this NSDictionary self, string key, NSObject value)
		{
			var objKey = (NSString)key;
			if (!self.ContainsKey (objKey))
				self [objKey] = value;
		}
	}
}
