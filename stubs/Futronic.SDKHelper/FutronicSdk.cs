// Stands in for the Futronic fingerprint SDK helper (Futronic.SDKHelper) and its USB fingerprint
// reader. No reader is connected to this machine: every enrolment or verification that is started
// ends, on a worker thread as the SDK's callbacks do, with the "device not connected" result
// through the operation's completion event. Only the members the fingerprint windows (013) use.
using System;
using System.Drawing;
using System.Threading;

namespace Futronic.SDKHelper
{
    public enum VersionCompatible
    {
        ftr_version_compatible
    }

    /// <summary>
    /// Progress of the scan in hand, passed with put-on/take-off requests.
    /// </summary>
    public class FTR_PROGRESS
    {
    }

    public delegate void OnPutOnHandler(FTR_PROGRESS Progress);

    public delegate void OnTakeOffHandler(FTR_PROGRESS Progress);

    public delegate void UpdateScreenImageHandler(Bitmap Bitmap);

    public delegate void OnEnrollmentCompleteHandler(bool bSuccess, int nResult);

    public delegate void OnVerificationCompleteHandler(bool bSuccess, int nResult, bool bVerificationSuccess);

    public abstract class FutronicSdkBase : IDisposable
    {
        private const int RetCodeDeviceNotConnected = 1;

        private volatile bool mDisposed;

        public event OnPutOnHandler OnPutOn;
        public event OnTakeOffHandler OnTakeOff;
        public event UpdateScreenImageHandler UpdateScreenImage;

        public bool FakeDetection { get; set; }
        public bool FFDControl { get; set; }
        public int FARN { get; set; }
        public VersionCompatible Version { get; set; }
        public bool FastMode { get; set; }

        public static string SdkRetCode2Message(int nRetCode)
        {
            switch (nRetCode)
            {
                case RetCodeDeviceNotConnected:
                    return "The fingerprint device is not connected.";
                default:
                    return $"Unknown result code {nRetCode}.";
            }
        }

        /// <summary>
        /// Runs an operation on a worker thread. With no reader connected it ends at once with the
        /// device-not-connected code, unless the operation was disposed first.
        /// </summary>
        protected void StartOperation(Action<int> complete)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                if (!mDisposed)
                {
                    complete(RetCodeDeviceNotConnected);
                }
            });
        }

        public void Dispose()
        {
            mDisposed = true;
        }
    }

    public class FutronicEnrollment : FutronicSdkBase
    {
        public event OnEnrollmentCompleteHandler OnEnrollmentComplete;

        public bool MIOTControlOff { get; set; }
        public int MaxModels { get; set; }

        /// <summary>
        /// The enrolled template; set only by a successful enrolment.
        /// </summary>
        public byte[] Template { get; private set; }

        public int Quality { get; private set; }

        public void Enrollment()
        {
            StartOperation(result => OnEnrollmentComplete?.Invoke(false, result));
        }
    }

    public class FutronicVerification : FutronicSdkBase
    {
        private readonly byte[] mBaseTemplate;

        public FutronicVerification(byte[] baseTemplate)
        {
            mBaseTemplate = baseTemplate;
        }

        public event OnVerificationCompleteHandler OnVerificationComplete;

        public void Verification()
        {
            StartOperation(result => OnVerificationComplete?.Invoke(false, result, false));
        }
    }
}
