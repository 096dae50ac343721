/*
 * Declares the state the main admin window keeps between its handlers. It holds collection views
 * for each list it shows, the selected item for each tab with a second object of the same type
 * beside it, and flags that defer refreshes or suppress selection-change handling. It also holds
 * dashboard counters, report settings and references to child windows. Start values come only from
 * initializers or type defaults: references are null, bools false and ints zero. The window
 * implements INotifyPropertyChanged, and a gdi32 import for releasing GDI handles ends the class
 * body.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Serialization;

using ATC_Admin.BusinessClasses;

using DranoRio;
using DranoRio.DisplayClasses;

using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;

using AlriTra.Common;

namespace ATC_Admin
{
	/// <summary>
	/// Interaction logic for MainWindowLayout.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		private NotificationWindow	 mNotificationWindow		= null;
		#region Member Declarations
		/// <summary>
		/// Every ICollectionView field starts null rather than as an empty view, so reading
		/// CurrentItem or calling Refresh on one before it is assigned throws
		/// NullReferenceException.
		/// </summary>
		private ICollectionView		 mNotificationList			= null;

		private ICollectionView		 mListOfZones				= null;
		private ICollectionView		 mListOfLocalFileServers	= null;
		private ICollectionView		 mSelectableLocalFileServers= null;
		private ICollectionView		 mListOfLocalFileServersForAdmin = null;
		private AdminPreferences	 mCurrentAdminPreferences	= null;
		/// <summary>
		/// Public rather than private, unlike the surrounding members. Until it is assigned, it
		/// holds English, so comparisons against it treat English as the starting language.
		/// </summary>
		public Languages			 mOriginalAdminLanguage		= Languages.English;
		/// <summary>
		/// These settings objects for mail, service access, global device settings, banner and
		/// user-defined fields each start null, and nothing in their declarations links one to
		/// another.
		/// </summary>
		private SmtpParameters		 mEmailAccessParameters		= null;
		private DeviceServiceAccessDisplay mServiceAccessParameters	= null;
		private DeviceGlobalSettingsDisplay mDeviceGlobalParameters= null;
		private DeviceBanner			mBannerParameters		= null;
		private UserDefinedFieldsDisplay	mUserDefinedFields	= null;
		private DomainConfigWindow	 mDomainWindow				= null;
		private AuthenticationDataWindow mNewModeWindow			= null;
		private AuthenticationParameters mAuthenticationData	= null;
		/// <summary>
		/// Starts false, so the default is to include more than just the current logs.
		/// </summary>
		private bool				 mSystemLogsCurrentLogsOnly	= false;
		/// <summary>
		/// There are four separate SystemLogRequest fields: system, service and admin here, and
		/// device further down. Each starts null and is stored independently, so holding one
		/// request does not displace another.
		/// </summary>
		private	SystemLogRequest	 mSystemLogsPendingRequest	= null;
		private SystemLogRequest	 mServiceLogsPendingRequest = null;
		private SystemLogRequest	 mAdminLogsPendingRequest	= null;
		private LocalFileServerWindow	mLocalFileServerWindow			= null;
		private LocalFileServerDisplay	mCurrentSelectedLocalFileServer	= null;
		private ZoneDisplay				mSelectedZone					= null;
		private string					mZonesUserClue					= null;
		private ZoneDisplay				mSelectedZoneEditCopy			= null;
		private IssuedToolsPastDueTimeLengthDisplay	mIssuedToolsPastDueTimeLengthParameters	= null;
		private bool					mIgnoreDateChange				= false;

		private bool mHistoryTabDeferRefresh = false;

		//for zooming in on the image
		private Point mOrigin;
		/// <summary>
		/// Like mOrigin, this is a System.Windows.Point struct, not a reference, so it is never
		/// null and reads (0,0) until first assigned.
		/// </summary>
		private Point mStart;
		private string mLastFromDateChange = null;
		private string mLastToDateChange   = null;
		#region Current Box Images
		/// <summary>
		/// The two image paths are strings, while the two history-tab images below are ImageSource
		/// objects; the paths and the sources are stored separately.
		/// </summary>
		private string mCurrentOpenImage  = null;
		private string mCurrentCloseImage = null;
		private ImageSource mHistoryTabOpenImage  = null;
		private ImageSource mHistoryTabClosedImage= null;

		#endregion // Current Box Images

		private ICollectionView mListOfEvents = null;
		/// <summary>
		/// Both availability flags start false, so no image is treated as unavailable before
		/// anything sets them.
		/// </summary>
		private bool		 mClosedImageNotAvailable = false;
		private bool		 mOpenImageNotAvailable = false;
		private bool				mIsForensicModeOn				= false;
		private InventoryDisplay		mForensicsSelection				= null;

		/// <summary>
		/// All eight dashboard counters start at zero. The total box count is its own field, and
		/// nothing in the declarations computes it from the online and offline counts.
		/// </summary>
		private int					mAllBoxesOfflineCount		= 0;
		private int					mAllBoxesOnlineCount		= 0;
		private int					mAllBoxesCount				= 0;
		private int					mToolsIssued				= 0;
		private int					mToolsIssuedWithStatus		= 0;
		private int					mUsersWithTools				= 0;
		private int					mSystemsWithTools			= 0;
		private int					mManagedTools				= 0;

		private ICollectionView		mStatusButtonsView			= null;
		private ICollectionView		mListOfRecentEventsView			= null;
		private ICollectionView		mBoxesOnlineView			= null;
		private ICollectionView		mBoxesOfflineView			= null;
		private ICollectionView		mInventoryWithStatusView	= null;

		private bool mDashboardTabDeferRefresh	= false;

		/// <summary>
		/// Device, employee, group and location state share one layout: a selected item, a second
		/// object of the same type named as its edit copy, a relationships-edited flag, an
		/// adding-new flag and a selected flag.
		/// </summary>
		private DeviceDisplay	mSelectedDevice						= null;
		private DeviceDisplay	mSelectedDeviceEditCopy				= null;
		private bool			mSelectedDeviceRelationshipsEdited	= false;
		private bool			mAddingNewDevice					= false;
		private bool			mDeviceSelected						= false;
		private bool			mForceServiceSelector				= false;
		private SystemLogRequest mDeviceLogsPendingRequest			= null;

		private ICollectionView		mDevicesListView				= null;
		private ICollectionView		mDeviceEmployeesListView		= null;
		private ICollectionView		mDeviceResponsibleEmployeesListView	= null;
		private ICollectionView		mDeviceGroupsListView			= null;
		private ICollectionView		mDeviceInheritConfigGroupsListView	= null;
		private ICollectionView		mDeviceLocationsListView		= null;
		private ICollectionView		mDeviceNotificationsList		= null;
		private ICollectionView		mDeviceZonesView				= null;
		/// <summary>
		/// Paired with mPendingSelectedDevice below, which holds a DeviceDisplay apart from
		/// mSelectedDevice.
		/// </summary>
		private bool				mDevicePreviousNavigationWasCancelled = false;
		private bool				mDeviceTabDeferRefresh			= false;
		private DeviceDisplay		mPendingSelectedDevice			= null;

		/// <summary>
		/// Declared as a null List rather than an empty one, so calling Add or enumerating it
		/// before a list is assigned throws.
		/// </summary>
		private List<DependencyObject> mDeviceValidationItemList	= null;
		private bool					mDeviceIgnoreSelectionChanged	= false;

		private bool					mBiometricEnrollmentActive		= false;

		private EmployeeDisplay	mSelectedEmployee					= null;
		private EmployeeDisplay	mSelectedEmployeeEditCopy			= null;
		private bool			mSelectedEmployeeRelationshipsEdited	= false;
		private bool			mAddingNewEmployee					= false;
		private bool			mEmployeeSelected					= false;
		private System.Windows.Media.ImageSource mEmployeeImageSource		= null;
		private bool				mEmployeeShowDeactivated		= false;
		private bool				mBiometricsEnabled				= false;

		private ICollectionView		mEmployeeListView				= null;
		private ICollectionView		mEmployeeDeviceListView			= null;
		private ICollectionView		mEmployeeGroupListView			= null;
		private ICollectionView		mEmployeeAdminProfilesListView	= null;
		private ICollectionView		mEmployeeNotificationsList		= null;
		private ICollectionView		mEmployeeZonesView				= null;
		private bool				mEmployeePreviousNavigationWasCancelled = false;
		/// <summary>
		/// Each photo, print and face flag is paired with a payload field that shares its prefix: a
		/// file path string for the photo, and a byte array for the print and for the face
		/// template. Unlike most fields, these drop the m prefix.
		/// </summary>
		private bool				EmployeePhotoUpdateToSend		= false;
		private string				EmployeePhotoUpdateFilePath		= null;
		private bool				EmployeePrintUpdateToSend		= false;
		private byte[]				EmployeePrintTemplate			= null;
		private bool				EmployeeFaceUpdateToSend		= false;
		private byte[]				EmployeeFaceTemplate			= null;
		private bool					mEmployeeTabDeferRefresh			= false;
		private EmployeeDisplay			mPendingSelectedEmployee			= null;
		private bool					mEmployeeIgnoreSelectionChanged		= false;

		private GroupDisplay	mSelectedGroup						= null;
		private GroupDisplay	mSelectedGroupEditCopy				= null;
		private bool			mSelectedGroupRelationshipsEdited	= false;
		private bool			mAddingNewGroup						= false;
		private bool			mGroupSelected						= false;

		private ICollectionView		mGroupsListView					= null;
		private ICollectionView		mGroupEmployeesListView			= null;
		private ICollectionView		mGroupLocationsListView			= null;
		private ICollectionView		mGroupDevicesListView			= null;
		private ICollectionView		mGroupNotificationsList			= null;
		private ICollectionView		mGroupZonesView					= null;
		private bool				mGroupPreviousNavigationWasCancelled = false;
		private bool				mGroupTabDeferRefresh			= false;
		private bool				mGroupIgnoreSelectionChanged	= false;
		private GroupDisplay		mPendingSelectedGroup			= null;

		/// <summary>
		/// A single flag covers all admin profiles, rather than one per selected item as with the
		/// devices, employees and groups.
		/// </summary>
		private bool				mProfilesEdited					= false;
		private ICollectionView		mAdminProfilesListView			= null;

		#region Log Search Members
		//Defines the filter settings for the action search
		private List<ActionItem>	mLogActionFilters				= null;
		#endregion // Log Search Members

		private ReportDescriptionWindow mReportDescriptionWindow	= null;
		#region Reports Members
		private string					mCustomReportName			= null;
		private ICollectionView			mReportsListView			= null;
		private ReportDisplay			mSelectedReport				= null;
		private bool					mIsReportCustom				= false;
		private bool					mReportTypeDrawerFilterVisible	= false;
		private bool					mReportShowStartDate		= false;
		private bool					mReportShowEndDate			= false;
		private bool					mReportShowInterval			= false;
		/// <summary>
		/// Starts false, so the report DLL counts as unverified until something sets the flag.
		/// </summary>
		private bool					mReportDLLVerified			= false;
		private bool					mEditingScheduledReport		= false;
		private ScheduledReportDisplay	mSelectedScheduledReportEditCopy = null;
		private string					mReportsUserClue			= null;

		private ICollectionView			mScheduledReportsListView	= null;
		private ICollectionView			mReportsDestEmployeeListView= null;
		private ICollectionView			mReportsDestGroupListView	= null;

		private bool					mReportSelected				= false;
		/// <summary>
		/// This type matches what TimeZoneInfo.GetSystemTimeZones returns; the cultures list below
		/// is a mutable List instead.
		/// </summary>
		private ReadOnlyCollection<TimeZoneInfo> mSystemTimeZones	= null;
		private List<System.Globalization.CultureInfo> mSystemCultures = null;
		private TimeSpanDisplay			mInterval					= null;
		private bool					mReportIsForwardLooking		= false;
		#endregion // Reports Members
		#region Custom Tool Status Members
		/// <summary>
		/// Holds the one status type chosen for editing; the background popup flag below starts
		/// hidden.
		/// </summary>
		private	StatusTypeDisplay		mSelectedStatusForEdit		= null;
		private bool					mStatusShowBackgroundPopup	= false;
		//This is the helper class that encapsulates the logic of displaying the custom toolStatuses
		//including conversion of the status background from a single colored string rep to 
		//to a colored background image which supports gradients
		private CustomStatusManager		mStatusManager				= null;
		#endregion // Custom Tool Status Members

		private ToolAliasWindow			mToolAliasWindow			= null;
		private InventoryAliasDisplay	mCurrentSelectedToolAlias	= null;
		private ICollectionView			mListOfToolAliases			= null;

		/// <summary>
		/// Inventory keeps the same deferred-refresh flag as the other tabs, plus an options object
		/// and a selected item, both initially null.
		/// </summary>
		private bool					mInventoryDeferRefresh		= false;
		private InventoryOptions		mInventoryOptions			= null;
		private ICollectionView			mListOfInventoryView		= null;
		private InventoryDisplay		mSelectedInventory			= null;
		private ToolTransferWindow		mToolTransferWindow			= null;

		private LocationDisplay				mSelectedLocation					= null;
		private LocationDisplay				mSelectedLocationEditCopy			= null;
		private bool						mSelectedLocationRelationshipsEdited = false;
		/// <summary>
		/// Separate flags track the parent-location items and the child-location items, and both
		/// start inactive.
		/// </summary>
		private bool						mParentLocationItemsActive			= false;
		private bool						mChildLocationItemsActive			= false;
		private bool						mAddingNewLocation					= false;
		private bool						mLocationSelected					= false;

		private ICollectionView				mLocationParentListView				= null;
		private ICollectionView				mLocationChildListView				= null;
		private ICollectionView				mLocationDeviceListView				= null;
		private ICollectionView				mLocationGroupListView				= null;
		private ICollectionView				mLocationListOfParentsForChildView	= null;
		private ICollectionView				mLocationListOfChildrenForParentView = null;
		private ICollectionView				mLocationZonesView					= null;
		/// <summary>
		/// This name is spelled "Canceled" with one l, whereas the device, employee and group
		/// counterparts use "Cancelled", so a search for one spelling misses the other.
		/// </summary>
		private bool						mLocationPreviousNavigationWasCanceled = false;

		private bool						mLocationsTabDeferRefresh			= false;
		private LocationDisplay				mPendingSelectedLocation			= null;

		private ICollectionView				mListOfDeviceProfiles				= null;
		#endregion // Member Declarations


		/// <summary>
		/// Readonly and initialized to null, so only a constructor can give it a value. After
		/// construction it cannot be replaced. The same holds for mInputMonitor.
		/// </summary>
		private readonly AdminMediator		mMediator	= null;
		/// <summary>
		/// With no access modifier it is private by default, like the other members.
		/// </summary>
		ReportViewingWindow					mReportViewingWindow = null;

		private readonly AdminInputMonitor	mInputMonitor	= null;

		//global mutex
		private System.Threading.Mutex mMutex				= null;
		/// <summary>
		/// An array rather than a list; it is null, not empty, until assigned, so its Length cannot
		/// be read before then.
		/// </summary>
		private string[]					mSerialNumbersOnline= null;
		private LoginWindow					mLogin				= null;

		private bool						mIssuesActive		= false;
		private bool						mSkipDisconnect		= false;

		/// <summary>
		/// These have no initializer, so both read zero until set; as ints, any value stored here
		/// has no fractional part.
		/// </summary>
		private int							mHalfWidth;
		private int							mHalfHeight;

		/// <summary>
		/// Breaks the m prefix convention. It holds a single DataGrid reference, so at most one
		/// grid is remembered at a time.
		/// </summary>
		private System.Windows.Controls.DataGrid lastSortedGrid = null;

		/// <summary>
		/// DeleteObject from gdi32 releases a GDI object handle such as a bitmap handle. Its bool
		/// return is marshaled by default as a four-byte Win32 BOOL, and it is false when the
		/// handle is not valid or is still selected into a device context.
		/// </summary>
		[DllImport("gdi32.dll")] 
		public static extern bool DeleteObject(IntPtr hObject); 
	}
}
