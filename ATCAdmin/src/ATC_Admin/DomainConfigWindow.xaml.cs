/*
 * A dialog that edits the domain list of an AuthenticationParameters object supplied by the
 * caller. Adds and deletes change that object in place and set its IsChanged flag, so the caller
 * inspects the same instance after the dialog closes. BeenClosed records that closing has begun,
 * which lets the owner tell whether calling AtcClose still makes sense.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Resources;
using ATC_Admin.BusinessClasses;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class DomainConfigWindow : Window, INotifyPropertyChanged
    {
        private readonly AdminMediator mMediator;

        private readonly AuthenticationParameters mAuthenticationData;

        /// <summary>
        /// Set by OnClosing and never reset.
        /// </summary>
        private bool mBeenClosed;

        public bool BeenClosed
        {
            get { return mBeenClosed; }
        }

        public DomainConfigWindow(AdminMediator mediator, AuthenticationParameters data)
        {
            mMediator = mediator;
            mAuthenticationData = data;
            InitializeComponent();
        }

        private void OnAddDomain(object sender, RoutedEventArgs e)
        {
            // Force a refresh of the list
            Domains.Items.Refresh();

            Log.Write("User input");
            NewDomain.Text = NewDomain.Text.Trim();
            // The trimmed text is written back first, so "  corp  " is stored as "corp". An empty
            // entry or one over 50 characters is silently ignored, and the text stays in the box.
            if (string.IsNullOrEmpty(NewDomain.Text) || (NewDomain.Text.Length > 50))
            {
                return;
            }

            // The duplicate check uses the collection's own Contains, while deletion below ignores
            // case.
            if (!mAuthenticationData.Domains.Contains(NewDomain.Text))
            {
                mAuthenticationData.Domains.Add(NewDomain.Text);
                // IsChanged is set only when the list actually grows; re-adding an existing name
                // leaves the flag alone.
                mAuthenticationData.IsChanged = true;
            }

            NewDomain.Text = string.Empty;
        }

        private void OnDeleteDomain(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (Domains.SelectedItem != null)
            {
                // remove the selected item
                var removeName = (string)Domains.SelectedItem;
                // The first entry equal to the selection ignoring case is removed, so selecting
                // "Corp" removes "corp" if that entry comes first.
                var found = mAuthenticationData.Domains.FirstOrDefault(d => d.Equals(removeName, StringComparison.OrdinalIgnoreCase));
                if (found != null)
                {
                    mAuthenticationData.Domains.Remove(found);
                    mAuthenticationData.IsChanged = true;
                }
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Closing is only recorded here, never cancelled.
            mBeenClosed = true;
        }
        /// <summary>
        /// Closes the window on the owner's behalf; the owner can check BeenClosed first.
        /// </summary>
        public void AtcClose()
        {
            Close();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            Close();
        }

        #region INotifyPropertyChanged events

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
