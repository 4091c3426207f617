/*
 * Decides whether an API is usable on a platform by reading its availability attributes, and maps
 * a platform name to a device family. Attributes naming other platforms are ignored. Introduced
 * needs the platform version to be at least the attribute's version and, unless the attribute is
 * None or All, a matching architecture flag. Deprecated and Obsoleted need the version to be below
 * the attribute's. Unavailable always rules the API out. The checks combine with AND, the first
 * failure returns false, and no matching attribute means available.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using ObjCRuntime;

using MonoTouch.Design;

namespace TouchUnit.Bindings
{
    public static class PlatformNameExtensions
    {
        /// <summary>
        /// Only TvOS, iOS and WatchOS map to a family. Any other value throws
        /// NotSupportedException.
        /// </summary>
        public static DeviceFamily ToDeviceFamily (this PlatformName name)
        {
            switch (name) {
                case PlatformName.TvOS: return DeviceFamily.TV;
                case PlatformName.iOS: return DeviceFamily.iPhone;
                case PlatformName.WatchOS: return DeviceFamily.Watch;
                default: throw new NotSupportedException (string.Format ("We don't support {0}", name));
            }
        }
    }

    public static class AvailabilityExtensions
    {
        public static bool IsAvailableOnHostPlatform (this ICustomAttributeProvider attributeProvider)
        {
            return IsAvailable (attributeProvider, PlatformInfo.Host);
        }

        public static bool IsAvailable (this ICustomAttributeProvider attributeProvider, PlatformInfo targetPlatform)
        {
            // Passing true also collects availability attributes inherited from base members.
            return IsAvailable(attributeProvider.GetCustomAttributes (true).OfType<AvailabilityBaseAttribute> (), targetPlatform);
        }

        public static bool IsAvailableOnHostPlatform (this IEnumerable<AvailabilityBaseAttribute> attributes)
        {
            return IsAvailable (attributes, PlatformInfo.Host);
        }

        public static bool IsAvailable (this IEnumerable<AvailabilityBaseAttribute> attributes, PlatformInfo targetPlatform)
        {
            // Starting from true means a member with no attributes for the target platform counts
            // as available.
            var retval = true;
            foreach (var attrib in attributes) {
                if (attrib.Platform != targetPlatform.Name)
                    continue;
                
                switch (attrib.AvailabilityKind) {
                    case AvailabilityKind.Introduced:
                        // A null Version skips the version test. For example, Introduced 9.0 with
                        // target 8.0 gives false.
                        if (attrib.Version != null)
                            retval &= targetPlatform.Version >= attrib.Version;
                        // Architecture None and All skip the check. Otherwise the
                        // attribute's flags must include the host architecture.
                        if (attrib.Architecture != PlatformArchitecture.None && attrib.Architecture != PlatformArchitecture.All)
                            retval &= attrib.Architecture.HasFlag (targetPlatform.Architecture);
                        break;
                    // The API counts as gone from the stated version on: with target 10.0 and
                    // Deprecated 10.0, 10.0 < 10.0 is false.
                    case AvailabilityKind.Deprecated:
                    case AvailabilityKind.Obsoleted:
                        if (attrib.Version != null)
                            retval &= targetPlatform.Version < attrib.Version;
                        break;
                    case AvailabilityKind.Unavailable:
                        retval = false;
                        break;
                }
                
                // Returns at the first failing attribute. Later attributes cannot restore
                // availability, because every check is combined with AND.
                if (!retval)
                    return false;
            }
            return retval;
        }
    }
}
