/*
 * Gates a service screen behind a keypad-entered password, with an optional lockout that is stored
 * in the database after repeated failures. Digit buttons build up the text in passwordBox1. Enter
 * encrypts it with Encryption.DesEncrypt and compares the result with mMediator.ServiceMenuAccess.
 * A match publishes MediatorServicePasswordValid and hides the window. A miss increments a
 * ServiceAccessBadAttempts parameter row, and reaching the allowed count stores an expiry time,
 * disables entry and starts a one-shot timer that re-enables it. The constructor re-reads that
 * stored expiry, and a CancelServiceAccessLockout event can end a lockout early.
 */
using System;
using System.Linq;
using ATCGUI.BusinessClasses;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AlriTra.Common;
using System.Timers;
using Common;
using Microsoft.Practices.Composite.Presentation.Events;


namespace ATCGUI
{
    public partial class ServicePasswordWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the stored password, lockout settings, database connection, logging and the
        /// event aggregator this window uses.
        /// </summary>
        private MediatorGUI mMediator;
        /// <summary>
        /// Starts true; it becomes false only when a lockout is applied by HandleFailedAttempt or
        /// CheckIfLockedOut.
        /// </summary>
        private bool mEnableEntryAttempts = true;
        private string mWindowTitle = Common.Resources.GUIStrings.EnterServiceScreenPassword;
       
        public ServicePasswordWindow(MediatorGUI mediator)
        {          
            mMediator = mediator;

            InitializeComponent();

            // The window is its own binding source, so EnableEntryAttempts and WindowTitle can be
            // bound from its own markup.
            this.DataContext = this;


            // Handled on the UI thread, and the aggregator keeps a strong reference to this
            // handler, so the subscription lasts as long as the aggregator holds it.
            mMediator.BoxEventAggregator.GetEvent<CancelServiceAccessLockout>().Subscribe(OnCancelLockout, ThreadOption.UIThread, true);

            // Runs after InitializeComponent so that a lockout already stored from earlier
            // failures takes effect as soon as the window is built.
            CheckIfLockedOut();

        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool EnableEntryAttempts
        {
            get
            {
                return mEnableEntryAttempts;
            }
            set
            {
                mEnableEntryAttempts = value;
                OnPropertyChanged("EnableEntryAttempts");
            }
        }

        public string WindowTitle
        {
            get
            {
                return mWindowTitle;
            }

            set
            {
                mWindowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        private void OnEnterClick(object sender, RoutedEventArgs e)
        {
            // Only the encrypted form of the typed digits is compared with the mediator's stored
            // value.
            if (Encryption.DesEncrypt(passwordBox1.Password) == mMediator.ServiceMenuAccess)
            {
                mMediator.CreateLogEvent(DranoRio.LogActions.ServicePassword, null);
                WindowTitle = Common.Resources.GUIStrings.EnterServiceScreenPassword;
                // The payload is an empty object; subscribers get only the notice that the
                // password was accepted.
                mMediator.BoxEventAggregator.GetEvent<MediatorServicePasswordValid>().Publish(new object());
                // The window is collapsed rather than closed, so this instance can be shown again.
                this.Visibility = System.Windows.Visibility.Collapsed;
                mMediator.ResetServiceAccessBadAttemptsCounter();
            }
            else
            {
                HandleFailedAttempt();
            }
            // Runs on both outcomes, so every attempt starts from an empty box.
            passwordBox1.Clear();
        }

        /// <summary>
        /// Does nothing if the expiry is not in the future. For example, an expiry five minutes
        /// ahead gives a 300000 ms interval. AutoReset false makes the timer fire once.
        /// </summary>
        private void StartLockOutExpirationTimer(DateTime lockOutExpirationTime)
        {
            DateTime now = DateTime.UtcNow;

            if (lockOutExpirationTime > now)
            {
                mLockOutTimer = new System.Timers.Timer((lockOutExpirationTime - now).TotalMilliseconds);
                mLockOutTimer.AutoReset = false;
                mLockOutTimer.Elapsed += new ElapsedEventHandler(mLockOutTimer_Elapsed);
                mLockOutTimer.Start();
            }
        }

        /// <summary>
        /// Also called directly by OnCancelLockout with a null event argument; it reads neither
        /// parameter. It ends the lockout, then detaches, disposes and clears the timer.
        /// </summary>
        void mLockOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            EnableEntryAttempts = true;
            WindowTitle = Common.Resources.GUIStrings.EnterServiceScreenPassword;
            mLockOutTimer.Stop();
            mLockOutTimer.Elapsed -= new ElapsedEventHandler(mLockOutTimer_Elapsed);
            mLockOutTimer.Dispose();
            mLockOutTimer = null;

        }

        private Timer mLockOutTimer;
      
        /// <summary>
        /// Logs the failure and shows the invalid-password title before any database work, so both
        /// happen even if that work throws.
        /// </summary>
        private void HandleFailedAttempt()
        {
            mMediator.CreateLogEvent(DranoRio.LogActions.ServicePasswordFailed, null);
                        
            WindowTitle = Common.Resources.GUIStrings.InvalidServicePassword;

            try
            {
                if (mMediator.ServiceLockoutEnabled)
                {
                    // A fresh context is opened for each failure; the running count lives in the
                    // Parameters row with this name.
                    using (AtcBoxEntities entities = new AtcBoxEntities(mMediator.DbConnection))
                    {

                        string paramName = BoxParameterNames.ServiceAccessBadAttempts.ToString();
                       

                        var lockOutParam = entities.Parameters.Where(p => p.Name == paramName).FirstOrDefault();

                        // A missing row is created with a count of 0, and the increment below
                        // makes it 1.
                        if (lockOutParam == null)
                        {
                            //need to add it with a value of 1
                            lockOutParam = new Parameter()
                            {
                                Name = paramName,
                                ValueLong = 0,
                                ValueDateTime = null,
                                ValueBoolean = null,
                                ValueDouble = null,
                                ValueText = null
                            };

                            entities.Parameters.AddObject(lockOutParam);
                        }

                        // A null count is treated as 0.
                        if (lockOutParam.ValueLong == null)
                        {
                            lockOutParam.ValueLong = 0;
                        }

                        lockOutParam.ValueLong++;

                        // With 3 allowed attempts, failures one and two only save counts of 1 and
                        // 2. The third reaches 3, resets the count to 0, stores the expiry and
                        // disables entry.
                        if (lockOutParam.ValueLong >= mMediator.ServiceLockoutAllowedAttempts)
                        {
                            // With a zero or negative duration, a warning is logged and the count
                            // is not reset, so it keeps growing with each further failure.
                            if (mMediator.ServiceLockoutDurationMinutes > 0)
                            {
                                lockOutParam.ValueLong = 0;

                                DateTime lockOutExpirationTime = DateTime.UtcNow + TimeSpan.FromMinutes(mMediator.ServiceLockoutDurationMinutes);

                                lockOutParam.ValueDateTime = lockOutExpirationTime;

                                EnableEntryAttempts = false;

                                StartLockOutExpirationTimer(lockOutExpirationTime);
                            }
                            else
                            {
                                Log.Write(Log.Type.WARNING, "Service lockout duration was not greater than 0, not locking it out");
                            }
                        }

                        // Saves the new count, and the expiry when one was set, in one call.
                        entities.SaveChanges();
                    }
                }
                else
                {
                    // With lockout turned off, no count is kept and entry stays enabled.
                    EnableEntryAttempts = true;
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed : {0}", e);
                // Any failure during the database work re-enables entry, so the keypad is not left
                // disabled by an error.
                EnableEntryAttempts = true;
            }
        }

        /// <summary>
        /// Applies a lockout only when the stored expiry is still in the future. Otherwise
        /// EnableEntryAttempts keeps its current value.
        /// </summary>
        private void CheckIfLockedOut()
        {
            if (!mMediator.ServiceLockoutEnabled)
            {
                //Always allow entry attempts.
                EnableEntryAttempts = true;

                return;
            }

            using (AtcBoxEntities entities = new AtcBoxEntities(mMediator.DbConnection))
            {
                string paramName = BoxParameterNames.ServiceAccessBadAttempts.ToString();

                var lockOutParam = entities.Parameters.Where(p => p.Name == paramName).FirstOrDefault();

                if (lockOutParam == null)
                {
                    EnableEntryAttempts = true;

                    return;
                }

                if (lockOutParam.ValueDateTime == null)
                {
                    EnableEntryAttempts = true;

                    return;
                }

                if (lockOutParam.ValueDateTime > DateTime.UtcNow)
                {
                    EnableEntryAttempts = false;

                    // ValueDateTime was checked for null above, so the timer gets the stored
                    // expiry here.
                    StartLockOutExpirationTimer(lockOutParam.ValueDateTime ?? DateTime.UtcNow + TimeSpan.FromMinutes(1)); //default to this for backwards compatibility
                }
            }
        }

        /// <summary>
        /// Ends a lockout early by running the timer's elapsed handler. The expiry stored in the
        /// database is left as it is.
        /// </summary>
        private void OnCancelLockout(object obj)
        {
            if (EnableEntryAttempts == false)
            {
                //Ok to try again....
                try
                {
                    mLockOutTimer_Elapsed(this, null);
                }
                catch (Exception e)
                {
                    // An error while ending the lockout is only logged, so the publisher of the
                    // cancel event is not affected.
                    Log.Write(Log.Type.ERROR, "Failed to release lock out : {0}", e);
                }
            }
        }


        /// <summary>
        /// Each digit button appends one character; these handlers and Clear are the only code here
        /// that changes the password text.
        /// </summary>
        private void On9Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "9";
        }

        private void On8Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "8";
        }

        private void On7Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "7";
        }

        private void On6Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "6";
        }

        private void On5Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "5";
        }

        private void On4Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "4";
        }

        private void On3Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "3";
        }

        private void On2Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "2";
        }

        private void On1Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "1";
        }

        private void On0Click(object sender, RoutedEventArgs e)
        {
            passwordBox1.Password += "0";
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            // Empties the box without counting as an attempt.
            passwordBox1.Clear();
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local before invoking it, so a handler removed between the null
        /// check and the call is not invoked as null.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Gives the password box keyboard focus when the window loads, so typed keys go to it
            // as well as keypad presses.
            Keyboard.Focus(passwordBox1);
        }

        /// <summary>
        /// Any mouse press on the window counts as activity for the automatic logoff.
        /// </summary>
        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Reset the mouse timer so user cannot idle online too long
      
            LogoutMonitor.ResetAutoLogoffTimer();                  
        }

        /// <summary>
        /// Hides the window without checking the password, publishing, or changing the stored
        /// attempt count.
        /// </summary>
        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
        }




        
    }
}
