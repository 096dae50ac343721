/*
 * Two more unsaved-edit guards for the main window: one for the device service access code group
 * and one for the global device settings group. Each returns true when its edit object is null or
 * nothing is pending. Otherwise it asks Yes/No/Cancel and returns false when the user cancels or
 * the save fails.
 */
using System.Windows;
using Common;
using Common.Resources;
using AlriTra.Common;

namespace ATC_Admin
{
    /// <summary>
    /// UI for device service access parameters configuration.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Edits count as pending when IsChanged is set or any child of
        /// DeviceServiceAccessCodeGroupBox fails validation. Invalid input therefore prompts even
        /// without recorded changes. No discards the edits and returns true.
        /// </summary>
        private bool AreDeviceServiceAccessEditsResolved()
        {
            if (ServiceAccessParameters != null)
            {
                if (ServiceAccessParameters.IsChanged || !IsValidAllChildren(DeviceServiceAccessCodeGroupBox))
                {
                    var response = MessageBox.Show(GUIStrings.SaveDeviceServiceAccessChangesPrompt, GUIStrings.DeviceServiceAccessCode, MessageBoxButton.YesNoCancel);
                    if (response == MessageBoxResult.Yes)
                    {
                        if (!SaveDeviceServiceAccessEdits())
                        {
                            // the save failed, do not change what is being displayed
                            return false;
                        }
                    }
                    else if (response == MessageBoxResult.No)
                    {
                        Log.Write("user said NO to saving changes");
                        CancelDeviceServiceAccessEdits();
                    }
                    else
                    {
                        Log.Write("user canceled saving changes");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow for the global settings, checking DeviceGlobalSettingsGroupBox. A failed
        /// SaveDeviceGlobalSettings returns false and leaves the view unchanged.
        /// </summary>
        private bool AreDeviceGlobalParametersEditsResolved()
        {
            if (DeviceGlobalParameters != null)
            {
                if (DeviceGlobalParameters.IsChanged || !IsValidAllChildren(DeviceGlobalSettingsGroupBox))
                {
                    var response = MessageBox.Show(GUIStrings.GlobalDeviceSaveChangesPrompt, GUIStrings.SaveChanges, MessageBoxButton.YesNoCancel);
                    if (response == MessageBoxResult.Yes)
                    {
                        if (!SaveDeviceGlobalSettings())
                        {
                            return false;
                        }
                    }
                    else if (response == MessageBoxResult.No)
                    {
                        Log.Write("user said NO to saving changes");
                        CancelDeviceGlobalParametersEdits();
                    }
                    else
                    {
                        Log.Write("user canceled saving changes");
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
