// Stands in for Neurotec.Devices: the SDK's device manager and cameras. No biometric device is
// attached to this machine, so the device list is always empty.
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Devices
{
    public class NDevice
    {
        internal NDevice(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }

    public class NCamera : NDevice
    {
        internal NCamera(string displayName)
            : base(displayName)
        {
        }
    }

    /// <summary>
    /// Lists the attached devices: none are found here.
    /// </summary>
    public class NDeviceManager
    {
        internal NDeviceManager()
        {
        }

        public NCollection<NDevice> Devices { get; } = new NCollection<NDevice>();
    }
}
