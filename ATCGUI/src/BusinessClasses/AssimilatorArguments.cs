/*
 * Carries the settings needed to assimilate a box: the service connection, device serial number,
 * software and hardware details, charger configuration and the user's credentials. Two public
 * constructors share a private one for the common fields and differ only in credentials. The badge
 * form sets IsBadgeCredentials and stores the badge number as Credential, leaving UserName null.
 * The name form clears the flag and stores both the name and the credential.
 */
using Common;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    public class AssimilatorArguments
    {
        public ServiceConnectionConfig ServiceConnection;
        public bool IsBadgeCredentials;
        public string UserName;
        public string Credential;
        public string SerialNumber;
        public AtcSoftwareVersion SoftwareVersion;
        public DeviceHardwareTypes Hardware;
        public DeviceHardwareRevisions HardwareRevision;
        public ChargerConfig ChargerHardware;
        public AssimilatorArguments(ServiceConnectionConfig connectionConfig, string badgeNumber, string serialNumber,
            AtcSoftwareVersion softwareVersion, DeviceHardwareTypes hardware, DeviceHardwareRevisions revision, ChargerConfig chargerHardware)
            : this(connectionConfig, serialNumber, softwareVersion, hardware, revision, chargerHardware)
        {
            IsBadgeCredentials = true;
            Credential = badgeNumber;
        }

        public AssimilatorArguments(ServiceConnectionConfig connectionConfig, string userName, string userCredential, string serialNumber,
            AtcSoftwareVersion softwareVersion, DeviceHardwareTypes hardware, DeviceHardwareRevisions revision, ChargerConfig chargerHardware)
            : this(connectionConfig, serialNumber, softwareVersion, hardware, revision, chargerHardware)
        {
            IsBadgeCredentials = false;
            UserName = userName;
            Credential = userCredential;
        }

        private AssimilatorArguments(ServiceConnectionConfig connectionConfig, string serialNumber,
            AtcSoftwareVersion softwareVersion, DeviceHardwareTypes hardware, DeviceHardwareRevisions revision, ChargerConfig chargerHardware)
        {
            ServiceConnection = connectionConfig;
            SerialNumber = serialNumber;
            SoftwareVersion = softwareVersion;
            Hardware = hardware;
            HardwareRevision = revision;
            ChargerHardware = chargerHardware;
        }
    }
}
