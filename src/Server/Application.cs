/*
 * Entry point: reads the VIEW_AS environment variable to choose a UI mode, then starts the UIKit
 * application with the "AppDelegate" delegate class.
 */
using System;
using UIKit;
using Foundation;
using Xamarin.Designer;
using ObjCRuntime;

namespace MonoTouch.Design.Server {
	public static class Application {
		static void Main (string[] args)
		{
			ViewAs viewAs;
			// A missing or unmatched value leaves viewAs at its default, and the TryParse result
			// is ignored. Parsing ignores case.
			Enum.TryParse (Environment.GetEnvironmentVariable ("VIEW_AS"), true, out viewAs);
			if (viewAs == ViewAs.Device32) {
				NativeExtensions.ApplicationUsesLegacyUI = true;
			} else if (viewAs == ViewAs.WatchDevice) {
				Dlfcn.dlopen ("/System/Library/PrivateFrameworks/CarouselUIServices.framework/CarouselUIServices", 0);
			}

			UIApplication.Main (args, null, "AppDelegate");
		}
	}
}
