using System.ComponentModel;
using System.Windows;
using ATC_Admin.BusinessClasses;
using AlriTra.Common;
using DranoRio.DisplayClasses;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin
{
    /// <summary>
    /// Adds or edits one local file server (path and notes) and sends it to the service. The main
    /// window keeps one instance: closing hides it, Show opens it on another server (null: a new one).
    /// </summary>
    public partial class LocalFileServerWindow : Window
    {
        private readonly AdminMediator mMediator;
        private readonly ICollectionView mServers;
        private LocalFileServerDisplay mServer;
        private LocalFileServerDisplay mEdit;
        private bool mDiscarding;

        public LocalFileServerWindow(AdminMediator mediator, ICollectionView servers, LocalFileServerDisplay server)
        {
            InitializeComponent();
            mMediator = mediator;
            mServers = servers;
            mServer = server;
            Closing += OnClosing;
        }

        public void Show(LocalFileServerDisplay server)
        {
            mServer = server;
            mEdit = server == null ? new LocalFileServerDisplay(-1, string.Empty, string.Empty) : (LocalFileServerDisplay)server.GetEditCopy();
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
            if (mServer != null)
            {
                mServer.DoneWithEdits();
            }
            mEdit = null;
            DataContext = null;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (string.IsNullOrWhiteSpace(mEdit.ServerPath))
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            if (mMediator.mAdminUpdater.UpdateLocalFileServerToService(mEdit.ToWcfLocalFileServer()) == -1)
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            DoneWithEdits();
            Hide();
            if (mServers != null)
            {
                mServers.Refresh();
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
