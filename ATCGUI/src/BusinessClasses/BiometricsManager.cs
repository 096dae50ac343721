using DranoRio;
using AtcDataContracts;
using Common;
using Resources = Common.Resources;
using AlriTra.Common;
using System;
using System.IO;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Manager logic for biometrics logins
    /// 
    /// This includes checking for images and templates,
    /// communicating with the service and hardware for comparisons
    /// and retrieving results
    /// 
    /// </summary>
    public class BiometricsManager
    {
        public void Initialize()
        {
            try
            {
                mBiometricsGui = new BiometricsGui();
                mBiometricsGui.Initialize( false );         //false = normal login only, true = badge login only
            }
            catch (Exception exc)
            {
                Log.Write( exc );
                //catch any exception but allow initialization since we can still do badge only, don't prevent login all together
            }

            mInitialized = true;
        }

        public void BiometricLogin( Employee employee, Action<BiometricLoginResults> callback )
        {
            //called asynchronously, save current state
            mLoginResults = new BiometricLoginResults( employee );
            mLoginCallback = callback;

            //now begin the login process, check for facial recognition
            CheckForFacialRecognitionTry();
        }

        private void CheckForFacialRecognitionTry()
        {
            string facePath = FileConstants.GetEmployeeFacePath( mLoginResults.Employee.EmployeeId );
            bool availableFace = System.IO.File.Exists( facePath ) && mLoginResults.Employee.FaceTimeStamp != null;

            if (mBiometricsGui.FacialRecognitionAvailable && availableFace)
            {
                //try the facial recognition comparison
                mBiometricsGui.BiometricLogin( BiometricTypes.FacialRecognition, facePath, OnFacialRecognitionResult );
            }
            else
            {
                if (!availableFace)
                {
                    //no template, or time stamp in database so skip regardless
                    mLoginResults.FacialRecognitionResult = BiometricsResult.NotAvailable;
                }
                else
                {
                    //available on box, but camera not connected so show the unavailable status
                    mLoginResults.FacialRecognitionResult = mBiometricsGui.FacialRecognitionStatus;
                }

                //go check for fingerprint
                CheckForFingerprintTry();
            }
        }

        private void OnFacialRecognitionResult( BiometricsResult result )
        {
            //state machine
            mLoginResults.FacialRecognitionAttempted = true;
            mLoginResults.FacialRecognitionResult = result;

            if (result == BiometricsResult.Success)
            {
                mLoginResults.Success = true;
                mLoginCallback?.Invoke( mLoginResults );
            }
            else
            {
                CheckForFingerprintTry();
            }
        }

        private void CheckForFingerprintTry()
        {
            string fingerprint = FileConstants.GetEmployeeFingerprintPath( mLoginResults.Employee.EmployeeId );

            bool availableFingerprint = System.IO.File.Exists( fingerprint ) && mLoginResults.Employee.BiometricTimeStamp != null;

            if (mBiometricsGui.FingerprintScannerAvailable && availableFingerprint)
            {
                //try fingerprint
                mBiometricsGui.BiometricLogin( BiometricTypes.Fingerprint, fingerprint, OnFingerprintResult );
            }
            else
            {
                if (!availableFingerprint)
                {
                    //no template or timestamp on server so skip regardless
                    mLoginResults.FingerprintResult = BiometricsResult.NotAvailable;
                }
                else
                {
                    //available on box, but scanner is not connected so show the unavailble status
                    mLoginResults.FingerprintResult = mBiometricsGui.FingerprintStatus;
                }

                //so now that fingerprint is also not availble just return out as failure
                mLoginCallback?.Invoke( mLoginResults );
            }
        }

        private void OnFingerprintResult( BiometricsResult result )
        {
            //state machine basically
            mLoginResults.FingerprintAttempted = true;
            mLoginResults.FingerprintResult = result;

            if (result == BiometricsResult.Success)
            {
                mLoginResults.Success = true;
            }

            mLoginCallback?.Invoke( mLoginResults );
        }


        private bool mInitialized = false;
        private BiometricsGui mBiometricsGui = null;

        //final results to allow login
        private BiometricLoginResults mLoginResults = null;
        private Action<BiometricLoginResults> mLoginCallback = null;
    }


    /// <summary>
    /// final login results from the gui for facial/fingerprint
    /// this will be sent into the login gui to process
    /// </summary>
    public class BiometricLoginResults
    {
        public BiometricLoginResults( Employee employee )
        {
            Employee = employee;
            Success = false;
            FacialRecognitionAttempted = false;
            FingerprintAttempted = false;
        }


        public Employee Employee { get; private set; }

        public bool Success = false;

        public bool FacialRecognitionAttempted = false;
        public BiometricsResult FacialRecognitionResult = new BiometricsResult();

        public bool FingerprintAttempted = false;
        public BiometricsResult FingerprintResult = new BiometricsResult();

        public override string ToString()
        {
            return $"{Resources.GUIStrings.Login} {(Success == true ? Resources.GUIStrings.Success : Resources.GUIStrings.Failed)}\n{Resources.GUIStrings.FacialRecognition}: {FacialRecognitionResult.ToLocalizedString()}\n{Resources.GUIStrings.Fingerprint}: {FingerprintResult.ToLocalizedString()}";

        }
    }
}
