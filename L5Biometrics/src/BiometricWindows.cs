using System;
using System.Windows;
using AlriTra.Common;
using DranoRio;

namespace L5_Biometrics
{
    /// <summary>
    /// The biometric windows as DranoRio.BiometricsGui drives them. A program that uses biometrics
    /// registers an instance in BiometricsGui.Windows before initializing BiometricsGui.
    /// </summary>
    public class BiometricWindows : IBiometricWindows
    {
        public BiometricsResult SetupVerification(BiometricTypes type)
        {
            // The fingerprint reader needs no setup; a missing reader is reported by its window.
            return type == BiometricTypes.FacialRecognition ? FaceSetup().SetupVerification() : BiometricsResult.OK;
        }

        public BiometricsResult SetupEnrollment(BiometricTypes type)
        {
            return type == BiometricTypes.FacialRecognition ? FaceSetup().SetupEnrollment() : BiometricsResult.OK;
        }

        public void ShowLogin(BiometricTypes type, string templateFilePath, Action<BiometricsResult> callback)
        {
            Window window = null;
            bool closing = false;
            Action<BiometricsResult> done = result =>
            {
                if (window != null && !closing)
                {
                    window.Close();
                }
                callback?.Invoke(result);
            };
            if (type == BiometricTypes.FacialRecognition)
            {
                window = new FacialRecognitionLoginWindow(templateFilePath, done);
            }
            else
            {
                window = new FingerprintLoginWindow(templateFilePath, done);
            }
            window.Closing += (s, e) => closing = true;
            window.ShowDialog();
        }

        public void ShowEnrollment(BiometricTypes type, Action<byte[], int> callback)
        {
            Window window = null;
            bool closing = false;
            Action<byte[], int> done = (template, quality) =>
            {
                if (window != null && !closing)
                {
                    window.Close();
                }
                callback?.Invoke(template, quality);
            };
            if (type == BiometricTypes.FacialRecognition)
            {
                window = new FacialRecognitionEnrollmentWindow(done);
            }
            else
            {
                window = new FingerprintEnrollmentWindow(done);
            }
            window.Closing += (s, e) => closing = true;
            window.ShowDialog();
        }

        private static IBiometricSetup FaceSetup()
        {
            return new FacialRecognitionSetup();
        }
    }
}
