using System.ComponentModel;
using System.Windows;
using ATC_Admin.BusinessClasses;
using AlriTra.Common;
using DranoRio.DisplayClasses;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin
{
    /// <summary>
    /// Adds or edits one tool alias (part number, description, verification) and sends it to the
    /// service. The main window keeps one instance: closing hides it, Show opens it on another alias
    /// (null: a new one).
    /// </summary>
    public partial class ToolAliasWindow : Window
    {
        private readonly AdminMediator mMediator;
        private readonly ICollectionView mAliases;
        private InventoryAliasDisplay mAlias;
        private InventoryAliasDisplay mEdit;
        private bool mDiscarding;

        public ToolAliasWindow(AdminMediator mediator, ICollectionView aliases, InventoryAliasDisplay alias)
        {
            InitializeComponent();
            mMediator = mediator;
            mAliases = aliases;
            mAlias = alias;
            Closing += OnClosing;
        }

        public void Show(InventoryAliasDisplay alias)
        {
            mAlias = alias;
            mEdit = alias == null ? new InventoryAliasDisplay(-1, string.Empty, string.Empty, false, null) : (InventoryAliasDisplay)alias.GetEditCopy();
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
            if (mAlias != null)
            {
                mAlias.DoneWithEdits();
            }
            mEdit = null;
            DataContext = null;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (string.IsNullOrWhiteSpace(mEdit.PartNumber))
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            if (mMediator.mAdminUpdater.UpdateToolAliasToService(mEdit.ToWcf()) == null)
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return;
            }
            DoneWithEdits();
            Hide();
            if (mAliases != null)
            {
                mAliases.Refresh();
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
