using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlriTra.Common
{
    /// <summary>
    /// A software release number (major.minor.build.revision) as an update package names it, and the
    /// rules checked before a system or a cabinet moves to another release.
    /// </summary>
    public class AtcSoftwareVersion
    {
        /// <summary>
        /// Cabinets with Z5 or Z6 serial numbers ("version 3b" hardware) run from major release 8 on.
        /// </summary>
        private const int FirstMajorReleaseWithVersion3bHardware = 8;

        private readonly Version mVersion;

        /// <summary>
        /// Throws on a text that is no version number.
        /// </summary>
        public AtcSoftwareVersion(string version)
        {
            mVersion = new Version(version);
        }

        /// <summary>
        /// The release running now (the version of the program that was started).
        /// </summary>
        public static AtcSoftwareVersion Current
        {
            get { return new AtcSoftwareVersion((Assembly.GetEntryAssembly() ?? typeof(AtcSoftwareVersion).Assembly).GetName().Version.ToString()); }
        }

        public bool SameVersion(AtcSoftwareVersion other)
        {
            return other != null && mVersion.Equals(other.mVersion);
        }

        /// <summary>
        /// A system updates only within its major release: another major release needs other device
        /// firmware and is installed by a technician.
        /// </summary>
        public bool CanUpdateTo(AtcSoftwareVersion other)
        {
            return other != null && other.mVersion.Major == mVersion.Major;
        }

        /// <summary>
        /// A cabinet updates only to a release it may update to that also runs its own kind of hardware.
        /// </summary>
        public bool CanUpdateTo(AtcSoftwareVersion other, DeviceHardwareTypes hardware, DeviceHardwareRevisions revision, ChargerConfig charger)
        {
            return CanUpdateTo(other) && !UnsupportedHardware(other).Contains(hardware);
        }

        /// <summary>
        /// The device kinds of this release that the other release cannot run: none within the same
        /// major release, every kind across major releases (their firmware differs).
        /// </summary>
        public List<DeviceHardwareTypes> UnsupportedHardware(AtcSoftwareVersion other)
        {
            if (CanUpdateTo(other))
            {
                return new List<DeviceHardwareTypes>();
            }
            return Enum.GetValues(typeof(DeviceHardwareTypes)).Cast<DeviceHardwareTypes>().ToList();
        }

        public bool SupportsVersion3bHardware()
        {
            return mVersion.Major >= FirstMajorReleaseWithVersion3bHardware;
        }

        /// <summary>
        /// Going back to an older release than the one running needs the database made readable for it first.
        /// </summary>
        public bool RequiresManualDbIntervention()
        {
            return mVersion < Current.mVersion;
        }

        public override string ToString()
        {
            return mVersion.ToString();
        }
    }
}
