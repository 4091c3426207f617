using System;
using ObjCRuntime;
using UIKit;

namespace TouchUnit.Bindings
{
	/// <summary>
	/// The platform the server runs on (the simulated device), for availability checks.
	/// </summary>
	public sealed class PlatformInfo
	{
		public static readonly PlatformInfo Host = new PlatformInfo {
			Name = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.TV ? PlatformName.TvOS : PlatformName.iOS,
			Version = Version.Parse (UIDevice.CurrentDevice.SystemVersion),
			Architecture = IntPtr.Size == 8 ? PlatformArchitecture.Arch64 : PlatformArchitecture.Arch32,
		};

		public PlatformName Name { get; private set; }
		public Version Version { get; private set; }
		public PlatformArchitecture Architecture { get; private set; }
	}
}
