/*
 * Enrolls a fingerprint with a Futronic scanner as soon as the view model is constructed, then
 * returns the template and its quality through the callback. StartEnrollment configures a
 * FutronicEnrollment and subscribes to its events. The SDK then calls back for put-on and take-off
 * prompts, preview images and completion. Completion, preview and disposal work go to the WPF
 * dispatcher through BeginInvoke, so that work runs later on the UI thread. Close reports either
 * the wrapped template or null and 0.
 */
using Futronic.SDKHelper;
using System;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AlriTra.Common;

namespace L5_Biometrics
{
    public class FingerprintEnrollmentVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates for each preview image.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        private Action<byte[], int> mCallback;
        private FutronicEnrollment mEnroller;
        private string mUserInstructions;
        private byte[] mEnrollmentTemplate;
        /// <summary>
        /// Set by Close so a caller can avoid closing a second time.
        /// </summary>
        public bool IsClosed { get; private set; } = false;
        
        /// <summary>
        /// Used as MaxModels and as the total shown in the scan prompts, as in "(2/6)".
        /// </summary>
        int mTotalScans = 6;
        /// <summary>
        /// Goes up on each put-on request, so it counts finger placements, not finished scans.
        /// </summary>
        int mCurrentScan = 0;
        
        public ICommand CancelCommand { get; protected set; }

        private string mErrorMessage = "";

        public FingerprintEnrollmentVM(Action<byte[], int> callback)
        {
            mCallback = callback;

            CancelCommand = new DranoRio.SimpleCommand
            {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x => Close(false)
            };

            // Enrollment starts in the constructor, so the scanner is active as soon as the view
            // model exists.
            StartEnrollment();
        }


        public string UserInstructions
        {
            get => mUserInstructions;
            set
            {
                mUserInstructions = value;
                OnPropertyChanged("UserInstructions");
            }
        }
        public string ErrorMessage
        {
            get => mErrorMessage;
            set
            {
                mErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public ImageSource FingerPrintImage { get; private set; }
        public int Quality { get; private set; }

        /// <summary>
        /// EnrollerDispose only queues the disposal, so the callback runs before the enroller is
        /// actually disposed.
        /// </summary>
        public void Close(bool success)
        {
            IsClosed = true;

            EnrollerDispose();

            if (success)
            {
                mCallback?.Invoke(mEnrollmentTemplate, Quality);
            }
            else
            {
                mCallback?.Invoke(null, 0);
            }
        }

        private void StartEnrollment()
        {
            // Release any previous enrollment
            EnrollerDispose();
            
            // Reset the number of times the fingerprint will be scanned for this enrollment
            mTotalScans = 6;
            mCurrentScan = 0;

            // Create a new enrollment and register callbacks
            mEnroller = new FutronicEnrollment();

            mEnroller.FakeDetection = false;
            mEnroller.FFDControl = true;
            mEnroller.FARN = 245;
            mEnroller.Version = VersionCompatible.ftr_version_compatible;
            mEnroller.FastMode = false;
            mEnroller.MIOTControlOff = false;

            // One model per expected placement, which keeps this value in step with the prompt
            // counter.
            mEnroller.MaxModels = mTotalScans;
            mEnroller.OnPutOn += OnFpPutOnRequested;
            mEnroller.OnTakeOff += OnFpTakeOffRequested;
            mEnroller.UpdateScreenImage += OnFpUpdateScreenImage;
            mEnroller.OnEnrollmentComplete += OnFpEnrollmentComplete;

            // Results arrive only through the handlers attached above, so they must be attached
            // before this call.
            mEnroller.Enrollment();
        }

        // Bytes 19 and 20 hold the length of the template data
        private void OnFpEnrollmentComplete(bool bSuccess, int nResult)
        {
            // The body runs through the dispatcher, so the property changes and Close happen on
            // the UI thread.
            RunWithDispatcher(() =>
            {
                if (bSuccess)
                {                    
                    // The buffer is length + 21 bytes: three header bytes, zeros up to index 18, a
                    // big-endian two-byte length at 19 and 20, and the template from index 21. For
                    // a 300-byte template the buffer is 321 bytes, byte 19 is 1 and byte 20 is 44.
                    // Only the low 16 bits of the length are stored.
                    int length = mEnroller.Template.Length;

                    // Set up the enrollment template
                    mEnrollmentTemplate = new byte[length + 16 + 2 + 1 + 2];
                    mEnrollmentTemplate[0] = 0;
                    mEnrollmentTemplate[1] = 1;
                    mEnrollmentTemplate[2] = (byte)'a';

                    mEnrollmentTemplate[0x13] = (byte)((length >> 8) & 0xFF);
                    mEnrollmentTemplate[0x14] = (byte)(length & 0xFF);
                    Array.Copy(mEnroller.Template, 0, mEnrollmentTemplate, 21, length);

                    // The SDK quality is cast to int for the callback.
                    Quality = (int)mEnroller.Quality;

                    Log.Write("Enrollment complete, quality {0}", mEnroller.Quality);
                    Close(true);
                }
                else
                {
                    // On failure only the message is shown, and no new enrollment is started here.
                    Log.Write(Log.Type.ERROR, "{0}: {1}", nResult, FutronicSdkBase.SdkRetCode2Message(nResult));

                    ErrorMessage = FutronicSdkBase.SdkRetCode2Message(nResult);
                }
            });
        }

        /// <summary>
        /// Unhooks every handler before disposing, so later SDK events don't reach this object. The
        /// work is queued, so mEnroller stays set until the dispatcher runs it.
        /// </summary>
        private void EnrollerDispose()
        {
            if (mEnroller != null)
            {                
                RunWithDispatcher(() =>
                {
                    mEnroller.OnPutOn -= OnFpPutOnRequested;
                    mEnroller.OnTakeOff -= OnFpTakeOffRequested;
                    mEnroller.UpdateScreenImage -= OnFpUpdateScreenImage;
                    mEnroller.OnEnrollmentComplete -= OnFpEnrollmentComplete;

                    mEnroller.Dispose();
                    mEnroller = null;
                });
            }
        }

        /// <summary>
        /// BeginInvoke returns at once without waiting, and Application.Current must exist when
        /// this is called.
        /// </summary>
        private void RunWithDispatcher(Action action)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
                
        /// <summary>
        /// A null bitmap clears the preview. Otherwise the SDK bitmap is disposed after conversion,
        /// and the HBITMAP is freed in finally even if the conversion throws.
        /// </summary>
        private void OnFpUpdateScreenImage(System.Drawing.Bitmap Bitmap)
        {
            RunWithDispatcher(() =>
            {
                if (Bitmap == null)
                {
                    FingerPrintImage = null;
                }
                else
                {
                    using (Bitmap)
                    {
                        IntPtr hBitmap = Bitmap.GetHbitmap();
                        try
                        {
                            FingerPrintImage = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());                            
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }
                }
                // FingerPrintImage has a private auto setter that raises no notification, so the
                // change is announced here.
                OnPropertyChanged("FingerPrintImage");
            });
        }

        /// <summary>
        /// The counter advances before the prompt, so the first prompt reads "(1/6)".
        /// </summary>
        private void OnFpPutOnRequested(FTR_PROGRESS Progress)
        {
            mCurrentScan++;            
            UserInstructions = $"({mCurrentScan}/{mTotalScans}) {Common.Resources.GUIStrings.FingerprintPutOn}";
        }

        /// <summary>
        /// Reuses the count of the placement just made, so the take-off after the first placement
        /// also reads "(1/6)".
        /// </summary>
        private void OnFpTakeOffRequested(FTR_PROGRESS Progress)
        {
            UserInstructions = $"({mCurrentScan}/{mTotalScans}) {Common.Resources.GUIStrings.FingerprintTakeOff}";
        }
    }    
}
