using AlriTra.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Transactions;

using AtcAdminDatabase;
using AtcDataContracts;
using DranoRio;
using Common;
using Resources = Common.Resources;
using Group = AtcAdminDatabase.Group;

namespace AtcSystemService
{
	public partial class Mediator : IDisposable
	{
		#region Name lockers

		private NamedLocker mNamedLocker = new NamedLocker();
#if false // the GetLock/RunWithLock NamedLocker of Mediator.LocksAndScheduledReports.cs is the one every caller uses
		private class NamedLocker
		{
			private Dictionary<object, NamedLock> mLockList = new Dictionary<object, NamedLock>();
			public IDisposable Lock(object name)
			{
				NamedLock n;
				lock(mLockList)
				{
					if (!mLockList.TryGetValue(name, out n))
					{
						n = new NamedLock(name, this);
						mLockList[name] = n;
					}
					Interlocked.Increment(ref n.References);
				}
				Monitor.Enter(n.Locker);
				return n;
			}

			private void UnreferencedLock(object name)
			{
				lock(mLockList)
				{
					NamedLock n;
					if (mLockList.TryGetValue(name, out n))
					{
						if (0 == n.References && Monitor.TryEnter(n.Locker))
						{
							mLockList.Remove(name);
							Monitor.Exit(n.Locker);
						}
					}
				}
			}
			private class NamedLock : IDisposable
			{
				public int References = 0;
				public object Locker { get; private set; }

				private object mName;
				private NamedLocker mLocker;

				public NamedLock(object name, NamedLocker locker)
				{
					mLocker = locker;
					mName = name;
					Locker = new Object();
				}

				public void Dispose()
				{
					if (0 == Interlocked.Decrement(ref References))
					{
						mLocker.UnreferencedLock(mName);
					}
					Monitor.Exit(Locker);
				}
			}
		}
#endif

		#endregion
		/// <summary>
		/// This event is called when the business layer decides that the process needs to restart.
		/// </summary>
		public event StringDelegate KillMeNow;

		public bool MultipleBoxIssuedToolCheckEnabled { get; set; }

		public LicenseManager LicenseManager
		{
			get
			{
				return mLicenseManager;
			}
		}

		public bool Initialized
		{
			get
			{
				return mInitialized;
			}
		}
		#region Variables/Properties

		public List<SystemIssues> mSystemIssues = new List<SystemIssues>();

		#region Connection Properties
		/// <summary>
		/// This list holds all connections that are being used by the database admin 
		/// </summary>
		private List<AtcSystemService> mAdminConnections = new List<AtcSystemService>();

		/// <summary>
		/// This dictionary stores serial numbers with their respective contract
		/// </summary>
		private Dictionary<string, AtcSystemService> mDeviceConnections = new Dictionary<string, AtcSystemService>(StringComparer.OrdinalIgnoreCase);
		#endregion

		private Common.DateChangeMonitor mDateChangeMonitor;

		private LicenseManager mLicenseManager;

		/// <summary>
		/// This timer serves as our heartbeat and is pulsed every 30 seconds.
		/// </summary>
		private System.Timers.Timer mHeartbeatTimer = new System.Timers.Timer(30000);
		private Notifications mNotifications;
		private ReportScheduler mReportScheduler;

		public AtcAdminDatabase.Preferences Preferences
		{
			get
			{
				return mPreferences;
			}
		}
		/// <summary>
		/// True if the database has been created and all appropriate updates have been completed.
		/// </summary>
		private bool mInitialized;

		/// <summary>
		/// Dictionary of preferences, DB Parameters.
		/// </summary>
		private AtcAdminDatabase.Preferences mPreferences;
		#endregion

		/// <summary>
		/// Default constructor
		/// </summary>
		public Mediator()
		{
			Log.Write("Starting the mediator");

			Initialize();

			Log.Write("Started the mediator");
		}

		public void Dispose()
		{
			Log.Write("Disposing the mediator");
			DisposeHeartbeat();
			mDateChangeMonitor.DateChanged -= OnDateChanged;
			mDateChangeMonitor.Dispose();
			mReportScheduler.Dispose();
			Log.Write("Disposed the mediator");
		}

		private void Initialize()
		{
			mPreferences = LoadPreferencesFile();

			var bgw = new BackgroundWorker();
			bgw.DoWork += InitializationInBackground;
			bgw.RunWorkerCompleted += OnInitializationCompleted;
			bgw.RunWorkerAsync();
		}

		/// <summary>
		/// This method has the potential to take a long time because of the data verification with the database.
		/// </summary>
		private void InitializationInBackground(object sender, DoWorkEventArgs e)
		{
			VerifyDatabaseConnection();

			if (!Preferences.IsSystemFipsCompliant)
			{
				UpdateToFipsEncryption();
			}
			else
			{
				VerifyDatabaseFields();
			}
			CheckForMissingOrAddedImages();

			mNotifications = new Notifications(this);
			mReportScheduler = new ReportScheduler(this);

			mLicenseManager = new LicenseManager(new DirectoryInfo(GetFilePath(FileTypes.License)));

			InitializeHeartbeat();
			RefreshMaintenanceAlerts();
			MultipleBoxIssuedToolCheckEnabledRefresh();

			// Initialize the monitoring the sytem date/time
			mDateChangeMonitor = new Common.DateChangeMonitor();
			mDateChangeMonitor.DateChanged += OnDateChanged;
		}

		/// <summary>
		/// Indicate that the DB generation and maintence is complete.
		/// </summary>
		private void OnInitializationCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (null != e.Error)
			{
				Log.Write(Log.Type.Error, "Error encountered during system Initialization {0}", e.Error);
				Log.Flush();

				throw new Exception(85.ToString());
			}


			Log.Write("System initialization complete");
			mInitialized = true;

			var worker = sender as BackgroundWorker;

			if(null != worker)
			{
				worker.DoWork -= InitializationInBackground;
				worker.RunWorkerCompleted -= OnInitializationCompleted;
				worker.Dispose();
			}

			mReportScheduler.FireTheReportSchedulerInBackground();
			mLicenseManager.RefreshInBackground();
		}

		public UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data)
		{
			string[] domains = null;
			using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
			{
				try
				{
					var authenticationMode = dal.LoadLongParameter(AdminDbParameterNames.UserAuthenticationMode);
					if (authenticationMode == (long)AuthenticationMode.Ad || authenticationMode == (long)AuthenticationMode.WindowsAuthentication)
					{
						domains = dal.GetDomainsInSystem().ToArray();
						if (domains.Count() == 0)
						{
							Log.Write("AuthenticateUser failed to find any configured domains for authentication!");
							return UserAuthenticationResultCodes.CommunicationError;
						}
					}
				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.Error, "Failed to authenticate user for unexpected reason! {0}", ex);
					return UserAuthenticationResultCodes.Unknown;
				}
			}
			return AuthenticateUser(data, domains, (AuthenticationMode)(-1));
		}

		private UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data, string[] domains, DranoRio.AuthenticationMode mode)
		{
			using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
			{
				if (mode == (AuthenticationMode)(-1))
				{
					mode = (AuthenticationMode)dal.LoadLongParameter(AdminDbParameterNames.UserAuthenticationMode).Value;
				}

				try
				{
					if (mode == AuthenticationMode.WindowsAuthentication)
					{
						//This is list of the usernames provided should be "domain\username" to match in the DB
						string[] domainAndName = Regex.Split(data.Name, @"\\");

						if (domainAndName.Count() < 2)
						{
							return UserAuthenticationResultCodes.BadPass;
						}

						//get the user. if the account is null the account doesn't exist in the atc database
						Employee employeeAccount = dal.GetEmployeeByUserNameWithAdminProfile(domainAndName[1]);
						if (employeeAccount == null)
						{
							return UserAuthenticationResultCodes.BadPass;
						}

						//make sure that the domain name we were given is one of the accepted domains
						if (domains.Where(x => x.Equals(domainAndName[0], StringComparison.OrdinalIgnoreCase)).FirstOrDefault() == null)
						{
							return UserAuthenticationResultCodes.BadPass;
						}
						//Check if the user is a taekout only userand deny access
						if (employeeAccount.AdminProfile.Name == ProfileConsts.ToolBoxOnlyAccess)
						{
							return UserAuthenticationResultCodes.ToolOuttOnlyUser;
						}
						if (employeeAccount.Deactivated)
						{
							return UserAuthenticationResultCodes.Deactivated;
						}

						return UserAuthenticationResultCodes.Success;
					}

				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.Error, "Failed to authenticate user {0}", ex);
					return UserAuthenticationResultCodes.Unknown;
				}

				//we are not in Windows mode so we need to ues local Authentication 
				if (data.Name == null || data.Password == null)
				{
					return UserAuthenticationResultCodes.BadPass;
				}

				//The DB will be compared using lowercase names there could be a case mismatch.
				var userName = data.Name.ToLower();

				Employee employee = dal.GetEmployeeByUserNameWithAdminProfile(userName);

				// check access level
				if (employee != null)
				{
					if (employee.AdminProfile.Name == ProfileConsts.ToolBoxOnlyAccess)
						return UserAuthenticationResultCodes.BadPass;
					if (employee.Deactivated)
						return UserAuthenticationResultCodes.Deactivated;
				}

				if (domains != null && domains.Count() > 0)
				{
					//if we are running from AD we should have an array of domain strings to use to
					// validate users. We are not using this if we are in Local mode
					foreach (string domainName in domains)
					{
						try
						{
							using (PrincipalContext context = new PrincipalContext(ContextType.Domain, domainName))
							{
								if (context.ValidateCredentials(data.Name, data.Password))
								{
									if (employee != null)
									{
										return UserAuthenticationResultCodes.Success;
									}
									else
									{
										return UserAuthenticationResultCodes.BadUser;
									}
								}
							}
						}
						catch (PrincipalServerDownException)
						{
							Log.Write("AuthenticateUser could not connect to domain {0}.", domainName);
						}
						catch (Exception e)
						{
							Log.Write("AuthenticateUser got an unexpected exception. {0}", e);
						}
					}
					Log.Write("AuthenticateUser failed to find {0} user in any available domain.", data.Name);
					return UserAuthenticationResultCodes.BadPass;
				}
				else if (employee == null)
				{
					return UserAuthenticationResultCodes.BadPass;
				}

				try
				{
					string encrypted;
					try
					{
						encrypted = Encryption.DesEncrypt(data.Password);
					}
					catch (Exception ex)
					{
						Log.Write(Log.Type.Error, "Failed to encrypt password: {0}", ex);
						return UserAuthenticationResultCodes.BadPass;
					}

					//The employee was not found, the account is deactivated or the passwords don't match.
					//Login failed.
					if ((employee == null) || employee.Deactivated || (encrypted == null) || (employee.Password != encrypted))
					{
						UserAuthenticationResultCodes loginResult = UserAuthenticationResultCodes.BadPass;

						WcfEventLog wcf = new WcfEventLog();
						wcf.ActionId = (int)LogActions.LoginFailed;
						wcf.EventTime = DateTime.UtcNow;
						if (employee != null)
						{
							wcf.EmployeeId = employee.EmployeeId;
							if (employee.Deactivated)
							{
								Log.Write("Login denied - account is deactivated");
								wcf.Data = Resources.GUIStrings.DeactivatedEmployee;
								loginResult = UserAuthenticationResultCodes.Deactivated;
							}
						}
						Log.Write("Login denied");
						EventLogAdminsUpdate(HandleEventLogEvent(wcf));
						return loginResult;
					}

					if (employee.ForcePasswordChange)
					{
						// check to see if the new password was sent
						if (String.IsNullOrEmpty(data.NewPassword))
							return UserAuthenticationResultCodes.PasswordChangeRequired;

						// make sure the new password wasn't too similar 
						if (data.Password == data.NewPassword || data.NewPassword.Length < 6)
							return UserAuthenticationResultCodes.ChangePasswordDenied;
					}

					return UserAuthenticationResultCodes.Success;
				}
				catch (System.Reflection.ReflectionTypeLoadException ex)
				{
					Log.Write(Log.Type.Error, "ReflectionTypeLoadException: ex");
					Log.Write("details: {0}", ex.LoaderExceptions);
				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.Error, "Login failed: {0}", ex);
				}

				return UserAuthenticationResultCodes.Unknown;
			}
		}

		public void DeviceUpdate(WcfDeviceUpdateData data, int responsibleEmployeeId)
		{
			using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
			{
				try
				{
					Log.Write("Got a request by employeeId {0} to update device {1}", responsibleEmployeeId, data.LogInfo());
					//---------------------------
					// Log all the box settings and attributes
					LogBoxConfigOptions(data.Device.BoxConfiguration, true);

					//---------------------------
					// Check that the serial number, BoxName and/or boxId are unique.  if there is already 
					//    a box with that BoxId we are only going to update the existing box with the new information
					var deviceList = dal.GetBoxesInSystem();
					if (deviceList.Any(d => !d.SerialNumber.Equals(data.Device.SerialNumber, StringComparison.OrdinalIgnoreCase) &&
							(d.BoxId.Equals(data.Device.BoxId, StringComparison.OrdinalIgnoreCase) || d.BoxName.Equals(data.Device.BoxName, StringComparison.OrdinalIgnoreCase))))
					{
						Log.Write(Log.Type.Error, "UpdateBox bailed due to bad data.  serialNumber={0}, BoxId={1}, BoxName={2}", data.Device.SerialNumber, data.Device.BoxId, data.Device.BoxName);
						throw new ArgumentException("Non-unique data");
					}

					if (deviceList.First(d => d.SerialNumber.Equals(data.Device.SerialNumber, StringComparison.OrdinalIgnoreCase)).Deactivated && !data.Device.Deactivated)
					{
						Log.Write(Log.Type.Error, "UpdateBox bailed due to reactivating a deactivated device.  serialNumber={0}, BoxId={1}, BoxName={2}", data.Device.SerialNumber, data.Device.BoxId, data.Device.BoxName);
						throw new ArgumentException("Cannot reactivate deactivated device");
					}

					//---------------------------
					// Make sure that all related events get logged.
					List<WcfEventLog> log = new List<WcfEventLog>();
					List<WcfNotification> oldNotifications = new List<WcfNotification>();

					using (TransactionScope transaction = new TransactionScope())
					{
						using (EmployeeUpdateOnIssuedTool scheduledEmployeeUpdater = new EmployeeUpdateOnIssuedTool(dal, this))
						{
							// If the box is deactivated, we want to remove the box-employee association
							//   by deleting all existing notifications for this box.  
							if (data.Device.Deactivated)
							{
								//mark all notifications as not to be notified and log the removal of the notifications
								oldNotifications = dal.GetNotifications().Where(n => data.Device.SerialNumber.Equals(n.AssociatedDeviceSerialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
								foreach (WcfNotification notification in oldNotifications)
								{
									notification.EmailEvents = new NotificationEvents[0];
									notification.TextEvents = new NotificationEvents[0];
								}
								log = log.Union(NotificationsUpdate(oldNotifications.ToArray(), responsibleEmployeeId)).ToList();
							}

							data.Device.SoftwareVersion = null;

							//---------------------------
							// Log the delta and save the values so they can be sent to the user
							log = log.Union(DeviceChangesReport(dal, data, responsibleEmployeeId)).ToList();

							//---------------------------
							// If the box is deactivated, we want to remove the box-employee association
							if (data.Device.Deactivated)
							{
								data.BoxEmployeeProfiles = new WcfEmployeeProfiles[0];
								data.GroupIds = new int[0];
								data.LocationIds = new int[0];
							}

							//---------------------------
							// Update the database.
							log.AddRange(dal.UpdateBox(data, responsibleEmployeeId));

							Log.Write("Saved box {0} changes to the database.", data.Device.SerialNumber);

							//lock the devicesconnections list to make sure that there is no new devices checking in while we are updaitng it. 
							lock (mDeviceConnections)
							{
								//---------------------------
								// Queue the update to the tool box.  this needs to happen after the database 
								//    has been updated in UpdateBoxInChannels
								QueueBoxUpdatesForBox(new List<string> { data.Device.SerialNumber }, dal);

								scheduledEmployeeUpdater.Complete();
							}
						}

						//commit the box info
						transaction.Complete();
					}

					//---------------------------
					// Let the admin know that the updates are complete.
					EventLogAdminsUpdate(log);
					DeviceReportUpdated(data, oldNotifications);

					Log.Write("Update box request for {0}/{1} completed successfully!", data.Device.SerialNumber, data.Device.BoxName);
				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.Error, "Failed: {0}", ex);
					throw;
				}
			}
		}

		private static void LogBoxConfigOptions(BoxConfigurationData options, bool optionsEnabled)
		{
			if (!optionsEnabled)
				Log.Write("Box configuration options are disabled for this group.");
			else if (options != null)
				Log.Write("Box configuration options: ({0})", options.LogInfo());
			else
				Log.Write("Box configuration options was null");
		}

		private List<WcfEventLog> DeviceChangesReport(IReadWriteDal dal, WcfDeviceUpdateData newBox, int currentEmployeeId)
		{
			//-------------------------
			// Log the changes
			Box oldBox = dal.GetBoxBySerialNumber(newBox.Device.SerialNumber);
			List<WcfEventLog> changes = new List<WcfEventLog>();

			if (null == oldBox)
			{// for a register event we will not have an old box.
				return changes;
			}

			try
			{
				//-------------------------
				// Device deactivated state changes.
				if (newBox.Device.Deactivated != oldBox.Deactivated)
				{
					int actionId;
					if (newBox.Device.Deactivated)
						actionId = (int)LogActions.BoxDeactivated;
					else
						actionId = (int)LogActions.BoxActinvatedChange;

					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = actionId,
						EventTime = DateTime.UtcNow,
						EmployeeId = currentEmployeeId,
						SerialNumber = newBox.Device.SerialNumber
					};
					changes.Add(HandleEventLogEvent(wcf));
				}



				if (newBox.Device.InheritedGroupId != oldBox.InheritedOptions)
				{
					string oldGroupName = Resources.GUIStrings.None;
					if (oldBox.InheritedOptions != null)
					{
						Group oldGroup = dal.GetGroupFromGroupId((int)oldBox.InheritedOptions);
						if (oldGroup != null)
							oldGroupName = oldGroup.Name;
					}
					string newGroupName = Resources.GUIStrings.None;
					if (newBox.Device.InheritedGroupId != null)
					{
						Group newGroup = dal.GetGroupFromGroupId((int)newBox.Device.InheritedGroupId);
						if (newGroup != null)
							newGroupName = newGroup.Name;
					}

					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = (int)LogActions.BoxInheritOptionsChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						GroupId = newBox.Device.InheritedGroupId,
						Data = EventLogDataChangeFieldCreate(oldGroupName, newGroupName)
					};
					changes.Add(HandleEventLogEvent(wcf));
				}

				//we only want to do the retrieval of any new data if the group is the null grouip(Custom) we are not going to be allowed
				// to edit this.
				if (newBox.Device.InheritedGroupId == null)
				{
					if (newBox.Device.BoxConfiguration.LocalFileServer != null && string.IsNullOrWhiteSpace(newBox.Device.BoxConfiguration.LocalFileServer.ServerPath))
					{
						WcfLocalFileServer fileServer = dal.GetLocalFileServer(newBox.Device.BoxConfiguration.LocalFileServer.Id);
						if (fileServer != null)
						{
							newBox.Device.BoxConfiguration.LocalFileServer.ServerPath = fileServer.ServerPath;
						}
					}
					//-------------------------
					// Box configuration changes.
					changes = changes.Union(ReportBoxConfigChanges(oldBox.GetBoxConfiguration(), newBox.Device.BoxConfiguration, currentEmployeeId, false, newBox.Device.SerialNumber, null)).ToList();
				}

				//-------------------------
				// Box name
				if (newBox.Device.BoxName != oldBox.BoxName)
				{
					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = (int)LogActions.BoxNameChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						Data = EventLogDataChangeFieldCreate(oldBox.BoxName, newBox.Device.BoxName)
					};

					changes.Add(HandleEventLogEvent(wcf));
				}

				//-------------------------
				// Box ID
				if (newBox.Device.BoxId != oldBox.BoxId)
				{
					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = (int)LogActions.BoxIdChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						Data = EventLogDataChangeFieldCreate(oldBox.BoxId, newBox.Device.BoxId)
					};

					changes.Add(HandleEventLogEvent(wcf));
				}

				//-------------------------
				// Employee ID
				if (newBox.Device.EmployeeId != oldBox.EmployeeId)
				{
					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = (int)LogActions.BoxResponsibleEmployeeChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						AffectedEmployeeId = newBox.Device.EmployeeId
					};

					changes.Add(HandleEventLogEvent(wcf));
				}

				//-------------------------
				// Inspection Date
				if (newBox.Device.InspectionDate != oldBox.InspectionDate)
				{
					WcfEventLog wcf = new WcfEventLog
					{
						ActionId = (int)LogActions.BoxInspectionDateChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						Data = EventLogDataChangeFieldCreate(oldBox.InspectionDate, newBox.Device.InspectionDate)
					};

					changes.Add(HandleEventLogEvent(wcf));
				}

				//-------------------------
				// Box notes
				if (((!string.IsNullOrEmpty(newBox.Device.Notes)) && (!string.IsNullOrWhiteSpace(newBox.Device.Notes)))
						|| ((!string.IsNullOrEmpty(oldBox.Notes)) && (!string.IsNullOrWhiteSpace(oldBox.Notes))))
				{
					if (newBox.Device.Notes != oldBox.Notes)
					{
						WcfEventLog wcf = new WcfEventLog
						{
							ActionId = (int)LogActions.BoxNotesChange,
							EventTime = DateTime.UtcNow,
							SerialNumber = newBox.Device.SerialNumber,
							EmployeeId = currentEmployeeId,
							Data = EventLogDataChangeFieldCreate(oldBox.Notes, newBox.Device.Notes)
						};

						changes.Add(HandleEventLogEvent(wcf));
					}
				}

				//-------------------------
				// Zone
				if (newBox.Device.ZoneId != oldBox.ZoneId)
				{
					Zone oldZone = dal.GetZoneById(oldBox.ZoneId);
					Zone newZone = dal.GetZoneById(newBox.Device.ZoneId);

					WcfEventLog wcf = new WcfEventLog(){
						ActionId = (int)LogActions.BoxZoneChange,
						EventTime = DateTime.UtcNow,
						SerialNumber = newBox.Device.SerialNumber,
						EmployeeId = currentEmployeeId,
						Data = EventLogDataChangeFieldCreate(oldZone == null ? "" : oldZone.Name, newZone == null ? "" : newZone.Name)
					};

					changes.Add(HandleEventLogEvent(wcf));
				}

				//-------------------------
				// Groups
				foreach (Group group in oldBox.Groups.ToList())
				{
					if (!newBox.GroupIds.Contains(group.GroupId))
					{
						WcfEventLog wcf = new WcfEventLog(){
							ActionId = (int)LogActions.BoxGroupChange,
							EventTime = DateTime.UtcNow,
							SerialNumber = newBox.Device.SerialNumber,
							EmployeeId = currentEmployeeId,
							GroupId = group.GroupId,
							Data = "Removed"
						};

						changes.Add(HandleEventLogEvent(wcf));
					}
				}
				foreach (int groupId in newBox.GroupIds)
				{
					if (!oldBox.Groups.Any(x => x.GroupId == groupId))
					{
						WcfEventLog wcf = new WcfEventLog(){
							ActionId = (int)LogActions.BoxGroupChange,
							EventTime = DateTime.UtcNow,
							SerialNumber = newBox.Device.SerialNumber,
							EmployeeId = currentEmployeeId,
							GroupId = groupId,
							Data = "Added"
						};

						changes.Add(HandleEventLogEvent(wcf));
					}
				}

				//-------------------------
				// Locations
				foreach (ParentLocation location in oldBox.ParentLocations.ToList())
				{
					if (!newBox.LocationIds.Contains(location.ParentId))
					{
						string s = string.Format("Removed {0} location", location.Location);
						WcfEventLog wcf = new WcfEventLog(){
							ActionId = (int)LogActions.BoxLocationChange,
							EventTime = DateTime.UtcNow,
							SerialNumber = newBox.Device.SerialNumber,
							EmployeeId = currentEmployeeId,
							Data = s
						};

						changes.Add(HandleEventLogEvent(wcf));
					}
				}
				foreach (int locationId in newBox.LocationIds)
				{
					if (!oldBox.ParentLocations.Any(x => x.ParentId == locationId))
					{
						ParentLocation parentLocation = dal.GetParentLocationFromId(locationId);
						string s = string.Format("Added {0} location", parentLocation.Location);
						WcfEventLog wcf = new WcfEventLog(){
							ActionId = (int)LogActions.BoxLocationChange,
							EventTime = DateTime.UtcNow,
							SerialNumber = newBox.Device.SerialNumber,
							EmployeeId = currentEmployeeId,
							Data = s
						};

						changes.Add(HandleEventLogEvent(wcf));
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(Log.Type.Error, "ReportBoxChanges failed to save the updated box information. {0}", ex);
				throw;
			}


			return changes;
		}

		public void RequestDeviceUpdate(string serialNumber)
		{
			using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
			{
				try
				{
					QueueBoxUpdatesForBox(new List<string> { serialNumber }, dal);
				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.Error, ex);
				}
			}
		}
	}
}
