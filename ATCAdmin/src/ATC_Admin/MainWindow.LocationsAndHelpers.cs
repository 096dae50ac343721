/*
 * Runs the work-locations tab of the admin window: selecting, adding, validating and saving parent
 * and child locations, plus shared helpers for the wait overlay, delayed list filtering and
 * shutdown. Selection goes through LocationUpdateDisplayForSelectionChanged, which keeps
 * SelectedLocation and a separate edit copy, SelectedLocationEditCopy, that takes the user's
 * changes. LocationSaveChanges checks the copy for name clashes and removed assignments, then
 * LocationSendUpdateToService builds the service object from the copy and the mediator's display
 * collections. An assignment counts as removed when an item's Freeze flag is set but its current
 * IsAssignedToSelectedLocation flag is cleared. The collection views are built once, on the first
 * visit to the tab, and refreshed there when a deferred refresh is pending.
 */
namespace ATC_Admin {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using ATC_Admin.BusinessClasses;
	using DranoRio;
	using DranoRio.DisplayClasses;
	using AtcDataContracts;
	using AlriTra.Common;
	using Common.Resources;

	/// <summary>
	///   Interaction logic for MainWindowLayout.xaml.
	/// </summary>
	public partial class MainWindow : INotifyPropertyChanged {
		/// <summary>
		/// Returns true only when the service update succeeds; it returns false on a validation
		/// error, on a clash with an active location's name, when the user declines any prompt, or
		/// when the service call fails. Strings are trimmed first so the name comparison below uses
		/// the trimmed name.
		/// </summary>
		private bool LocationSaveChanges() {
			SelectedLocationEditCopy.TrimAllStringProperties();

			if (LocationAnyValidationErrors()) {
				MessageBox.Show(GetLocationValidationErrors());
				return false;
			}

			// Name clashes are looked for only among locations of the same type; any type other
			// than Parent or Child throws before anything is shown or sent.
			var locationsInSystem = SelectedLocationEditCopy.Type == LocationTypes.Parent
				? mMediator.ParentLocationsInSystemDisplay
				: SelectedLocationEditCopy.Type == LocationTypes.Child
					? mMediator.ChildLocationsInSystemDisplay
					: throw new NotImplementedException(string.Format(
							"Location type {0} is not supported in LocationSaveChanges routine",
							SelectedLocationEditCopy.Type.ToString()));

			// Case-insensitive match on name that skips the location itself by Id, so editing "Bay
			// 1" finds an existing "BAY 1" that has another Id.
			var activeLocation =
				locationsInSystem.FirstOrDefault(
					loc =>
					loc.Name.Equals(SelectedLocationEditCopy.Name, StringComparison.OrdinalIgnoreCase)
					&& loc.Id != SelectedLocationEditCopy.Id);
			if (activeLocation != null) {
				if (activeLocation.Deactivated) {
					if (MessageBox.Show(GUIStrings.DeactivatedLocationExists, string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.No) {
						return false;
					}

					// The user chose to revive the deactivated location: the current edit is
					// released, the edit copy is switched to the deactivated location with
					// Deactivated cleared, and the user's edits are applied over it, so the save
					// now carries that location's data instead of adding a new one.
					var saveOrigin = SelectedLocationEditCopy;
					SelectedLocation.DoneWithEdits();
					SelectedLocationEditCopy = (LocationDisplay)activeLocation.GetEditCopy();
					SelectedLocationEditCopy.Deactivated = false;
					SelectedLocationEditCopy.Update(saveOrigin);
					AddingNewLocation = false;
				} else {
					MessageBox.Show(GUIStrings.ActiveLocationExists, string.Empty, MessageBoxButton.OK);
					return false;
				}
			}

			// For a parent, the removed relationships are child locations; for a child they are
			// parent locations.
			IEnumerable<LocationDisplay> removedLocations;
			if (SelectedLocation.Type == LocationTypes.Parent) {
				removedLocations =
					mMediator.ChildLocationsInSystemDisplay.Where(l => l.LocationIsAssignedFreeze && !l.IsAssignedToSelectedLocation)
					         .ToList();
			} else {
				removedLocations =
					mMediator.ParentLocationsInSystemDisplay.Where(l => {
						                               return l.LocationIsAssignedFreeze && !l.IsAssignedToSelectedLocation;
						                      })
					         .ToList();
			}
			// The warning appears only when the mediator reports issued tools for the removed
			// locations; the prompt shows both the tool count and the number of removed locations.
			if (removedLocations.Count() > 0) {
				var issuedToolsCount = mMediator.LocationsIssuedToolsFromLocationCount(removedLocations, SelectedLocation);
				if (issuedToolsCount > 0) {
					var displayText = string.Format(GUIStrings.LocationsRemovedFromLocationsWithIssuedTools, issuedToolsCount, removedLocations.Count());
					if (MessageBoxResult.Yes != MessageBox.Show(displayText, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)) {
						Log.Write("Save cancelled by user after LocationsIssuedToolsFromLocationCount Are You Sure prompt");
						return false;
					}
				}
			}

			/* Devices removed from location with issued tools check */
			var removedDevices =
				mMediator.DevicesInSystemDisplay.Where(d => d.IsAssignedToSelectedLocationFreeze && !d.IsAssignedToSelectedLocation)
				         .ToList();
			// Devices and groups are checked the same way for both location types, each behind its
			// own Yes/No prompt.
			if (removedDevices.Count > 0) {
				var issuedToolsCount = mMediator.LocationIssuedToolsFromDevicesCount(SelectedLocation, removedDevices);
				if (issuedToolsCount > 0) {
					var displayText = string.Format(GUIStrings.DevicesRemovedFromLocationWithIssuedTools, issuedToolsCount, removedDevices.Count());
					if (MessageBoxResult.Yes != MessageBox.Show(displayText, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)) {
						Log.Write("Save cancelled by user after LocationIssuedToolsFromDevicesCount Are You Sure prompt");
						return false;
					}
				}
			}

			/* Groups removed from location with issued tools check */
			var removedGroups =
				mMediator.GroupsInSystemDisplay.Where(
					         g => g.IsAssignedToSelectedLocationFreeze && !g.IsAssignedToSelectedLocation)
				         .ToList();
			if (removedGroups.Count > 0) {
				var issuedToolsCount = mMediator.LocationIssuedToolsFromGroupsCount(SelectedLocation, removedGroups);
				if (issuedToolsCount > 0) {
					var displayText = string.Format(GUIStrings.GroupsRemovedFromLocationWithIssuedTools, issuedToolsCount, removedGroups.Count());
					if (MessageBoxResult.Yes != MessageBox.Show(displayText, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)) {
						Log.Write("Save cancelled by user after LocationIssuedToolsFromGroupsCount Are You Sure prompt");
						return false;
					}
				}
			}


			// Any failure from the service gets the same generic message.
			if (LocationSendUpdateToService()) {
				return true;
			}
			MessageBox.Show(GUIStrings.FailedToSaveChanges);
			return false;
		}

		/// <summary>
		/// Discarding a new location clears the selection; otherwise a fresh edit copy is built
		/// from SelectedLocation, which drops the edits in the old copy.
		/// </summary>
		private void LocationClearChanges() {
			if (AddingNewLocation) {
				AddingNewLocation = false;
				LocationUpdateDisplayForSelectionChanged(null);
			} else {
				LocationUpdateDisplayForSelectionChanged(SelectedLocation);
			}
		}

		/// <summary>
		/// The wait overlay is shown and hidden under the same key, UpdatingWorkLocation. A parent
		/// sends its devices, groups and child locations; a child sends only its parent locations,
		/// with empty device and group arrays. Deactivated items are never sent.
		/// </summary>
		private bool LocationSendUpdateToService() {
			PleaseWaitRequest(true, GUIStrings.UpdatingWorkLocation);

			var employeeIdThatMadeChange = mMediator.EmployeeCurrent.EmployeeCurrent.Id;
			var wcfLocation = SelectedLocationEditCopy.ToWcfNoRelationships(employeeIdThatMadeChange);

			if (SelectedLocationEditCopy.Type == LocationTypes.Parent) {
				wcfLocation.Devices = mMediator.DevicesInSystemDisplay.Where(dev => dev.IsAssignedToSelectedLocation && !dev.Deactivated)
				                               .Select(dev => dev.SerialNumber)
				                               .ToArray();

				wcfLocation.Groups = mMediator.GroupsInSystemDisplay.Where(grp => grp.IsAssignedToSelectedLocation && !grp.Deactivated)
				                              .Select(grp => grp.Id)
				                              .ToArray();

				wcfLocation.Locations = mMediator.ChildLocationsInSystemDisplay.Where(loc => loc.IsAssignedToSelectedLocation && !loc.Deactivated)
				                                 .Select(loc => loc.ToWcfNoRelationships(employeeIdThatMadeChange))
				                                 .ToArray();
			} else if (SelectedLocationEditCopy.Type == LocationTypes.Child) {
				wcfLocation.Locations = mMediator.ParentLocationsInSystemDisplay.Where(loc => loc.IsAssignedToSelectedLocation && !loc.Deactivated)
				                                 .Select(loc => loc.ToWcfNoRelationships(employeeIdThatMadeChange))
				                                 .ToArray();
				wcfLocation.Devices = new string[] { };
				wcfLocation.Groups = new int[] { };
			} else {
				throw new NotImplementedException(string.Format(
						"Location type {0} not supported in SendLocationUpdateToService",
						SelectedLocationEditCopy.Type.ToString()));
			}

			// A return of -1 means failure; any other value is the Id of the saved location.
			var updatedId = mMediator.mAdminUpdater.UpdateWorkLocationToService(wcfLocation);

			if (updatedId != -1) {
				var isLocationNew = false;

				// Id -1 marks a location that has not been saved yet, as LocationStartAddingNew
				// creates it; the returned Id is written back so LocationUpdated and the lookup
				// below use the service's Id.
				if (wcfLocation.Id == -1) {
					SelectedLocation.DoneWithEdits();
					AddingNewLocation = false;
					isLocationNew = true;
					wcfLocation.Id = updatedId;
				}

				SelectedLocationEditCopy.IsChanged = false;
				SelectedLocationRelationshipsEdited = false;

				mMediator.LocationUpdated(wcfLocation);

				// Moves the list selection to the newly saved entry; if no item with that Id is in
				// the collection, the selection becomes null.
				if (isLocationNew) {
					if (wcfLocation.Type == (int)LocationTypes.Parent) {
						var updatedLocation = mMediator.ParentLocationsInSystemDisplay.FirstOrDefault(pl => pl.Id == wcfLocation.Id);
						ParentLocationsListBox.SelectedItem = updatedLocation;
					} else {
						var updatedLocation = mMediator.ChildLocationsInSystemDisplay.FirstOrDefault(cl => cl.Id == wcfLocation.Id);
						ChildLocationsListBox.SelectedItem = updatedLocation;
					}
				}
			} else {
				Log.Write("Failed to update location to service");
			}


			PleaseWaitRequest(false, GUIStrings.UpdatingWorkLocation);


			return updatedId != -1;
		}

		/// <summary>
		/// Called each time the tab is opened. The main lists use the default views, which are
		/// shared with any other binding to the same collection, while the related lists get their
		/// own CollectionViewSource views so their filter and sort stay separate from the main
		/// lists even on the same source.
		/// </summary>
		private void LocationOnPageSelected() {
			Log.Write("Page Selected");
			if (mFirstTimeLocationsTab) {
				mFirstTimeLocationsTab = false;
				mLocationsTabDeferRefresh = false;
				LocationParentListView = CollectionViewSource.GetDefaultView(mMediator.ParentLocationsInSystemDisplay);
				LocationParentListView.Filter = LocationParentListViewFilter;
				LocationParentListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				LocationChildListView = CollectionViewSource.GetDefaultView(mMediator.ChildLocationsInSystemDisplay);
				LocationChildListView.Filter = LocationChildListViewFilter;
				LocationChildListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				ParentLocationsListBox.SelectedItem = null;
				ChildLocationsListBox.SelectedItem = null;

				// Both related-location views use the same filter.
				LocationListOfParentsForChildView = new CollectionViewSource { Source = mMediator.ParentLocationsInSystemDisplay }.View;
				LocationListOfParentsForChildView.Filter = LocationListOfRelatedLocationsViewFilter;
				LocationListOfParentsForChildView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				LocationListOfChildrenForParentView = new CollectionViewSource { Source = mMediator.ChildLocationsInSystemDisplay }.View;
				LocationListOfChildrenForParentView.Filter = LocationListOfRelatedLocationsViewFilter;
				LocationListOfChildrenForParentView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				LocationDeviceListView = new CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
				LocationDeviceListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				LocationGroupListView = new CollectionViewSource { Source = mMediator.GroupsInSystemDisplay }.View;
				LocationGroupListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				LocationZonesView = new CollectionViewSource { Source = mMediator.ZonesInSystemDisplay }.View;
				LocationZonesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

				// A selection asked for by LocationJumpToSelectedLocation before the views existed
				// is applied again here, after the list selections were cleared above.
				if (mPendingSelectedLocation != null) {
					if (mPendingSelectedLocation.Type == LocationTypes.Parent) {
						ParentLocationsListBox.SelectedItem = mPendingSelectedLocation;
					} else if (mPendingSelectedLocation.Type == LocationTypes.Child) {
						ChildLocationsListBox.SelectedItem = mPendingSelectedLocation;
					}
				}
			}

			if (mLocationsTabDeferRefresh) {
				mLocationsTabDeferRefresh = false;
				/* Refresh all the displays, this is necessary because the collectionview does not respond to observablecollection changes if it's not enabled */
				LocationParentListView.Refresh();
				LocationChildListView.Refresh();
				LocationListOfParentsForChildView.Refresh();
				LocationListOfChildrenForParentView.Refresh();
				LocationDeviceListView.Refresh();
				LocationGroupListView.Refresh();
			}
		}

		/// <summary>
		/// Called after each selection change; the four related-item views are passed on, while the
		/// zones view is not.
		/// </summary>
		private void LocationRefreshAltViews() {
			RefreshIfViewIsAltSorted(LocationListOfParentsForChildView);
			RefreshIfViewIsAltSorted(LocationListOfChildrenForParentView);
			RefreshIfViewIsAltSorted(LocationDeviceListView);
			RefreshIfViewIsAltSorted(LocationGroupListView);
		}

		/// <summary>
		/// Returns true when nothing is pending, or when the user saves successfully or discards;
		/// it returns false on Cancel or when the save fails. A validation error alone is enough to
		/// bring up the prompt.
		/// </summary>
		private Boolean LocationAreEditsResolved() {
			if (SelectedLocationEditCopy != null) {
				if (SelectedLocationEditCopy.IsChanged || SelectedLocationRelationshipsEdited || AddingNewLocation
				    || LocationAnyValidationErrors()) {
					switch (MessageBox.Show(GUIStrings.SaveChangesPrompt, string.Empty, MessageBoxButton.YesNoCancel)) {
						case MessageBoxResult.Yes:
							if (!LocationSaveChanges()) {
								return false;
							}

							break;
						case MessageBoxResult.No:
							LocationClearChanges();
							break;
						default:
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Only the name box's binding errors are checked.
		/// </summary>
		private bool LocationAnyValidationErrors() {
			return Validation.GetHasError(LocationNameBox);
		}

		/// <summary>
		/// Returns the message of the first error only, or an empty string when there is none.
		/// </summary>
		private string GetLocationValidationErrors() {
			var errorList = Validation.GetErrors(LocationNameBox);
			if (errorList.Count > 0) {
				return (string)errorList[0].ErrorContent;
			}
			return string.Empty;
		}

		/// <summary>
		/// Clears the list selection for the new type first. The flag is set when the new type
		/// differs from the currently selected location's type.
		/// </summary>
		private void LocationStartAddingNew(LocationTypes type) {
			if (type == LocationTypes.Parent) { ParentLocationsListBox.SelectedItem = null; } else { ChildLocationsListBox.SelectedItem = null; }

			if (SelectedLocation != null && SelectedLocation.Type != type) { mLocationPreviousNavigationWasCanceled = true; }

			// A new location has Id -1, an empty name, both flags false, and the current
			// employee's zone.
			var newLocation = new LocationDisplay(-1, type, string.Empty, false, false, EmployeeCurrent.EmployeeCurrent.Zone,
			                                      EmployeeCurrent);

			// This builds the edit copy, so IsChanged can only be set after it; marking the copy
			// changed makes the unsaved-edits prompt appear even before anything is typed.
			LocationUpdateDisplayForSelectionChanged(newLocation);
			AddingNewLocation = true;
			SelectedLocationEditCopy.IsChanged = true;
			LocationNameBox.Focus();
		}

		/// <summary>
		/// Releases edits on the previous selection, then either builds a fresh edit copy for the
		/// new one or, when given null, clears the selection. The null branch reads
		/// SelectedLocation.Type, so a location must already be selected when null is passed.
		/// </summary>
		private void LocationUpdateDisplayForSelectionChanged(LocationDisplay selectedLocation) {
			if (SelectedLocation != null) {
				SelectedLocation.DoneWithEdits();
			}

			if (selectedLocation != null) {
				SelectedLocation = selectedLocation;
				SelectedLocationEditCopy = (LocationDisplay)selectedLocation.GetEditCopy();
				SelectedLocationRelationshipsEdited = false;

				// For a parent the child list is deselected; an unsaved parent (Id -1) disables
				// the child items, and tab index 3 falls back to 0. A child always moves to tab
				// index 3.
				if (selectedLocation.Type == LocationTypes.Parent) {
					mMediator.ChangeSelectedParentLocation(SelectedLocation);

					ParentLocationItemsActive = true;
					ChildLocationsListBox.SelectedItem = null;

					if (selectedLocation.Id == -1) { ChildLocationItemsActive = false; }

					if (LocationsTabControl.SelectedIndex == 3) { LocationsTabControl.SelectedIndex = 0; }
				} else if (selectedLocation.Type == LocationTypes.Child) {
					mMediator.ChangeSelectedChildLocation(SelectedLocation);

					ChildLocationItemsActive = true;
					ParentLocationsListBox.SelectedItem = null;

					if (selectedLocation.Id == -1) { ParentLocationItemsActive = false; }

					LocationsTabControl.SelectedIndex = 3;
				} else {
					throw new NotImplementedException(string.Format(
							"Location type 0 not supported in location list box selected changed event",
							selectedLocation.Type.ToString()));
				}

				LocationSelected = true;
				LocationRefreshAltViews();
			} else {
				if (SelectedLocation.Type == LocationTypes.Parent) {
					ParentLocationItemsActive = false;
				} else {
					ChildLocationItemsActive = false;
				}
				SelectedLocation = null;
				SelectedLocationEditCopy = null;
				SelectedLocationRelationshipsEdited = false;
				LocationSelected = false;
			}
		}

		/// <summary>
		/// Clears the list's filter text so the location is not hidden by it, then selects it only
		/// if it still passes the rest of the filter. The location is also stored as pending so
		/// LocationOnPageSelected can apply it again after switching to the page.
		/// </summary>
		private void LocationJumpToSelectedLocation(LocationDisplay location) {
			if (location != null) {
				if (location.Type == LocationTypes.Parent) {
					ParentLocationFilterBox.Text = "";
					if (LocationParentListViewFilter(location)) {
						ParentLocationsListBox.SelectedItem = location;
						mPendingSelectedLocation = location;
						WorkLocationsPage.IsSelected = true;
					}
				} else if (location.Type == LocationTypes.Child) {
					ChildLocationFilterBox.Text = "";

					if (LocationChildListViewFilter(location)) {
						ChildLocationsListBox.SelectedItem = location;
						mPendingSelectedLocation = location;
						WorkLocationsPage.IsSelected = true;
					}
				}
			}
		}

		/// <summary>
		/// Marks the event handled, then ignores double-clicks that do not land inside a row, such
		/// as on a header or scrollbar; a null source goes on to the selected item.
		/// </summary>
		private void LocationOnGridDoubleClick(object sender, MouseButtonEventArgs e) {
			e.Handled = true;

			if (e.OriginalSource != null && !(ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow)) {
				return;
			}

			var dataGrid = (DataGrid)sender;
			var itemCollection = (ICollectionView)dataGrid.ItemsSource;
			var location = (LocationDisplay)dataGrid.SelectedItem;

			if (location != null) {
				LocationJumpToSelectedLocation(location);
			}
		}

		public EmployeeCurrentDisplay EmployeeCurrent {
			get {
				return mMediator.EmployeeCurrent;
			}
		}

		public ICollectionView ListOfDeviceProfiles {
			get {
				return mListOfDeviceProfiles;
			}
			set {
				mListOfDeviceProfiles = value;
				OnPropertyChanged("ListOfDeviceProfiles");
			}
		}

		/// <summary>
		/// Keeps employees that are not deactivated and whose number is not the web service
		/// account's number; the item is treated as an EmployeeDisplay.
		/// </summary>
		public bool ActiveEmployeesFilter(object item) {
			var device = item as EmployeeDisplay;
			return
				!device.Deactivated
				&& device.Number != AtcAdminDatabase.AdminConsts.WebService;
		}

		/// <summary>
		/// Offers to start the program again with the -config argument, then logs, flushes the log
		/// and shuts down whatever the answer was.
		/// </summary>
		private static void ApplicationShutdown() {
			if (MessageBox.Show(GUIStrings.ServiceConnectionFailed, string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
				Process.Start(".\\Atc Admin.exe", "-config");
			}

			Log.Write(Log.Type.Error, "Failed to connect to the service.  The application will now close.");
			Log.Flush();
			if (Application.Current != null) {
				Application.Current.Shutdown();
			}
		}

		/// <summary>
		/// Each call starts the one-second timer again. The tick handler is attached only when the
		/// timer is not enabled, and the tick removes it, so repeated calls never stack handlers.
		/// </summary>
		private void StartFilterDelay() {
			if (!mFilterDelay.IsEnabled) {
				mFilterDelay.Tick += OnFilterDelayTick;
				mFilterDelay.Interval = new TimeSpan(0, 0, 1);
			}

			mFilterDelay.Start();
		}

		/// <summary>
		/// Refreshes only the view on the visible page, taking the first match in this order.
		/// </summary>
		private void OnFilterDelayTick(object sender, EventArgs e) {
			mFilterDelay.Stop();
			mFilterDelay.Tick -= OnFilterDelayTick;

			if (ListOfEvents != null && HistoryPage.IsSelected) {
				ListOfEvents.Refresh();
			} else if (ListOfInventoryView != null && ToolSearchPage.IsSelected) {
				ListOfInventoryView.Refresh();
			} else if (ListOfToolAliases != null && ToolAliasTab.IsSelected) {
				ListOfToolAliases.Refresh();
			} else if (NotificationList != null && NotificationsTab.IsSelected) {
				NotificationList.Refresh();
			}
		}

		/// <summary>
		/// The client name is also used as the display text.
		/// </summary>
		private void PleaseWaitRequest(bool visible, string client) {
			PleaseWaitRequest(visible, client, client);
		}

		/// <summary>
		/// Keeps a list of clients waiting on the overlay. Showing adds an entry; hiding removes
		/// every entry for that client, or all entries when client is null, and the overlay stays
		/// up with the latest remaining text. Example: A shown, then B shown, then B hidden leaves
		/// A's text on screen.
		/// </summary>
		private void PleaseWaitRequest(bool visible, string client, string displayText) {
			if (visible) {
				PleaseWaitText.Text = displayText;
				PleaseWaitScreen.Visibility = Visibility.Visible;

				mPleaseWaitClients.Add(new PleaseWaitClient { Client = client, DisplayText = displayText });
			} else {
				if (client == null) {
					mPleaseWaitClients.Clear();
				} else {
					mPleaseWaitClients.RemoveAll(c => c.Client == client);
				}

				if (mPleaseWaitClients.Count == 0) {
					PleaseWaitScreen.Visibility = Visibility.Collapsed;
				} else {
					PleaseWaitText.Text = mPleaseWaitClients.Last().DisplayText;
				}
			}

			this.Refresh();
		}

		/// <summary>
		/// Follows only the first child at each level and returns the first ScrollViewer on that
		/// chain, or null when the chain ends without one.
		/// </summary>
		private ScrollViewer ScrollViewerFromFrameworkElement(FrameworkElement frameworkElement) {
			if (VisualTreeHelper.GetChildrenCount(frameworkElement) == 0) {
				return null;
			}

			var firstChild = VisualTreeHelper.GetChild(frameworkElement, 0) as FrameworkElement;
			if (firstChild == null) {
				return null;
			}
			if (firstChild is ScrollViewer) {
				return firstChild as ScrollViewer;
			}
			return ScrollViewerFromFrameworkElement(firstChild);
		}
	}
}
