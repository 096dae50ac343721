/*
 * Provides the group tab's bindable state: the selected group with its edit copy, edit and
 * selection flags, and the views for the group list and its employees, locations, devices and
 * notifications. Each setter stores its backing field and raises PropertyChanged through
 * OnPropertyChanged so that XAML bindings update. The group list filter hides groups the current
 * employee cannot view or that are deactivated, and matches the rest by name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ATC_Admin;
using DranoRio;
using DranoRio.DisplayClasses;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Notifies only when the reference actually changes, so assigning the same group again
        /// raises no change.
        /// </summary>
        public GroupDisplay SelectedGroup
        {
            get
            {
                return mSelectedGroup;
            }
            set
            {
                if (mSelectedGroup != value)
                {
                    mSelectedGroup = value;
                    OnPropertyChanged("SelectedGroup");
                }
            }
        }

        /// <summary>
        /// Holds the editable copy that the form binds to, separate from SelectedGroup, so that
        /// changes can be discarded without touching the listed item.
        /// </summary>
        public GroupDisplay SelectedGroupEditCopy
        {
            get
            {
                return mSelectedGroupEditCopy;
            }
            set
            {
                if (mSelectedGroupEditCopy != value)
                {
                    mSelectedGroupEditCopy = value;
                    OnPropertyChanged("SelectedGroupEditCopy");
                }
            }
        }

        public bool SelectedGroupRelationshipsEdited
        {
            get
            {
                return mSelectedGroupRelationshipsEdited;
            }
            set
            {
                if (mSelectedGroupRelationshipsEdited!= value)
                {
                    mSelectedGroupRelationshipsEdited = value;
                    OnPropertyChanged("SelectedGroupRelationshipsEdited");
                }
            }
        }

        /// <summary>
        /// Unlike the selection properties, this raises PropertyChanged on every assignment, even
        /// when the value is the same.
        /// </summary>
        public bool AddingNewGroup
        {
            get
            {
                return mAddingNewGroup;
            }
            set
            {
                mAddingNewGroup = value;
                OnPropertyChanged("AddingNewGroup");
            }
        }

        public bool GroupSelected
        {
            get
            {
                return mGroupSelected;
            }
            set
            {
                mGroupSelected = value;
                OnPropertyChanged("GroupSelected");
            }
        }

        public System.ComponentModel.ICollectionView GroupsListView
        {
            get
            {
                return mGroupsListView;
            }
            set
            {
                mGroupsListView = value;
                OnPropertyChanged("GroupsListView");
            }
        }

        /// <summary>
        /// Hidden or deactivated groups are excluded before the name test. The name test is a
        /// case-insensitive substring match, so "ops" matches a group named "DevOps Team".
        /// </summary>
        private bool GroupsListViewFilter(Object item)
        {
            GroupDisplay emp = item as GroupDisplay;
            if (!emp.ViewableToCurrentEmployee || emp.Deactivated)
            {
                return false;
            }

            return emp.Name.IndexOf(GroupFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The view setters here notify on every assignment, so replacing a view with a newly built
        /// one always rebinds the grid.
        /// </summary>
        public System.ComponentModel.ICollectionView GroupEmployeesListView
        {
            get
            {
                return mGroupEmployeesListView;
            }
            set
            {
                mGroupEmployeesListView = value;
                OnPropertyChanged("GroupEmployeesListView");
            }
        }

        public System.ComponentModel.ICollectionView GroupLocationsListView
        {
            get
            {
                return mGroupLocationsListView;
            }
            set
            {
                mGroupLocationsListView = value;
                OnPropertyChanged("GroupLocationsListView");
            }
        }

        public System.ComponentModel.ICollectionView GroupDevicesListView
        {
            get
            {
                return mGroupDevicesListView;
            }
            set
            {
                mGroupDevicesListView = value;
                OnPropertyChanged("GroupDevicesListView");
            }
        }

        public System.ComponentModel.ICollectionView GroupNotificationsList
        {
            get
            {
                return mGroupNotificationsList;
            }
            set
            {
                mGroupNotificationsList = value;
                OnPropertyChanged("GroupNotificationsList");
            }
        }
    }
}
