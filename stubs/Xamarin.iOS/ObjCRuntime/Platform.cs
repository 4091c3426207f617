// Stand-in for ObjCRuntime's native-object interface and availability types (the iOS platform cannot run here): declarations only.
using System;

namespace ObjCRuntime
{
	public interface INativeObject
	{
		IntPtr Handle { get; }
	}

	public enum PlatformName : byte
	{
		None, MacOSX, iOS, WatchOS, TvOS, MacCatalyst,
	}

	[Flags]
	public enum PlatformArchitecture : byte
	{
		None = 0, Arch32 = 1, Arch64 = 2, All = 0xff,
	}

	public enum AvailabilityKind
	{
		Introduced, Deprecated, Obsoleted, Unavailable,
	}

	// The stand-in's members carry no availability attributes: everything counts as available.
	public abstract class AvailabilityBaseAttribute : Attribute
	{
		public AvailabilityKind AvailabilityKind { get; }
		public PlatformName Platform { get; }
		public Version Version { get; }
		public PlatformArchitecture Architecture { get; }
	}
}
