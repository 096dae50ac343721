/*
 * Runs the admin login dialog, which authenticates a user by publishing a request on the
 * mediator's event aggregator and handling the result event that comes back. In Windows mode the
 * constructor sends the current Windows identity at once, with no user input. Otherwise the login
 * button sends the typed name and password, but only after the name matches an employee in the
 * mediator's list. OnUserAuthenticationResult runs on the UI thread and may set DialogResult, tell
 * the main window to abort startup, or switch the dialog into password-change mode so the next
 * login click also carries a new password. The result subscription is removed when the window
 * closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DranoRio;
using DranoRio.DisplayClasses;
using AtcDataContracts;
using Common.Resources;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class LoginWindow : Window, INotifyPropertyChanged
    {
        private readonly BusinessClasses.AdminMediator mMediator;
        private readonly MainWindow mMainWindow;
        private readonly BusinessClasses.AdminUpdater mAdminUpdater;
        /// <summary>
        /// Mode given by the caller; it decides whether the constructor logs in automatically and
        /// how a bad name or password is handled.
        /// </summary>
        private AuthenticationMode mAuthenticationMode;
        /// <summary>
        /// Set on ForcePasswordChange and cleared only after a later Authenticated result.
        /// </summary>
        private bool mResettingPassword;
        private String mTitleText;
        private bool mUserCancel;

        public LoginWindow(BusinessClasses.AdminMediator mediator, MainWindow mainWindow, AuthenticationMode mode)
        {
            mMediator = mediator;
            mMainWindow = mainWindow;
            mAuthenticationMode = mode;
            mAdminUpdater = mMediator.mAdminUpdater;

            InitializeComponent();
            TitleText = GUIStrings.LoginPrompt;
            DataContext = this;
            ShowInTaskbar = true;
            Closing += OnClosing;

            // The final true keeps a strong reference to this handler, so OnClosing must
            // unsubscribe. Subscribing before the Windows-mode publish below ensures the handler
            // is registered before any result is published.
            mMediator.BoxEventAggregator.GetEvent<BusinessClasses.UserAuthenticationResult>().Subscribe(OnUserAuthenticationResult, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);

            if (mAuthenticationMode == AuthenticationMode.WINDOWS)
            {
                // Login with this person's Windows credentials, without user interraction.
                var wi = System.Security.Principal.WindowsIdentity.GetCurrent();

                var user = new WcfUserAuthenticationData()
                {
                    Name = wi.Name,
                    Password = null,
                    NewPassword = null
                };

                mMediator.BoxEventAggregator.GetEvent<BusinessClasses.UserAuthenticationRequested>().Publish(user);
            }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public bool ResettingPassword
        {
            get { return mResettingPassword; }
            set
            {
                mResettingPassword = value;
                OnPropertyChanged("ResettingPassword");
            }
        }

        public String TitleText
        {
            get { return mTitleText; }
            set
            {
                mTitleText = value;
                OnPropertyChanged("TitleText");
            }
        }

        public bool UserCancel
        {
            get { return this.mUserCancel; }
            set
            {
                this.mUserCancel = value;
                OnPropertyChanged("UserCancel");
            }
        }


        /// <summary>
        /// Setting UserCancel before DialogResult lets the caller tell a cancel apart from a failed
        /// login, since both leave DialogResult false.
        /// </summary>
        private void BtnCancelClick(Object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserCancel = true;
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Unlike the ForcePasswordChange branch, this also clears the user name, so the user must
        /// type everything again.
        /// </summary>
        private void ClearUserInfoBoxes()
        {
            Password.Password = String.Empty;
            NewPassword.Password = String.Empty;
            NewPassword2.Password = String.Empty;
            UserName.Text = String.Empty;
        }

        private void BtnLoginClick(Object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // The match ignores case by lowering both sides and skips employees with a null
            // UserName. An unknown name never reaches the authentication request; the else branch
            // publishes a failure code straight back into OnUserAuthenticationResult instead.
            if (mMediator.EmployeesInSystemDisplay.Where(x=> x.UserName != null).Any(emp => emp.UserName.ToLower() == UserName.Text.ToLower()))
            {
                WcfUserAuthenticationData user;
                if (ResettingPassword)
                {
                    // A mismatch returns before anything is published, so the dialog stays open
                    // with its fields intact.
                    if (NewPassword.Password != NewPassword2.Password)
                    {
                        MessageBox.Show(GUIStrings.PasswordsDontMatch);
                        return;
                    }
                    user = new WcfUserAuthenticationData() { Name = UserName.Text, Password = Password.Password, NewPassword = NewPassword.Password };
                }
                else
                {
                    user = new WcfUserAuthenticationData() { Name = UserName.Text, Password = Password.Password, NewPassword = null };
                }
                mMediator.BoxEventAggregator.GetEvent<BusinessClasses.UserAuthenticationRequested>().Publish(user);
            }
            else
            {
                mMediator.BoxEventAggregator.GetEvent<BusinessClasses.UserAuthenticationResult>().Publish(UserAuthenticationResultCodes.AuthenticatedButNotInSystem);
            }
        }

        /// <summary>
        /// Assigning DialogResult closes a window shown with ShowDialog, so every branch that sets
        /// it ends the dialog. ForcePasswordChange and InvalidPassword leave it open for another
        /// try.
        /// </summary>
        private void OnUserAuthenticationResult(UserAuthenticationResultCodes result)
        {
            switch (result)
            {
                case UserAuthenticationResultCodes.NoAdminAccess:
                    Log.Write("Failed to log in due to user not having admin access in his profile.");
                    MessageBox.Show(GUIStrings.NoAdminAccess);
                    mMainWindow.AbortStartup = true;
                    DialogResult = false;
                    break;

                case UserAuthenticationResultCodes.AuthenticatedButNotInSystem:
                case UserAuthenticationResultCodes.BadNameOrPassword:
                    Log.Write("Failed to log in {0} for bad name or password.", UserName.Text);
                    // In Windows mode there are no fields to retry with, so the whole application
                    // startup is aborted.
                    if (mAuthenticationMode == AuthenticationMode.WINDOWS)
                    {
                        MessageBox.Show(GUIStrings.BadCurrentWindowsUser);
                        mMainWindow.AbortStartup = true;
                    }
                    else
                    {
                        ClearUserInfoBoxes();
                    }
                    DialogResult = false;
                    break;

                case UserAuthenticationResultCodes.EmployeeIsDeactivated:
                    Log.Write("Failed to log in {0} because he is deactivated.", UserName.Text);
                    ClearUserInfoBoxes();
                    DialogResult = false;
                    break;

                // The user name is kept, and ResettingPassword makes the next BtnLoginClick send
                // both the old and the new password.
                case UserAuthenticationResultCodes.ForcePasswordChange:
                    TitleText = GUIStrings.ChangePasswordPrompt;
                    ResettingPassword = true;
                    Password.Password = String.Empty;
                    NewPassword.Password = String.Empty;
                    NewPassword2.Password = String.Empty;                    
                    break;

                case UserAuthenticationResultCodes.InvalidPassword:
                    MessageBox.Show(GUIStrings.InvalidPassword);
                    break;

                case UserAuthenticationResultCodes.Authenticated:

                    EmployeeDisplay emp;
                    // This branch tests the mediator's system-wide mode, not the mode passed to
                    // this window.
                    if (mMediator.AuthenticationParams.SystemAuthenticationMode == AuthenticationMode.WINDOWS)
                    {
                        var wi = System.Security.Principal.WindowsIdentity.GetCurrent();
                        string[] domainAndName = Regex.Split(wi.Name, @"\\");
                        emp = mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp2 => emp2.UserName != null && emp2.UserName.Equals(domainAndName[1], StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        emp = mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp2 => emp2.UserName != null && emp2.UserName.Equals(UserName.Text, StringComparison.OrdinalIgnoreCase));
                    }
                    mMediator.EmployeeCurrentSet(emp);
                    DialogResult = true;
                    // After a successful password change, the new password is still in the
                    // NewPassword box because nothing cleared it. It is DES-encrypted into the
                    // employee record and sent to the service.
                    if (ResettingPassword)
                    {
                        ResettingPassword = false;
                        TitleText = GUIStrings.LoginPrompt;
                        emp.Password = Common.Encryption.DesEncrypt(NewPassword.Password);
                        mMediator.mAdminUpdater.UpdateEmployeeToService(emp.ToWcfWithRelationships(), false, emp.Id);
                    }
                    break;
                // Any unlisted code is logged with its value and treated as a failed login.
                default:
                    Log.Write("Failed to log in {0} because we received an invalid result code: {1}.", UserName.Text, result);
                    ClearUserInfoBoxes();
                    DialogResult = false;
                    break;
            }
        }

        /// <summary>
        /// Without this, the strongly held subscription would keep the closed window alive and keep
        /// handling later authentication results.
        /// </summary>
        private void OnClosing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<BusinessClasses.UserAuthenticationResult>().Unsubscribe(OnUserAuthenticationResult);
        }
    }
}
