/*
 * Checks the Neurotec face licences before a verification or enrollment starts, mapping success to
 * OK and any missing component to MissingComponents. Verification needs both extraction and
 * matching; enrollment needs extraction only.
 */
using AlriTra.Common;
using Neurotec.Licensing;
using System;

namespace L5_Biometrics
{
    public class FacialRecognitionSetup : IBiometricSetup
    {
        public BiometricsResult SetupVerification()
        {
            if (AcquireLicense("Biometrics.FaceExtraction,Biometrics.FaceMatching"))
            {
                return BiometricsResult.OK;
            }
            else
            {
                return BiometricsResult.MissingComponents;
            }
        }

        public BiometricsResult SetupEnrollment()
        {
            if (AcquireLicense("Biometrics.FaceExtraction"))
            {
                return BiometricsResult.OK;
            }
            else
            {
                return BiometricsResult.MissingComponents;
            }
        }

        /// <summary>
        /// Every component is requested and checked even after one fails, so each missing one is
        /// logged. An empty or comma-only list yields no components and returns true.
        /// </summary>
        private bool AcquireLicense(string components)
        {
            bool result = true;

            Log.Write("Acquiring facial recognition licenses");
            string[] comps = components.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string comp in comps)
            {
                NLicense.ObtainComponents("/local", 5000, comp);
                if (!NLicense.IsComponentActivated(comp))
                {
                    result = false;
                    Log.Write($"could not acquire license for {comp}");
                }
            }
            Log.Write($"license result {result}");
            return result;
        }
    }
}
