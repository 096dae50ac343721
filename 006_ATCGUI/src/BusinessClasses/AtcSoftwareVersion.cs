using System;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// A software release number (major.minor.build.revision) and the update rules between releases.
    /// </summary>
    public class AtcSoftwareVersion
    {
        private readonly Version mVersion;

        public AtcSoftwareVersion(string version)
        {
            mVersion = new Version(version);
        }

        /// <summary>
        /// The release running now (this program's assembly version).
        /// </summary>
        public static AtcSoftwareVersion Current
        {
            get { return new AtcSoftwareVersion(typeof(AtcSoftwareVersion).Assembly.GetName().Version.ToString()); }
        }

        public bool SameVersion(AtcSoftwareVersion other)
        {
            return other != null && mVersion.Equals(other.mVersion);
        }

        /// <summary>
        /// A box updates only within its major release: a different major release needs other
        /// firmware and is installed by a technician.
        /// </summary>
        public bool CanUpdateTo(AtcSoftwareVersion other, DeviceHardwareTypes hardware, DeviceHardwareRevisions revision, ChargerConfig charger)
        {
            return other != null && other.mVersion.Major == mVersion.Major;
        }

        /// <summary>
        /// Going back to an older release needs the database made readable for it first.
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
