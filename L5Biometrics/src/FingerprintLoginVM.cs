/*
 * Drives a fingerprint login: a stored template is read from file and handed to a Futronic
 * verifier, whose events update the bound instructions, feedback image and error text. Completion
 * events are queued onto the application dispatcher. There a mismatch restarts verification, while
 * a hardware error or a match closes. An inactivity timer closes with failure if no scan finishes
 * within 15 seconds, and it restarts on each retry. Close reports one BiometricsResult to the
 * callback at most once, guarded by a lock and a flag.
 */
using System;
using System.Text;
using DranoRio;
using AlriTra.Common;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.Images;
using Neurotec.Licensing;
using System.Collections.Concurrent;
using Neurotec.Biometrics.Client;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using Futronic.SDKHelper;

namespace L5_Biometrics 
{
    public class FingerprintLoginVM : NotifyPropertyChangedBase
    {
        #region DLL imports

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates, which the garbage collector
        /// does not release.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        #endregion

        /// <summary>
        /// Seconds without a completed verification before the window is closed as failed.
        /// </summary>
        const int INACTIVITY_TIMEOUT_SECS = 15;

        /// <summary>
        /// Set once by Close under mLockObject. Later calls to Close see it and return without
        /// invoking the callback again.
        /// </summary>
        volatile bool mResponded = false;

        System.Windows.Threading.DispatcherTimer mCloseTimer = null;

        byte[] mTemplate = null;

        string mErrorMessage = "";

        /// <summary>
        /// These flags choose the result reported by Close: a missing template outranks a hardware
        /// error, which outranks a plain failure.
        /// </summary>
        bool mHardwareError = false;
        bool mNoTemplateError = false;
        bool mScanFailed = false;

        Futronic.SDKHelper.FutronicVerification mVerifier = null;

        Action<BiometricsResult> mCallback = null;

        string mUserInstructions = null;

        int mNumScanAttempts = 0;

        object mLockObject = new object();

        public FingerprintLoginVM(string templateFilename, Action<BiometricsResult> callback)
        {
            mCallback = callback;
            mTemplate = LoadFingerprintTemplate(templateFilename);

            CancelCommand = new SimpleCommand() {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x => Close(false)
            };

            // The timer starts even when no template is found. In that case the error message
            // stays up for 15 seconds, and the window then closes with NoTemplateAvailable.
            StartCloseTimer();

            try {
                if (mTemplate == null) {
                    Log.Write(AlriTra.Common.Log.Type.Warning, "No fingerprint template provided");
                    ScanFailed = true;
                    mNoTemplateError = true;
                    ErrorMessage = Common.Resources.GUIStrings.FingerprintNotOnFile;
                } else {
                    StartVerification();
                }
            } catch (Exception) {
                // If starting the verifier throws, the timer is stopped so it cannot later close a
                // view model whose construction failed, and the exception goes on to the caller.
                StopCloseTimer();
                throw;
            }
        }

        public string UserInstructions
        {
            get { return mUserInstructions; }
            set {
                mUserInstructions = value;
                OnPropertyChanged("UserInstructions");
            }
        }

        public string ErrorMessage
        {
            get { return mErrorMessage; }
            set {
                mErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        void Close(bool success)
        {
            // The check and the set happen together under the lock, so a timer tick and a
            // verification result arriving close together still produce only one callback.
            lock (mLockObject) {
                if (mResponded) {
                    Log.Write(Log.Type.Warning, "Double close narrowly averted");
                    return;
                }

                mResponded = true;
            }

            // Failed is the fallback if cleanup throws, and the finally block still reports it.
            BiometricsResult result = BiometricsResult.Failed;

            try {
                Log.Write("Closing window, result {0} after {1} scan attempts", success, mNumScanAttempts);

                StopCloseTimer();
                VerifierDispose();

                // Example: with mNoTemplateError true, even Close(true) reports
                // NoTemplateAvailable. With only mHardwareError true, Close(false) reports
                // HardwareError rather than Failed.
                if (mNoTemplateError) {
                    result = BiometricsResult.NoTemplateAvailable;
                } else if (mHardwareError) {
                    result = BiometricsResult.HardwareError;
                } else if (!success) {
                    result = BiometricsResult.Failed;
                } else {
                    result = BiometricsResult.Success;
                }
            } catch (Exception ex) {
                Log.Write(ex);
            } finally {
                // The callback runs even if cleanup threw, so every call that gets past the guard
                // delivers a result.
                mCallback?.Invoke(result);
            }
        }

        void StartCloseTimer()
        {
            // The timer is created lazily, and it is created again after StopCloseTimer has set it
            // to null.
            if (mCloseTimer == null) {
                mCloseTimer = new System.Windows.Threading.DispatcherTimer();
                mCloseTimer.Interval = TimeSpan.FromSeconds(INACTIVITY_TIMEOUT_SECS);
                mCloseTimer.Tick += OnCloseTimerElapsed;
            }

            // Stop then Start restarts the countdown, so each call grants a full 15 seconds from
            // now.
            mCloseTimer.Stop();
            mCloseTimer.Start();
        }

        void StopCloseTimer()
        {
            if (mCloseTimer != null) {
                mCloseTimer.Stop();
                // Unhooking the handler and dropping the timer means a stopped timer cannot tick
                // into Close later.
                mCloseTimer.Tick -= OnCloseTimerElapsed;
                mCloseTimer = null;
            }
        }

        void OnCloseTimerElapsed(object sender, EventArgs e)
        {
            Log.Write(Log.Type.Warning, "Time elapsed, closing");

            Close(false);
        }

        public bool ScanFailed
        {
            get { return mScanFailed; }
            set { mScanFailed = value; OnPropertyChanged("ScanFailed"); }
        }

        /// <summary>
        /// Has no notifying setter, so OnFpUpdateScreenImage raises the change itself after
        /// assigning it.
        /// </summary>
        public System.Windows.Media.ImageSource FeedbackImage { get; protected set; }

        public System.Windows.Input.ICommand CancelCommand { get; protected set; }

        void StartVerification()
        {
            // Any previous verifier is released first, because a retry after a mismatch calls this
            // method while the old verifier still exists.
            VerifierDispose();

            mVerifier = new Futronic.SDKHelper.FutronicVerification(mTemplate);
            mVerifier.FakeDetection = false;
            mVerifier.FFDControl = true;
            mVerifier.FARN = 245;
            mVerifier.Version = VersionCompatible.ftr_version_compatible;
            mVerifier.FastMode = false;
            // VerifierDispose detaches these same four handlers before disposing the verifier.
            mVerifier.OnPutOn += OnFpPutOnRequested;
            mVerifier.OnTakeOff += OnFpTakeOffRequested;
            mVerifier.UpdateScreenImage += OnFpUpdateScreenImage;
            mVerifier.OnVerificationComplete += OnFpVerificationComplete;
            mVerifier.Verification();
        }

        void VerifierDispose()
        {
            if (mVerifier != null) {
                mVerifier.OnPutOn -= OnFpPutOnRequested;
                mVerifier.OnTakeOff -= OnFpTakeOffRequested;
                mVerifier.UpdateScreenImage -= OnFpUpdateScreenImage;
                mVerifier.OnVerificationComplete -= OnFpVerificationComplete;
                mVerifier.Dispose();
                mVerifier = null;
            }
        }

        void OnFpVerificationComplete(bool bSuccess, int nResult, bool bVerificationSuccess)
        {
            // The result is handled on the dispatcher, so the timer, Close and the bound
            // properties are used from the UI thread.
            RunWithDispatcher(() => {
                mNumScanAttempts++;
                // bVerificationSuccess only counts when bSuccess is true. Otherwise nResult holds
                // the SDK error code shown to the user.
                if (bSuccess) {
                    // This is a hardware functionality success; not indicative of scan match
                    mHardwareError = false;
                    ScanFailed = !bVerificationSuccess;
                } else {
                    mHardwareError = true;
                    Log.Write(Log.Type.Error, "Error {0}: {1}", nResult, FutronicSdkBase.SdkRetCode2Message(nResult));
                    ScanFailed = true;
                    ErrorMessage = string.Format("{0} {1}", Common.Resources.GUIStrings.Error, FutronicSdkBase.SdkRetCode2Message(nResult));
                }

                if (ScanFailed) {
                    // A clean mismatch resets the timeout and starts a new verification. The user
                    // can keep retrying until a match, a hardware error, Cancel, or 15 seconds
                    // without a result.
                    if (mHardwareError == false) {
                        Log.Write("Fingerprint scan did not match");
                        ErrorMessage = Common.Resources.GUIStrings.FingerprintDidNotMatch;
                        StartCloseTimer();
                        StartVerification();
                    } else {
                        Close(false);
                    }
                } else {
                    Log.Write("Fingerprint match");
                    ErrorMessage = "";
                    ScanFailed = false;
                    Close(true);
                }
            });
        }

        void RunWithDispatcher(Action action)
        {
            // BeginInvoke queues the action and returns at once, so the caller does not wait for
            // it to run.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }

        void OnFpUpdateScreenImage(System.Drawing.Bitmap Bitmap)
        {
            RunWithDispatcher(() => {
                if (Bitmap == null) {
                    FeedbackImage = null;
                } else {
                    // The using block disposes the Bitmap received from the verifier once it has
                    // been copied into a WPF BitmapSource.
                    using (Bitmap bitmap = Bitmap) {
                        IntPtr hBitmap = bitmap.GetHbitmap();
                        try {
                            FeedbackImage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        } finally {
                            // The HBITMAP is deleted in finally, so the GDI handle is freed even
                            // if the conversion throws.
                            DeleteObject(hBitmap);
                        }
                    }
                }

                OnPropertyChanged("FeedbackImage");
            });
        }

        void OnFpPutOnRequested(FTR_PROGRESS Progress)
        {
            UserInstructions = Common.Resources.GUIStrings.FingerprintPutOn;
        }

        void OnFpTakeOffRequested(FTR_PROGRESS Progress)
        {
            UserInstructions = Common.Resources.GUIStrings.FingerprintTakeOff;
        }

        /// <summary>
        /// Reads a file laid out as a 2-byte big-endian length, that many version bytes, a 16-byte
        /// checksum, a second 2-byte big-endian length and then the template bytes, and returns
        /// only the template. A missing file, a short read or any exception yields null, which the
        /// constructor treats as no template on file.
        /// </summary>
        byte[] LoadFingerprintTemplate(string filePath)
        {
            try {
                if (File.Exists(filePath)) {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open)) {
                        UTF8Encoding utf8Encoding = new UTF8Encoding();
                        byte[] buffer = null;

                        if (fileStream.Length < 2)
                            throw new ArgumentException(string.Format("Bad file {0}", fileStream.Name));
                        // Example: leading bytes 0x01 0x2C give a length of (1 << 8) | 44 = 300.
                        int Length = (fileStream.ReadByte() << 8) | fileStream.ReadByte();
                        buffer = new byte[Length];

                        if (fileStream.Read(buffer, 0, Length) != Length)
                            throw new ArgumentException(string.Format("Bad file {0}", fileStream.Name));

                        string Version = utf8Encoding.GetString(buffer);

                        byte[] checksumBytes = new byte[16];
                        if (fileStream.Read(checksumBytes, 0, 16) != 16)
                            throw new ArgumentException(string.Format("Bad file {0}", fileStream.Name));

                        // Checks that two bytes remain before the second length is read, as the
                        // earlier check did for the first length.
                        if (fileStream.Length - fileStream.Position < 2)
                            throw new ArgumentException(string.Format("Bad file {0}", fileStream.Name));

                        Length = (fileStream.ReadByte() << 8) | fileStream.ReadByte();
                        byte[] templateBytes = new byte[Length];
                        if (fileStream.Read(templateBytes, 0, Length) != Length)
                            throw new ArgumentException(string.Format("Bad file {0}", fileStream.Name));

                        return templateBytes;
                    }
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }

            // Reached when the file does not exist, which is not logged, or after a logged
            // exception.
            return null;
        }
    }
}
