/*
 * Handles editing of the global past-due time for issued tools. The window binds to an edit copy
 * taken from the mediator. Save sends the total minutes to the service, Cancel discards the copy
 * and takes a fresh one, and AreIssuedToolsPastDueTimeLengthEditsResolved asks the user what to do
 * with pending or invalid edits.
 */
using System.Windows;

using ATC_Admin.BusinessClasses;


namespace ATC_Admin
{
    public partial class MainWindow
    {
        #region Issued Tools Past Due Time Properties

        public IssuedToolsPastDueTimeLengthDisplay IssuedToolsPastDueTimeLengthParameters
        {
            get => mIssuedToolsPastDueTimeLengthParameters;
            set
            {
                mIssuedToolsPastDueTimeLengthParameters = value;
                OnPropertyChanged(nameof(IssuedToolsPastDueTimeLengthParameters));
            }
        }

        #endregion

        #region Issued Tools Past Due Time Events

        private void OnIssuedToolsPastDueTimeLengthSaveChangesClick(object sender, RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            SaveIssuedToolsPastDueTimeLengthEdits();
        }

        private void OnIssuedToolsPastDueTimeLengthClearChangesClick(object sender, RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            CancelIssuedToolsPastDueTimeLengthEdits();
        }

        #endregion

        #region Issued Tools Past Due Time Functions

        /// <summary>
        /// Returns true when nothing is pending or the user chose to save successfully or discard.
        /// Returns false if the user cancels or the save fails.
        /// </summary>
        private bool AreIssuedToolsPastDueTimeLengthEditsResolved()
        {
            if (IssuedToolsPastDueTimeLengthParameters != null)
            {
                // Moving focus off a focused field lets a value still being typed be committed
                // before IsChanged and validation are checked.
                if (IssuedToolsPastDueDays.IsKeyboardFocused)
                {
                    IssuedToolsPastDueDays.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
                else if (IssuedToolsPastDueHours.IsKeyboardFocused)
                {
                    IssuedToolsPastDueHours.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }
                else if (IssuedToolsPastDueMinutes.IsKeyboardFocused)
                {
                    IssuedToolsPastDueMinutes.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                }

                // Invalid input alone also triggers the prompt, even if IsChanged is false.
                if (IssuedToolsPastDueTimeLengthParameters.IsChanged || !IsValidAllChildren(IssuedToolsGlobalSettingsGroupBox))
                {
                    var result = MessageBox.Show(Common.Resources.GUIStrings.GlobalIssuedToolSettingsSaveChanges, Common.Resources.GUIStrings.GlobalIssuedToolSettings, MessageBoxButton.YesNoCancel);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            return SaveIssuedToolsPastDueTimeLengthEdits();
                        case MessageBoxResult.No:
                            // After discarding, control falls through to return true.
                            CancelIssuedToolsPastDueTimeLengthEdits();
                            break;
                        // Cancel, or closing the box, reports that the edits are still unresolved.
                        default:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// If validation fails, it returns false without a message. Otherwise it sends the time
        /// length as whole minutes.
        /// </summary>
        private bool SaveIssuedToolsPastDueTimeLengthEdits()
        {
            if (IsValidAllChildren(IssuedToolsGlobalSettingsGroupBox))
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Info, "User saved updated IssuedToolsPastDueTimeLength parameters");

                // The cast truncates: 1 day, 2 hours and 30.5 minutes is 1590.5 minutes, which is
                // sent as 1590.
                var success = mMediator.mAdminUpdater.UpdateIssuedToolsPastDueTimeLengthParameters((int)IssuedToolsPastDueTimeLengthParameters.TimeLength.TotalMinutes);

                if (!success)
                {
                    MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
                    return success;
                }

                // IsChanged is cleared only after a successful save, so a failed save keeps
                // prompting.
                IssuedToolsPastDueTimeLengthParameters.IsChanged = false;

                return success;
            }
            return false;
        }

        /// <summary>
        /// Ends editing on the mediator's object and replaces the bound copy with a fresh edit
        /// copy. The setter's notification makes the controls show the restored values.
        /// </summary>
        private void CancelIssuedToolsPastDueTimeLengthEdits()
        {
            mMediator.IssuedToolsPastDueTimeLengthParameters.DoneWithEdits();
            IssuedToolsPastDueTimeLengthParameters = (IssuedToolsPastDueTimeLengthDisplay)mMediator.IssuedToolsPastDueTimeLengthParameters.GetEditCopy();
        }

        #endregion
    }
}
