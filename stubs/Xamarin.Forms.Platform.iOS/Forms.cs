// Stand-in for Xamarin.Forms' iOS platform layer (not served for this target): Forms.Init installs plain platform services.
using System;
using UIKit;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.iOS;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Installs the platform services once; every call then runs Forms' registrar again over the
		/// assemblies loaded so far (renderers, effects, fonts and [Dependency] types).
		/// </summary>
		public static void Init ()
		{
			if (!IsInitialized) {
				Device.PlatformServices = new IOSPlatformServices ();
				Device.Info = new IOSDeviceInfo ();
				Device.SetIdiom (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad ? TargetIdiom.Tablet : TargetIdiom.Phone);
				DependencyService.Register<ISystemResourcesProvider, IOSSystemResourcesProvider> ();
				IsInitialized = true;
			}
			Registrar.RegisterAll (new Type [0]);
		}
	}
}
