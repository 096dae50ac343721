using System.ComponentModel;
using System.Windows;
using ATC_Admin.BusinessClasses;
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin
{
    /// <summary>
    /// Adds or edits one e-mail/text notification (its destination) and sends it to the service. The
    /// main window keeps one instance: closing hides it, Show opens it on another notification (null:
    /// a new one).
    /// </summary>
    public partial class NotificationWindow : Window
    {
        private readonly AdminMediator mMediator;
        private readonly ICollectionView mNotifications;
        private NotificationDisplay mNotification;
        private NotificationDisplay mEdit;
        private bool mDiscarding;

        public NotificationWindow(AdminMediator mediator, ICollectionView notifications, NotificationDisplay notification)
        {
            InitializeComponent();
            mMediator = mediator;
            mNotifications = notifications;
            mNotification = notification;
            Closing += OnClosing;
        }

        public void Show(NotificationDisplay notification)
        {
            mNotification = notification;
            mEdit = notification == null ? new NotificationDisplay(new System.Collections.Generic.List<NotificationEvents>(), new System.Collections.Generic.List<NotificationEvents>(),
                    null, null, null, null, mMediator.EmployeeCurrent, mMediator.StatusTypeArray) : (NotificationDisplay)notification.GetEditCopy();
            DataContext = mEdit;
            Show();
            Activate();
        }

        public void CloseAndDiscardEdits()
        {
            mDiscarding = true;
            Hide();
            mDiscarding = false;
            DoneWithEdits();
        }

        private void DoneWithEdits()
        {
            if (mNotification != null)
            {
                mNotification.DoneWithEdits();
            }
            mEdit = null;
            DataContext = null;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (string.IsNullOrWhiteSpace(mEdit.Destination))
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            if (!mMediator.mAdminUpdater.UpdateNotificationsToService(new[] { mEdit.ToWcf() }))
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            DoneWithEdits();
            Hide();
            if (mNotifications != null)
            {
                mNotifications.Refresh();
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            CloseAndDiscardEdits();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Kept for the next Show; the edits are dropped.
            e.Cancel = true;
            if (!mDiscarding)
            {
                CloseAndDiscardEdits();
            }
        }
    }
}
