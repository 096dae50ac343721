/*
 * A WPF window for viewing and editing one inventory item (a tool). The item is either an existing
 * one taken from a collection view or a new RFID item built with Id -1. Edits go into an edit copy
 * of the selected item. SaveChanges validates that copy, compares its statuses with the original's
 * to build add and remove changes, sends the result through the mediator's updater, and can then
 * upload a chosen photo. Navigation, clearing and the refresh after a save all pass through
 * UpdateDisplayForSelectionChanged, which rebuilds the edit copy, status permissions, photo and
 * locate image. Closing only hides the window once pending edits are resolved, so one instance can
 * be shown again.
 */
using ATC_Admin.BusinessClasses;
using ATC_Admin.Properties;
using DranoRio;
using DranoRio.DisplayClasses;
using AtcDataContracts;
using Common.Resources;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ATC_Admin
{
	/// <summary>
	/// Interaction logic for InventoryOptions.xaml
	/// </summary>
	public partial class InventoryOptions : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared source of the current employee, the employee and device lists, the event
		/// aggregator and the service updater.
		/// </summary>
		AdminMediator mMediator;
		/// <summary>
		/// The list that Previous and Next walk through. When it is null, navigation does nothing
		/// and saving a deactivated item closes the window.
		/// </summary>
		ICollectionView mCollectionView;
		/// <summary>
		/// Passed to the badge scan window, and disconnected again once a tag scan result arrives.
		/// </summary>
		AdminInputMonitor mInputMonitor;

		/// <summary>
		/// Image translate offset captured when a drag starts. OnImageMouseMove adds the mouse
		/// displacement since mStart to it to pan the image.
		/// </summary>
		Point mOrigin;

		/// <summary>
		/// Mouse position at the start of a drag, in window coordinates.
		/// </summary>
		Point mStart;


        ImageSource mInventoryImageSource;

		/// <summary>
		/// Set when the user picks a photo file. SendUpdateToService uploads PhotoUpdateFilePath
		/// only when this is set and the tool update succeeded. It is reset on every selection
		/// change and on photo reset.
		/// </summary>
		bool PhotoUpdateToSend = false;

		string PhotoUpdateFilePath;

		public ImageSource InventoryImageSource
        {
            get { return mInventoryImageSource; }
            set
            {
                if (mInventoryImageSource != value)
                {
                    mInventoryImageSource = value;
                    OnPropertyChanged("InventoryImageSource");
                }
            }
        }

		/// <summary>
		/// Order matters here. StatusManager is created before InitializeComponent and
		/// SetupCollectionView because the SelectedInventory setter writes its
		/// SelectedHardwareType.
		/// </summary>
		public InventoryOptions(AdminMediator mediator, ICollectionView inventoryInSystem, InventoryDisplay selectedInventory, AdminInputMonitor inputMonitor)
		{
			mMediator = mediator;
			mInputMonitor = inputMonitor;
			StatusManager = new CustomStatusManager(AddStatusToSelectedTool, ClearStatusFromSelectedTool);
			StatusManager.StatusConfigArray = mMediator.StatusTypeArray;
			StatusManager.SelectedHardwareType = AlriTra.Common.DeviceHardwareTypes.RFID_Toolbox;

			// The final true keeps a strong reference to this handler, so status type changes made
			// elsewhere keep refreshing the manager on the UI thread.
			mMediator.BoxEventAggregator.GetEvent<CustomStatusUpdated>().Subscribe(OnCustomStatusUpdated, ThreadOption.UIThread, true);

			InitializeComponent();

			DataContext = this;

			// Each field's title and border bind to the mediator's field definitions, while the
			// field control itself binds to this window.
			UserDefinedFieldTitleTool01Border.DataContext = mMediator.UserDefinedFields;
			UserDefinedFieldTool01Border.DataContext = mMediator.UserDefinedFields;
			UserDefinedFieldTool01.DataContext = this;

			UserDefinedFieldTitleTool02Border.DataContext = mMediator.UserDefinedFields;
			UserDefinedFieldTool02Border.DataContext = mMediator.UserDefinedFields;
			UserDefinedFieldTool02.DataContext = this;

			this.DataContext = this;

			// Must run before the employee view gets its Filter. Assigning the filter evaluates
			// EmployeeListFilter, which dereferences SelectedInventory, and both branches of
			// SetupCollectionView give it a value.
			SetupCollectionView(inventoryInSystem, selectedInventory);
			ListOfEmployees = new CollectionViewSource { Source = mMediator.EmployeesInSystemDisplay }.View;
			ListOfEmployees.Filter = EmployeeListFilter;
			ListOfEmployees.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

			ListOfDevices = new CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
			ListOfDevices.Filter = DeviceListFilter;
			ListOfDevices.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
		}

		/// <summary>
		/// ClearChanges rebuilds the edit copy before Close raises Closing. When adding new, the
		/// rebuilt copy is marked changed again, so the save prompt still appears.
		/// </summary>
		public void CloseAndDiscardEdits()
		{
			ClearChanges();
			Close();
		}

		void OnCustomStatusUpdated(object data)
		{
			StatusManager.RefreshForStatusTypeChange();
		}

		public EmployeeCurrentDisplay EmployeeCurrent
		{
			get { return mMediator.EmployeeCurrent; }
		}

		public CustomStatusManager StatusManager { get; set; }

		ICollectionView mListOfEmployees;
		public ICollectionView ListOfEmployees
		{
			get
			{
				return mListOfEmployees;
			}

			set
			{
				mListOfEmployees = value;
				OnPropertyChanged("ListOfEmployees");
			}
		}

		ICollectionView mListOfDevices;
		public ICollectionView ListOfDevices
		{
			get
			{
				return mListOfDevices;
			}

			set
			{
				mListOfDevices = value;
				OnPropertyChanged("ListOfDevices");
			}
		}

		InventoryDisplay mSelectedInventory;
		/// <summary>
		/// The value must not be null, because the setter reads its Device. Setting it also clears
		/// the selected status and pushes the item to the mediator's current-employee object.
		/// </summary>
		public InventoryDisplay SelectedInventory
		{
			get
			{
				return mSelectedInventory;
			}

			set
			{
				mSelectedInventory = value;
				SelectedStatus = null;
				mMediator.EmployeeCurrent.SelectedInventory = mSelectedInventory;

				// A tool without a device has no hardware type: no status is filtered out.
				StatusManager.SelectedHardwareType = (SelectedInventory.Device == null ? (AlriTra.Common.DeviceHardwareTypes?)null : SelectedInventory.Device.DeviceHardwareType);
				OnPropertyChanged("SelectedInventory");
			}
		}

		InventoryDisplay mSelectedInventoryEditCopy;
		/// <summary>
		/// The object the editors bind to. All edits land here, while SelectedInventory keeps the
		/// saved state that SaveChanges compares against.
		/// </summary>
		public InventoryDisplay SelectedInventoryEditCopy
		{
			get
			{
				return mSelectedInventoryEditCopy;
			}
			set
			{
				mSelectedInventoryEditCopy = value;
				OnPropertyChanged("SelectedInventoryEditCopy");
			}
		}

		InventoryStatusDisplay mSelectedStatus;
		/// <summary>
		/// The clear button is enabled only for a selected status that is either on a new item or
		/// one the current employee may clear on this item.
		/// </summary>
		public InventoryStatusDisplay SelectedStatus
		{
			get { return mSelectedStatus; }
			set
			{
				if (value != mSelectedStatus)
				{
					mSelectedStatus = value;
					StatusClearEnabled = mSelectedStatus != null && (AddingNew || SelectedInventory.CanCurrentEmployeeClearInventoryStatus(mSelectedStatus.Status.Id));
					OnPropertyChanged("SelectedStatus");
				}
			}
		}

		bool mAddingNew;
		/// <summary>
		/// True while the window holds an item that has not been saved yet. SaveChanges then takes
		/// the device from the combobox and sets the default name and part number.
		/// </summary>
		public bool AddingNew
		{
			get { return mAddingNew; }
			set
			{
				mAddingNew = value;
				OnPropertyChanged("AddingNew");
			}
		}

		bool mStatusClearEnabled;
		public bool StatusClearEnabled
		{
			get { return mStatusClearEnabled; }
			set
			{
				if (value != mStatusClearEnabled)
				{
					mStatusClearEnabled = value;
					OnPropertyChanged("StatusClearEnabled");
				}
			}
		}

		bool mStatusChanged;
		/// <summary>
		/// Tracks edits to the status list. AreEditsResolved prompts when either this flag or the
		/// copy's IsChanged is set.
		/// </summary>
		public bool StatusChanged
		{
			get { return mStatusChanged; }
			set
			{
				if (value != mStatusChanged)
				{
					mStatusChanged = value;
					OnPropertyChanged("StatusChanged");
				}
			}
		}

		ImageSource mTrainedDrawerImage;
		public ImageSource TrainedDrawerImage
		{
			get
			{
				return mTrainedDrawerImage;
			}
			set
			{
				mTrainedDrawerImage = value;
				OnPropertyChanged("TrainedDrawerImage");
			}
		}

		bool mLocateActive;
		/// <summary>
		/// Turning locate on fetches and draws the drawer image before the flag is stored. Turning
		/// it off drops the image.
		/// </summary>
		public bool LocateActive
		{
			get
			{
				return mLocateActive;
			}
			set
			{
				if (value != mLocateActive)
				{
					if (value)
						LocateImageUpdate();
					else
						TrainedDrawerImage = null;

					mLocateActive = value;
					OnPropertyChanged("LocateActive");
				}
			}
		}

		int? mColorTagValue;
		/// <summary>
		/// Set from the item's ColorTag on each selection change, and 0 when the item has none.
		/// </summary>
		public int? ColorTagValue
		{
			get { return mColorTagValue; }
			set
			{
				mColorTagValue = value;
				OnPropertyChanged("ColorTagValue");
			}
		}
		
		/// <summary>
		/// A null selectedInventory means add mode with a fresh item. Only in edit mode is the
		/// view's current item moved to the given item, so Previous and Next start from it.
		/// </summary>
		public void SetupCollectionView(ICollectionView toolsInSystem, InventoryDisplay selectedInventory)
		{
			mCollectionView = toolsInSystem;
			AddingNew = (selectedInventory == null);

			if (AddingNew)
			{
				SelectedInventory = CreateNewRfidInventoryItem();
			}
			else
			{
				SelectedInventory = selectedInventory;
			}

			if (!AddingNew && mCollectionView != null)
			{
				if (SelectedInventory == null)
					mCollectionView.MoveCurrentToFirst();
				else
					mCollectionView.MoveCurrentTo(SelectedInventory);
			}
		}


		/// <summary>
		/// A null item becomes a new RFID item. Add mode comes from a negative Id, so an item with
		/// Id 42 is edited and the new item's -1 is added. The window is shown before its contents
		/// are rebuilt.
		/// </summary>
		public void Show(InventoryDisplay inventory)
		{
			if (inventory == null)
				inventory = CreateNewRfidInventoryItem();

			AddingNew = (inventory.Id < 0);

			Show();
			UpdateDisplayForSelectionChanged(inventory);
		}

		/// <summary>
		/// Used when we are adding from the tools tab add button and want to default to the device combobox
		/// </summary>
		public void CreateNewAndShow()
		{
			CreateNewAndShow(null, null);
		}

        /// <summary>
        ///     Used when we want to add a new inventory item specifying an existing inventory and/or device that
        ///     the new item will be linked to.
        /// </summary>
		public void CreateNewAndShow(InventoryDisplay inventory,DeviceDisplay device)
		{
			// Any non-blank message means the current employee may not add items; it is shown and
			// nothing opens.
			String message = mMediator.InventoryAddPermissionCheck();
			if (!String.IsNullOrWhiteSpace(message))
			{
				MessageBox.Show(message);
				return;
			}

			// Preselects the device, because SaveChanges reads this combobox to get a new item's
			// serial number.
			if (device != null)
			{
				DevicesCombobox.SelectedItem = device;
			}
			Show(inventory);
		}

		/// <summary>
		/// The employee the item is currently issued to is always kept, even if deactivated or
		/// without a badge, so the combobox can still show them.
		/// </summary>
		public bool EmployeeListFilter(object item)
		{
			EmployeeDisplay emp = item as EmployeeDisplay;
			if (SelectedInventory.IssuedToEmployee == emp)
			{
				return true;
			}

			if (emp.Deactivated ||
				String.IsNullOrWhiteSpace(emp.Badge))
			{
				return false;
			}

			// Beyond that, an active employee with a badge is listed if they may open every box
			// (FullBoxAccess), or may open this tool's device, granted directly or through
			// a group.
			if (emp.AdminProfile != null && emp.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess))
			{
				return true;
			}

			// A direct access entry is matched by reference to this item's device.
			DeviceProfileDisplay device = emp.DeviceAccess.FirstOrDefault(a => (a.Device == this.SelectedInventory.Device));
			if (device != null && device.Profile.GetPermission(BoxProfileTasks.Open))
			{
				return true;
			}

			return emp.GroupAccess.Any(g => (g.Profile.GetPermission(BoxProfileTasks.Open) &&  g.Group.DevicesAssigned.Any(d => d == this.SelectedInventory.Device)));

		}


		/// <summary>
		/// A device is offered only if it is active, its hardware type allows manual adding, and
		/// the user may change tool info on it.
		/// </summary>
		public bool DeviceListFilter(object item)
		{
			DeviceDisplay dev = item as DeviceDisplay;
			if (dev.Deactivated)
			{
				return false;
			}

			if (!DeviceHardware.CanManuallyAddInventoryItem(dev.DeviceHardwareType))
			{
				return false;
			}

			if (!dev.CanUserChangeToolInfo)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The Id of -1 marks the item as unsaved; Show and the view code rely on a negative Id for
		/// add mode. It is an RFID item with an empty status collection, created by the current
		/// employee at the current UTC time.
		/// </summary>
		InventoryDisplay CreateNewRfidInventoryItem()
		{
			return new InventoryDisplay(
				-1,
				0,
				String.Empty,
				0,
				DetectionTypeFlags.Rfid,
                String.Empty,
                String.Empty,
                String.Empty,
                String.Empty,
				mMediator.EmployeeCurrent.EmployeeCurrent,
				DateTime.UtcNow,
				null,
				null,
				string.Empty,
				null,
				string.Empty,
				string.Empty,
				false,
				null,
				null,
				null,
				false,
				null,
                new ObservableCollection<InventoryStatusDisplay>(),
				string.Empty
				);
		}

		/// <summary>
		/// Returns true only when the item is issued to an employee whose Id differs from the
		/// current employee's. A null item or an item not issued to anyone gives false.
		/// </summary>
		bool CheckIfUserOwnsTool(InventoryDisplay item)
		{
			if ((item != null) &&
				(item.IssuedToEmployee != null) &&
				(item.IssuedToEmployee.Id != mMediator.EmployeeCurrent.EmployeeCurrent.Id))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the whole window for a selection. A null selection clears the edit copy and
		/// closes the window instead.
		/// </summary>
		void UpdateDisplayForSelectionChanged(InventoryDisplay selection)
		{
			DefaultPartNumNameContextMenu.IsOpen = false;
			PhotoUpdateToSend = false;

			// Releases the previously loaded item's edit state before a new copy is taken.
			if(SelectedInventory != null)
			{
                //Only call this if we've loaded an item previously.
                SelectedInventory.DoneWithEdits();
			}

			StatusViewer.ResetFocus();

			if (selection != null)
			{
				SelectedInventory = selection;
				SelectedInventoryEditCopy = (InventoryDisplay)((EditableCopy)selection).GetEditCopy();

				// A new item starts out changed, so closing it prompts and Save has content to
				// send.
				if (AddingNew)
				{
					SelectedInventoryEditCopy.IsChanged = true;
				}

				// The status manager edits the copy's statuses, so adding and clearing statuses
				// touches only the copy until it is saved.
				StatusManager.ActiveStatuses = SelectedInventoryEditCopy.Statuses;

				// An item with no device gets every status permission. Otherwise the current
				// employee's combined profile on that device applies.
				if (SelectedInventory.Device == null)
				{
					StatusManager.AllowAllUserPermissions();
				}
				else
				{
					StatusManager.ApplyUserPermissions(SelectedInventory.Device.EmployeeCurrentCombinedProfile);
				}
				
				StatusManager.AnotherUserOwnsTool = CheckIfUserOwnsTool(selection);
				DateTime? imageUpdateTime = SelectedInventory.ImageUpdateTime;

				// New items have no stored photo. Others load the alias photo if an alias is
				// assigned, or else the tool photo by device serial and Id, on the thread pool so
				// the UI is not blocked.
				if (!AddingNew)
				{
					if (SelectedInventory.AliasAssigned == null)
						ThreadPool.QueueUserWorkItem(delegate { SetInventoryImageSource(new ToolIdentifier { SerialNumber = selection.Device.SerialNumber, ToolId = selection.Id }, imageUpdateTime); });
					else
						ThreadPool.QueueUserWorkItem(delegate { SetAliasImageSource(selection.AliasAssigned.Id, imageUpdateTime); });
				}
			}
			else
			{
				SelectedInventoryEditCopy = null;
				this.Close();
				return;
			}

			// Re-runs the employee filter so the new selection's issued employee stays in the
			// list.
			if (SelectedInventory.IssuedToEmployee != null)
			{
				ListOfEmployees.Refresh();
			}

			StatusChanged = false;

			// Date pickers with no date open on today's month.
			if (!SelectedInventory.CalibrationDate.HasValue)
			{
				CalibrationDueDatePicker.DisplayDate = DateTime.Now;
			}
			if (!SelectedInventory.InspectionDate.HasValue)
			{
				InspectionDueDatePicker.DisplayDate = DateTime.Now;
			}

			// Locate is supported only for hardware with drawers (a drawer's training image); for other devices it is switched
			// off.
			if (LocateActive)
			{
				if (!(SelectedInventory.Device.DeviceHardwareType == DeviceHardwareTypes.RFID_Toolbox || SelectedInventory.Device.DeviceHardwareType == DeviceHardwareTypes.Toolbox))
				{
					LocateActive = false;
				}
				else
				{
					LocateImageUpdate();
				}
			}


			// Both the tag viewer and the bound property are set; a missing tag becomes 0.
			if (SelectedInventory.ColorTag != null)
			{
				TagViewer.ColorTagValue = (int)SelectedInventory.ColorTag;
				ColorTagValue = SelectedInventory.ColorTag;
			}
			else
			{
				TagViewer.ColorTagValue = 0;
				ColorTagValue = 0;
			}


		}

		/// <summary>
		/// Returns true when nothing is pending, when the user saved successfully, or when the user
		/// discarded the edits. It returns false on Cancel or on a failed save, and callers then
		/// abort.
		/// </summary>
		bool AreEditsResolved()
		{
			if (SelectedInventoryEditCopy != null && (SelectedInventoryEditCopy.IsChanged || StatusChanged))
			{
				MessageBoxResult result = MessageBox.Show(GUIStrings.SaveChangesPrompt, "", MessageBoxButton.YesNoCancel);
				switch (result)
				{
					case MessageBoxResult.Yes:
						if (!SaveChanges())
							return false;

						break;
					case MessageBoxResult.No:
						ClearChanges();
						break;
					default:
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Status manager callback. Creates a status by the current employee at the current UTC
		/// time, adds it to the copy and selects it.
		/// </summary>
		void AddStatusToSelectedTool(StatusTypeDisplay status)
		{
			SelectedStatus = new InventoryStatusDisplay(status, mMediator.EmployeeCurrent.EmployeeCurrent, DateTime.UtcNow);
			SelectedInventoryEditCopy.Statuses.Add(SelectedStatus);
			StatusChanged = true;
		}

		/// <summary>
		/// Status manager callback. Removes the first status of the same type Id from the copy;
		/// nothing changes if there is none.
		/// </summary>
		void ClearStatusFromSelectedTool(StatusTypeDisplay status)
		{
			InventoryStatusDisplay statusToClear = SelectedInventoryEditCopy.Statuses.FirstOrDefault(s => s.Status.Id == status.Id);
			if (statusToClear != null)
			{
				SelectedInventoryEditCopy.Statuses.Remove(statusToClear);
				StatusChanged = true;
			}
		}

		/// <summary>
		/// Closing is always cancelled, and the window is hidden once edits are resolved. Turning
		/// locate off drops the drawer image.
		/// </summary>
		void OnClosingToolOptions(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;

			if (AreEditsResolved())
			{
				DefaultPartNumNameContextMenu.IsOpen = false;
				LocateActive = false;
				this.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Wraps around: moving back from the first item lands before the first, which is corrected
		/// to the last item.
		/// </summary>
		void OnPreviousClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");

			if (mCollectionView == null)
				return;

			if (!AreEditsResolved())
			{
				Log.Write("unsaved changes, ignoring navigation request");
				return;
			}

			mCollectionView.MoveCurrentToPrevious();
			if (mCollectionView.IsCurrentBeforeFirst)
			{
				mCollectionView.MoveCurrentToLast();
			}
			UpdateDisplayForSelectionChanged((InventoryDisplay)mCollectionView.CurrentItem);
		}

		/// <summary>
		/// Wraps around: moving past the last item goes back to the first.
		/// </summary>
		void OnNextClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");

			if (mCollectionView == null)
				return;

			if (!AreEditsResolved())
			{
				Log.Write("unsaved changes, ignoring navigation request");
				return;
			}

			mCollectionView.MoveCurrentToNext();

			if (mCollectionView.IsCurrentAfterLast)
			{
				mCollectionView.MoveCurrentToFirst();
			}
			UpdateDisplayForSelectionChanged((InventoryDisplay)mCollectionView.CurrentItem);
		}

		//------------------------------------
		// ToolOptions DatePicker NULL buttons
		//------------------------------------
		void OnClearCalibrationDateClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			SelectedInventoryEditCopy.CalibrationDate = null;
		}

		void OnClearInspectionDateClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			SelectedInventoryEditCopy.InspectionDate = null;
		}

		/// <summary>
		/// Marks the copy deactivated and saves it right away; the save result is not checked.
		/// </summary>
		void OnDeactivateClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");

			if (MessageBox.Show(GUIStrings.DeactivateInventoryWarning, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				SelectedInventoryEditCopy.Deactivated = true;
				SaveChanges();
			}
		}

		void OnSaveChangesClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			SaveChanges();
		}

		/// <summary>
		/// Returns true on a successful save, or when the item is already deactivated, in which
		/// case edits are discarded. It returns false on a failed check or a failed service call.
		/// Items with an alias skip the name and part number checks.
		/// </summary>
		bool SaveChanges()
		{
			if (SelectedInventory.Deactivated)
			{
				MessageBox.Show(GUIStrings.DeactivatedToolNoSave);
				ClearChanges();
				return true;
			}

			SelectedInventoryEditCopy.TrimAllStringProperties();
			if (SelectedInventory.AliasAssigned == null)
			{
				if (string.IsNullOrWhiteSpace(SelectedInventoryEditCopy.Description))
				{
					MessageBox.Show(GUIStrings.InvalidToolName);
					return false;
				}

				if (string.IsNullOrWhiteSpace(SelectedInventoryEditCopy.PartNumber))
				{
					MessageBox.Show(GUIStrings.InvalidPartNumber);
					return false;
				}
			}

			// A tag may be saved only if no other item carries it. Keeping this item's own tag
			// passes.
			if (!string.IsNullOrWhiteSpace(SelectedInventoryEditCopy.RfidTag))
			{
				InventoryDisplay tool = mMediator.InventoryGetByTag(SelectedInventoryEditCopy.RfidTag);
				if (tool != null && tool != SelectedInventory)
				{
					MessageBox.Show(GUIStrings.InvalidRfid);
					return false;
				}
			}

			WcfTool toolUpdate = SelectedInventoryEditCopy.ToWcf();

			// Statuses are compared with AreFieldsEqual. Originals missing from the copy become
			// removals (false), and copy entries missing from the original become additions
			// (true). For example, original {A,B} and copy {B,C} send A removed and C added, and
			// an edited status appears as both.
			List<WcfToolStatusChange> changeList = new List<WcfToolStatusChange>();

			foreach (InventoryStatusDisplay status in SelectedInventory.Statuses)
			{
				if (SelectedInventoryEditCopy.Statuses.FirstOrDefault(s => s.AreFieldsEqual(status)) == null)
				{
					changeList.Add(new WcfToolStatusChange(status.ToWcf(), toolUpdate.ToolId, toolUpdate.SerialNumber, false, false));
				}
			}

			foreach (InventoryStatusDisplay status in SelectedInventoryEditCopy.Statuses)
			{
				if (SelectedInventory.Statuses.FirstOrDefault(s => s.AreFieldsEqual(status)) == null)
				{
					changeList.Add(new WcfToolStatusChange(status.ToWcf(), toolUpdate.ToolId, toolUpdate.SerialNumber, true, false));
				}
			}

			toolUpdate.StatusUpdates = changeList.Count == 0 ? null : changeList.ToArray();

			// A new item takes its serial number from the chosen device, on the tool and on each
			// status change. Its entered name and part number also become its defaults.
			if (AddingNew == true)
			{
				DeviceDisplay device = (DeviceDisplay)DevicesCombobox.SelectedItem;

				if (device == null)
				{
					MessageBox.Show(GUIStrings.DeviceInvalid);
					return false;
				}

				toolUpdate.SerialNumber = device.SerialNumber;

				if (toolUpdate.StatusUpdates != null)
				{
					foreach (WcfToolStatusChange statusUpdate in toolUpdate.StatusUpdates)
					{
						statusUpdate.SerialNumber = device.SerialNumber;
					}
				}

				toolUpdate.DefaultPartNumber = toolUpdate.PartNumber;
				toolUpdate.DefaultToolName = toolUpdate.ToolName;
			}

			return SendUpdateToService(toolUpdate);
		}
		
		/// <summary>
		/// Shows the wait overlay around a blocking service call. Faults are logged and shown. A
		/// null result without an exception gets a generic failure message. Returns true only when
		/// the service sent back the updated tool.
		/// </summary>
		bool SendUpdateToService(WcfTool inventory)
		{
			PleaseWaitRequest(true);
			
			int employeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;

			WcfTool inventoryUpdated = null;
			bool exception = false;
			try
			{
				inventoryUpdated = mMediator.mAdminUpdater.UpdateInventoryToService(inventory, employeeId);
			}
			catch (FaultException<AtcFault> fe)
			{
				exception = true;
				Log.Write(Log.Type.Warning, fe.Detail.GetErrorForLog());
				MessageBox.Show(String.Format("{0}: {1}", GUIStrings.FailedToSaveChanges,fe.Detail.Message));
			}
			catch (Exception e)
			{
				exception = true;
				Log.Write(Log.Type.Warning, e);
				MessageBox.Show(GUIStrings.FailedToSaveChanges);
			}

			if (inventoryUpdated != null)
			{
				// The upload uses the identifier the service returned, which a new item only has
				// after saving. A failed upload is reported but does not change the return value.
				if (PhotoUpdateToSend)
				{
					try
					{
						if(!mMediator.mAdminUpdater.InventoryPhotoUpload(inventoryUpdated.GetToolIdentifier(),PhotoUpdateFilePath))
						{
							Log.Write(Log.Type.Warning,"Failed to upload image: {0}",PhotoUpdateFilePath);
						    MessageBox.Show(GUIStrings.PhotoUploadFailed);
						}
					}
					catch (Exception ce)
					{
						Log.Write(Log.Type.Warning, "Failed to send image to service: {0}/{1}", PhotoUpdateFilePath, ce);
						MessageBox.Show(GUIStrings.PhotoUploadFailed);
					}
				}

				// Dirty flags are cleared before the refresh below, so rebuilding the display does
				// not prompt.
				SelectedInventoryEditCopy.IsChanged = false;
				StatusChanged = false;

				mMediator.InventoryUpdated(new[] { inventoryUpdated });

				bool needToRefresh = false;

				// A deactivated item closes the window when there is no view; otherwise the view
				// moves to its first item. A new item leaves add mode and moves the view to the
				// mediator's stored copy of it.
				if (inventoryUpdated.Deactivated)
				{
					if (mCollectionView == null)
					{
						Close();
					}
					else
					{
						mCollectionView.MoveCurrentToFirst();
						needToRefresh = true;
					}
				}
				else if (AddingNew)
				{
					AddingNew = false;
					mCollectionView.MoveCurrentTo(mMediator.InventoryGet(inventoryUpdated.ToolId, inventoryUpdated.SerialNumber));
					needToRefresh = true;
				}

				// If the view has no current item the window closes; otherwise the current item is
				// shown.
				if (needToRefresh)
				{
					if (mCollectionView.CurrentItem == null)
					{
						Close();
					}
					else
					{
						UpdateDisplayForSelectionChanged((InventoryDisplay)mCollectionView.CurrentItem);
					}
				}
			}
			else if (!exception)
			{
				Log.Write(Log.Type.Warning, "Failed");
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
			}
			PleaseWaitRequest(false);
			return (inventoryUpdated != null);
		}

		void PleaseWaitRequest(bool visible)
		{
			if (visible == true)
			{
				PleaseWaitScreen.Visibility = Visibility.Visible;
			}
			else
			{
				PleaseWaitScreen.Visibility = Visibility.Collapsed;
			}
		}

		void OnClearChangesClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			ClearChanges();
		}

		/// <summary>
		/// Discards edits by rebuilding the copy from the saved item.
		/// </summary>
		void ClearChanges()
		{
			UpdateDisplayForSelectionChanged(SelectedInventory);
		}

		void OnBackClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			this.Close();
		}

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

		
		/// <summary>
		/// Only the first added item is used, and it is written to the copy only when it differs
		/// from the current one.
		/// </summary>
		private void OnEmployeeComboboxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 0)
			{
				return;
			}
			EmployeeDisplay newEmployee = e.AddedItems[0] as EmployeeDisplay;

			if (newEmployee == null || SelectedInventoryEditCopy == null)
			{
				return;
			}

			if (SelectedInventoryEditCopy.IssuedToEmployee != newEmployee)
			{
				SelectedInventoryEditCopy.IssuedToEmployee = newEmployee;
			}
		}

		/// <summary>
		/// Re-runs the filter on every open so it reflects the current item's device and issued
		/// employee.
		/// </summary>
		private void EmployeeCombobox_DropDownOpened(object sender, EventArgs e)
		{
			ListOfEmployees.Refresh();
		}

		private void DevicesCombobox_DropDownOpened(object sender, EventArgs e)
		{
			ListOfDevices.Refresh();
		}

		/// <summary>
		/// Restores only when the copy has a default and the item has no alias assigned.
		/// </summary>
		void RestoreDefaultToolName()
		{

			if (SelectedInventoryEditCopy.DefaultDescription != null && SelectedInventory.AliasAssigned == null)
			{
				SelectedInventoryEditCopy.Description = SelectedInventoryEditCopy.DefaultDescription;
			}
		}

		void RestoreDefaultPartNumber()
		{
			if (SelectedInventoryEditCopy.DefaultPartNumber != null && SelectedInventory.AliasAssigned == null)
			{
				SelectedInventoryEditCopy.PartNumber = SelectedInventoryEditCopy.DefaultPartNumber;
			}
		}

		void OnRestoreDefaultToolNameClick(object sender, RoutedEventArgs e)
		{
			RestoreDefaultToolName();
		}

		void OnRestoreDefaultPartNumberClick(object sender, RoutedEventArgs e)
		{
			RestoreDefaultPartNumber();
		}

		void OnRestoreDefaultClick(object sender, RoutedEventArgs e)
		{
			RestoreDefaultToolName();
			RestoreDefaultPartNumber();
		}

		/// <summary>
		/// Fetches the drawer's training image from the service synchronously. It outlines the
		/// item's region in red, 10 pixels wide, when coordinates exist, then converts the bitmap
		/// to a WPF image through an HBITMAP. It requires the selected item to have a device.
		/// </summary>
		void LocateImageUpdate()
		{
			Log.Write("Updating Locate Image");
			string name;

			WcfRoiCoordinates coords = mMediator.RoiCoordinatesFromInventory(this.SelectedInventory);

			System.Drawing.Bitmap img = mMediator.mAdminUpdater.GetTrainingImage(this.SelectedInventory.Device.SerialNumber, this.SelectedInventory.Drawer, out name);
			if (img != null)
			{
				if (coords != null)
				{
					System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img);
					g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Red, 10), coords.X, coords.Y, coords.Width, coords.Height);
				}

				using (System.Drawing.Bitmap image = img)
				{

					IntPtr hBitmap = image.GetHbitmap();
					try
					{
						TrainedDrawerImage = Imaging.CreateBitmapSourceFromHBitmap(
							hBitmap,
							IntPtr.Zero,
							Int32Rect.Empty,
							BitmapSizeOptions.FromEmptyOptions());
					}
					finally
					{
						// GetHbitmap creates a GDI handle that must be freed here, even if the
						// conversion throws.
						DeleteObject(hBitmap);
					}
				}
			}
			else
			{
				TrainedDrawerImage = null;
			}
		}

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		void OnCreateClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			CreateNewAndShow();
		}

		/// <summary>
		/// Shows the overlay and listens for the next scan result (kept strongly referenced) before
		/// opening the scan window that produces it.
		/// </summary>
		void OnTagUpdateClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			PleaseWaitRequest(true);
			mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Subscribe(OnTagUpdateScanned, ThreadOption.UIThread, true);

			ScanBadgeWindow scanWin = new ScanBadgeWindow(mMediator, mInputMonitor);
			scanWin.Owner = this;
			scanWin.Start(GUIStrings.TagScan);
		}

		/// <summary>
		/// Undoes what OnTagUpdateClick set up: it unsubscribes, disconnects input and hides the
		/// overlay. A blank tag leaves the copy's tag unchanged.
		/// </summary>
		void OnTagUpdateScanned(String tag)
		{
			TagUpdateDummy.Focus();
			mInputMonitor.Disconnect();
			mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Unsubscribe(OnTagUpdateScanned);
			PleaseWaitRequest(false);

			if (!string.IsNullOrWhiteSpace(tag))
			{
				SelectedInventoryEditCopy.RfidTag = tag;
			}
		}

		/// <summary>
		/// Right-click resets the image's zoom and pan.
		/// </summary>
		private void OnImagePreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			DrawerImage.Reset();
		}
		/// <summary>
		/// Zooms 0.2 per wheel step, keeping the point under the cursor fixed. Zooming out stops
		/// once either scale is at or below 1. For example, at scale 1 with offset 0, cursor X 100
		/// gives an absolute X of 100; at scale 1.2 the offset becomes 100 - 120 = -20, so that
		/// point stays at 100.
		/// </summary>
		private void OnImageMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var zoomBorder = (ZoomBorder)sender;
			var child = zoomBorder.Child;
			if (child != null)
			{
				var scale = ZoomBorder.GetScaleTransform(child);
				var tt = ZoomBorder.GetTranslateTransform(child);

				double zoom = (e.Delta > 0) ? .2 : -.2;
				if (e.Delta <= 0 && (scale.ScaleX <= 1 || scale.ScaleY <= 1)) return;

				Point relative = e.GetPosition(child);
				double absoluteX = relative.X * scale.ScaleX + tt.X;
				double absoluteY = relative.Y * scale.ScaleY + tt.Y;

				scale.ScaleX += zoom;
				scale.ScaleY += zoom;

				tt.X = absoluteX - relative.X * scale.ScaleX;
				tt.Y = absoluteY - relative.Y * scale.ScaleY;
			}
		}

		/// <summary>
		/// Starts a pan by recording the mouse and translate offset and capturing the mouse, so
		/// moves outside the image still reach OnImageMouseMove.
		/// </summary>
		private void OnImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var zoomBorder = (ZoomBorder)sender;
			var child = zoomBorder.Child;
			if (child != null)
			{
				var tt = ZoomBorder.GetTranslateTransform(child);


				mStart = e.GetPosition(this);
				mOrigin = new Point(tt.X, tt.Y);
				this.Cursor = Cursors.Hand;
				child.CaptureMouse();
			}
		}

		private void OnImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var zoomBorder = (ZoomBorder)sender;
			var child = zoomBorder.Child;
			if (child != null)
			{
				child.ReleaseMouseCapture();
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Pans only while the mouse is captured. The offset is the start offset moved by however
		/// far the mouse has moved since the drag began.
		/// </summary>
		private void OnImageMouseMove(object sender, MouseEventArgs e)
		{
			var zoomBorder = (ZoomBorder)sender;
			var child = zoomBorder.Child;
			if (child != null && child.IsMouseCaptured)
			{
				var tt = ZoomBorder.GetTranslateTransform(child);
				Vector v = mStart - e.GetPosition(this);
				tt.X = mOrigin.X - v.X;
				tt.Y = mOrigin.Y - v.Y;
			}
		}
		/// <summary>
		/// Files over 4 * 1024 * 1024 = 4,194,304 bytes are refused. A loaded image shows at once,
		/// and its path and update time are kept so the next successful save uploads it.
		/// </summary>
		private void OnChangePhotoClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");

			var fd = new OpenFileDialog()
			{
				FileName = "New Image",
				DefaultExt = ".png",
				Filter = "All Picture Files(*.jpg, *.png, *.gif, *.bmp)|*.jpg; *.png; *.gif; *.bmp",
				RestoreDirectory = true

			};

			var result = fd.ShowDialog();
			if (result == true)
			{
				var path = fd.FileName;

				if (String.IsNullOrEmpty(path) || !File.Exists(path))
				{
					MessageBox.Show(GUIStrings.FailedToLoadImage, "", MessageBoxButton.OK);
				}

				if (path != null)
				{
					var file = new System.IO.FileInfo(path);
					if(file.Length > 4 * 1024 * 1024)
					{
						MessageBox.Show(GUIStrings.ImageTooLarge, "", MessageBoxButton.OK);
						return;
					}
				}
				var img = ImageFileSupport.GetImageSourceFromFile(path);
				if (img != null)
				{
					InventoryImageSource = img;
					PhotoUpdateFilePath = path;
					SelectedInventoryEditCopy.ImageUpdateTime = DateTime.UtcNow;
					PhotoUpdateToSend = true;
				}
				else
				{
					MessageBox.Show(GUIStrings.FailedToLoadImage, "", MessageBoxButton.OK);
				}
			}
		}
		/// <summary>
		/// Clears the shown photo and its update time and drops any pending upload.
		/// </summary>
		private void OnResetPhotoClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			InventoryImageSource = null;
			SelectedInventoryEditCopy.ImageUpdateTime = null;
			this.PhotoUpdateToSend = false;
		}

		/// <summary>
		/// Runs on the thread pool. Freezing lets the image be used on the UI thread. The result is
		/// applied only if the selection still has the same tool Id and serial number, compared
		/// case-insensitively, so a late load for an earlier selection is dropped. Exceptions in
		/// the dispatched action are swallowed.
		/// </summary>
		void SetInventoryImageSource(ToolIdentifier id, DateTime? imageUpdateTime)
		{
			ImageSource imgSource = mMediator.mAdminUpdater.GetInventoryPhoto(id, SelectedInventory.ImageUpdateTime);
			if (imgSource != null && imgSource.CanFreeze)
			{
				imgSource.Freeze();
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				try
				{
					if (SelectedInventory != null && SelectedInventory.Id == id.ToolId && SelectedInventory.Device.SerialNumber.Equals(id.SerialNumber, StringComparison.OrdinalIgnoreCase))
					{
						this.InventoryImageSource = imgSource;
					}
				}
				catch (Exception)
				{

				}
			}));
		}

		/// <summary>
		/// The alias version of the tool photo load. It is frozen for the UI thread and applied
		/// only if the selected item still has the same alias Id.
		/// </summary>
		void SetAliasImageSource(int aliasId, DateTime? imageUpdateTime)
		{
			ImageSource imgSource = mMediator.mAdminUpdater.GetAliasPhoto(aliasId, imageUpdateTime);
			if (imgSource != null && imgSource.CanFreeze)
			{
				imgSource.Freeze();
			}
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				try
				{
					if ((SelectedInventory != null) &&(SelectedInventory.AliasAssigned != null) && SelectedInventory.AliasAssigned.Id == aliasId)
					{
						this.InventoryImageSource = imgSource;
					}
				}
				catch (Exception)
				{

				}
			}));
		}
		
	}
}
