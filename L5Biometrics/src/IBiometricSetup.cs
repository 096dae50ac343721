using AlriTra.Common;

namespace L5_Biometrics
{
    /// <summary>
    /// Readies one biometric method (for example facial recognition) for sign-in or enrolment; a
    /// result other than OK means the method cannot be used on this machine.
    /// </summary>
    public interface IBiometricSetup
    {
        BiometricsResult SetupVerification();

        BiometricsResult SetupEnrollment();
    }
}
