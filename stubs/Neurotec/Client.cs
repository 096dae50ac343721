// Stands in for Neurotec.Biometrics.Client (the SDK's biometric engine). Every operation needs a
// licensed component; the licence stand-in (NLicense) never activates one, so each operation throws
// NotActivatedException as the SDK does without a licence. No camera is ever found.
using System;
using System.Threading.Tasks;
using Neurotec.Devices;
using Neurotec.Licensing;

namespace Neurotec.Biometrics.Client
{
    public class NBiometricClient : IDisposable
    {
        // Component names as FacialRecognitionSetup requests them.
        private const string FaceExtraction = "Biometrics.FaceExtraction";
        private const string FaceMatching = "Biometrics.FaceMatching";

        public NBiometricType BiometricTypes { get; set; }

        public bool UseDeviceManager { get; set; }

        /// <summary>
        /// Set by InitializeAsync when UseDeviceManager is on.
        /// </summary>
        public NDeviceManager DeviceManager { get; private set; }

        public NCamera FaceCaptureDevice { get; set; }

        public Task InitializeAsync()
        {
            return Task.Run(() =>
            {
                if (BiometricTypes.HasFlag(NBiometricType.Face))
                {
                    RequireActivated(FaceExtraction);
                }
                if (UseDeviceManager)
                {
                    DeviceManager = new NDeviceManager();
                }
            });
        }

        public Task<NBiometricStatus> CaptureAsync(NSubject subject)
        {
            return Task.Run(() =>
            {
                RequireActivated(FaceExtraction);
                return NBiometricStatus.SourceMissing;
            });
        }

        public Task<NBiometricStatus> VerifyAsync(NSubject probe, NSubject reference)
        {
            return Task.Run(() =>
            {
                RequireActivated(FaceExtraction);
                RequireActivated(FaceMatching);
                return NBiometricStatus.SourceMissing;
            });
        }

        /// <summary>
        /// Cancels a running capture; none ever runs here.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Starts extraction from the current frame of a running capture; none ever runs here.
        /// </summary>
        public void ForceStart()
        {
        }

        public void Dispose()
        {
            DeviceManager = null;
            FaceCaptureDevice = null;
        }

        private static void RequireActivated(string component)
        {
            if (!NLicense.IsComponentActivated(component))
            {
                throw new NotActivatedException($"{component} is not activated");
            }
        }
    }
}
