// Stand-in for CoreText's CTFontManager (the iOS platform cannot run here): a process-wide list of registered fonts that UIFont finds by name.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreText
{
	public static class CTFontManager
	{
		static readonly List<CGFont> registered = new List<CGFont> ();

		internal static CGFont [] RegisteredFonts {
			get {
				lock (registered)
					return registered.ToArray ();
			}
		}

		// A font whose PostScript name is already registered is refused, as on iOS, but without an error object.
		public static bool RegisterGraphicsFont (CGFont font, out NSError error)
		{
			error = null;
			if (font == null)
				throw new ArgumentNullException (nameof (font));
			lock (registered) {
				if (registered.Exists (f => f.PostScriptName == font.PostScriptName))
					return false;
				registered.Add (font);
			}
			return true;
		}
	}
}
