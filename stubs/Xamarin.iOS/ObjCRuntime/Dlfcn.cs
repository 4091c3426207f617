// Stand-in for ObjCRuntime's Dlfcn (the iOS platform cannot run here): the stood-in libraries open, any other framework is missing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Foundation;

namespace ObjCRuntime
{
	public static class Dlfcn
	{
		static readonly Dictionary<string, NSString> constants = new Dictionary<string, NSString> ();

		// The forwarder's handle for a library it stands in for; zero for a framework that is not there.
		public static IntPtr dlopen (string path, int mode) => NativeBridge.IsForwarded (path) ? NativeBridge.Library : IntPtr.Zero;

		public static IntPtr dlsym (IntPtr handle, string symbol) =>
			handle != IntPtr.Zero && handle == NativeBridge.Library && NativeLibrary.TryGetExport (handle, symbol, out var address) ? address : IntPtr.Zero;

		// The value of a string constant, by its name: as in Apple's headers, the constant's own name, except the text styles'
		// (UIFontTextStyleBody is "UICTFontTextStyleBody").
		public static NSString GetStringConstant (IntPtr handle, string symbol)
		{
			if (handle == IntPtr.Zero || symbol == null)
				return null;
			lock (constants) {
				if (!constants.TryGetValue (symbol, out var value))
					constants [symbol] = value = new NSString (symbol.StartsWith ("UIFontTextStyle", StringComparison.Ordinal) ? "UICT" + symbol.Substring (2) : symbol);
				return value;
			}
		}
	}
}
