using System;
using AlriTra.Common;

namespace DranoRio
{
    public enum BiometricTypes
    {
        Fingerprint,
        FacialRecognition
    }

    /// <summary>
    /// The biometric side that BiometricsGui drives: readying each method's device and licence,
    /// and showing the login and enrolment windows. L5_Biometrics, which is built above this
    /// library, implements it and registers it in BiometricsGui.Windows at program start.
    /// </summary>
    public interface IBiometricWindows
    {
        /// <summary>Readies the method for checking a person against a stored template; OK when usable.</summary>
        BiometricsResult SetupVerification(BiometricTypes type);

        /// <summary>Readies the method for capturing a new template; OK when usable.</summary>
        BiometricsResult SetupEnrollment(BiometricTypes type);

        /// <summary>Shows the login window for the template file; the callback gets the outcome.</summary>
        void ShowLogin(BiometricTypes type, string templateFilePath, Action<BiometricsResult> callback);

        /// <summary>Shows the enrolment window; the callback gets the template and its quality, or null when none was taken.</summary>
        void ShowEnrollment(BiometricTypes type, Action<byte[], int> callback);
    }

    /// <summary>
    /// Fingerprint and facial recognition for the kiosk login and the admin's enrolment. Initialize
    /// asks the registered IBiometricWindows whether each method is usable; without one, both
    /// methods are NotAvailable. The status of a method tells why it is unusable, or how its last
    /// use ended.
    /// </summary>
    public class BiometricsGui
    {
        public static IBiometricWindows Windows { get; set; }

        public bool Initialized { get; private set; }

        public bool FingerprintScannerAvailable { get; private set; }
        public bool FacialRecognitionAvailable { get; private set; }

        public BiometricsResult FingerprintStatus { get; private set; } = BiometricsResult.NotAvailable;
        public BiometricsResult FacialRecognitionStatus { get; private set; } = BiometricsResult.NotAvailable;

        /// <param name="enrollment">true readies the methods for enrolment (admin), false for login (kiosk).</param>
        public void Initialize(bool enrollment)
        {
            FingerprintStatus = Setup(BiometricTypes.Fingerprint, enrollment);
            FingerprintScannerAvailable = FingerprintStatus == BiometricsResult.OK;
            FacialRecognitionStatus = Setup(BiometricTypes.FacialRecognition, enrollment);
            FacialRecognitionAvailable = FacialRecognitionStatus == BiometricsResult.OK;
            Log.Write("Biometrics initialized: fingerprint {0}, facial recognition {1}", FingerprintStatus, FacialRecognitionStatus);
            Initialized = true;
        }

        private static BiometricsResult Setup(BiometricTypes type, bool enrollment)
        {
            var windows = Windows;
            if (windows == null)
                return BiometricsResult.NotAvailable;
            try
            {
                return enrollment ? windows.SetupEnrollment(type) : windows.SetupVerification(type);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Biometric setup of {0} failed: {1}", type, e);
                return BiometricsResult.HardwareError;
            }
        }

        /// <summary>
        /// Checks the person against the stored template. An unusable method answers at once with
        /// its status.
        /// </summary>
        public void BiometricLogin(BiometricTypes type, string templateFilePath, Action<BiometricsResult> callback)
        {
            if (!IsAvailable(type))
            {
                callback?.Invoke(GetStatus(type));
                return;
            }
            Windows.ShowLogin(type, templateFilePath, result =>
            {
                SetStatus(type, result);
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// Captures a new template. The callback gets null when none was taken; the method's status
        /// is then Canceled (or, for an unusable method, the reason).
        /// </summary>
        public void GetEnrollmentTemplate(BiometricTypes type, Action<byte[], int> callback)
        {
            if (!IsAvailable(type))
            {
                callback?.Invoke(null, 0);
                return;
            }
            Windows.ShowEnrollment(type, (template, quality) =>
            {
                SetStatus(type, template == null ? BiometricsResult.Canceled : BiometricsResult.OK);
                callback?.Invoke(template, quality);
            });
        }

        private bool IsAvailable(BiometricTypes type)
        {
            return Windows != null && (type == BiometricTypes.Fingerprint ? FingerprintScannerAvailable : FacialRecognitionAvailable);
        }

        private BiometricsResult GetStatus(BiometricTypes type)
        {
            return type == BiometricTypes.Fingerprint ? FingerprintStatus : FacialRecognitionStatus;
        }

        private void SetStatus(BiometricTypes type, BiometricsResult status)
        {
            if (type == BiometricTypes.Fingerprint)
                FingerprintStatus = status;
            else
                FacialRecognitionStatus = status;
        }
    }
}
