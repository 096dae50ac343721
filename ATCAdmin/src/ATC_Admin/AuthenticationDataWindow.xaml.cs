/*
 * A login dialog that checks the typed user name and password and, on success, exposes them as
 * AuthenticationDataEntry with DialogResult true. The caller sets AuthenticationMode before
 * showing it, and after it closes reads DialogResult and AuthenticationDataEntry.
 */
using System.ComponentModel;
using System.Security;
using System.Windows;
using Common.Resources;
using AtcDataContracts;
using ATC_Admin.BusinessClasses;
using DranoRio;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class AuthenticationDataWindow : INotifyPropertyChanged
    {
        private readonly AdminMediator mMediator;

        public AuthenticationDataWindow(AdminMediator mediator)
        {
            mMediator = mediator;
            InitializeComponent();

            // The confirmation label and box resolve their bindings against the mediator instead
            // of this window.
            Password2Label.DataContext = mMediator;
            Password2.DataContext = mMediator;
        }

        /// <summary>
        /// The ATC value switches off the required-field check in the login handler.
        /// </summary>
        public AuthenticationMode AuthenticationMode { get; set; }

        public WcfUserAuthenticationData AuthenticationDataEntry { get; set; }

        private void BtnLoginClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // Outside ATC mode both name and password are required; in ATC
            // mode empty fields pass through.
            if (AuthenticationMode != AuthenticationMode.ATC)
            {
                if (string.IsNullOrEmpty(UserNameBox.Text) || string.IsNullOrEmpty(Password.Password))
                {
                    MessageBox.Show(GUIStrings.UserNameRequired);
                    // A false DialogResult closes a modal dialog, so a missing field ends the
                    // dialog instead of letting the user retry.
                    DialogResult = false;
                    return;
                }
            }

            // The match is checked only while the confirmation box is visible; DialogResult stays
            // unset here, so the window remains open for correction.
            if ((Password2.Visibility == Visibility.Visible) && (Password2.Password != Password.Password))
            {
                MessageBox.Show(GUIStrings.PasswordsDontMatch);
                return;
            }

            // In ATC mode, Name and Password may be empty strings here.
            AuthenticationDataEntry = new WcfUserAuthenticationData
            {
                Name = UserNameBox.Text,
                Password = Password.Password,
            };

            DialogResult = true;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // Cleared so the caller sees null after a cancel.
            AuthenticationDataEntry = null;
            DialogResult = false;
            Close();
        }

        #region INotifyPropertyChanged events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
