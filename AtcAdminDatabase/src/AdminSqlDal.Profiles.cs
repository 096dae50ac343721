/*
 * Reads and changes tool statuses, box profiles, admin profiles and employee-to-box profile
 * mappings through the shared mAtcAdminContext, and turns entity rows into WCF data objects for
 * callers. Most lookups by id or name return null when no row matches, and some also log and
 * return null when the query throws. UpdateProfile creates a profile row when its id is unknown,
 * saves to get the generated id, then sets permission properties by reflection from enum member
 * names before saving again. ClearStatusesFromHardwareType builds its returned tool list first,
 * then runs one SQL batch that logs, queues pending updates and marks the matching statuses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using AtcDataContracts;
using AlriTra.Common;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        public List<WcfTool> ClearStatusesFromHardwareType(DeviceHardwareTypes type, int statusId, int responsibleEmployeeId, DateTime currentTime)
        {
            // First throws when statusId has no StatusTypes row, before any change is made; the
            // English common name becomes the Data text of each event log row.
            string statusName = mAtcAdminContext.StatusTypes.Where(st => st.Id == statusId).Select(st => st.CommonNameEn).First();
            // Picks tools in boxes whose HardwareConfig equals the given type and that hold the
            // status in any state other than ClearPending. The three Include calls eager-load the
            // related collections, and ToList loads the entities before CopyToWcfTool runs in
            // memory.
            var toolsList = mAtcAdminContext.Tools.Include("CombinedMaintenances")
                            .Include("IssuedTool")
                            .Include("ToolStatuses")
                            .Where(t => t.Box.HardwareConfig == (int)(type) && t.ToolStatuses.Any(ts => ts.StatusId == statusId && ts.State != ((int)ToolStatusState.ClearPending))).ToList()
                            .Select(t => t.CopyToWcfTool()).ToList();
            // Only clear statuses with matching IDs
            foreach (var tool in toolsList)
            {
                // Edits only the returned WcfTool objects so the caller sees each tool without the
                // cleared status; the database rows are changed by the SQL batch below.
                tool.Statuses = tool.Statuses.Where(ts => ts.Status != statusId).ToArray();
            }

            // Gather all ToolStatuses with given statusId, create log entry and add to pending update
            mAtcAdminContext.ExecuteStoreCommand(
               @"
                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, Data, ActionId)
                SELECT @currentTime, ToolStatuses.ToolId, ToolStatuses.SerialNumber, @actionEmployeeId, Tools.Drawer, @logMessage, @actionCode
                FROM ToolStatuses
                INNER JOIN Tools ON ToolStatuses.ToolId = Tools.ToolId AND ToolStatuses.SerialNumber = Tools.SerialNumber
                INNER JOIN Boxes ON ToolStatuses.SerialNumber = Boxes.SerialNumber
                WHERE ToolStatuses.StatusId = @statusId
                      AND ToolStatuses.State != @clearPendingState
                      AND Boxes.HardwareConfig = @hardwareType

                MERGE PendingUpdates AS pu
                  USING
                    (SELECT ToolStatuses.ToolId, ToolStatuses.SerialNumber
                        FROM ToolStatuses
                            INNER JOIN Tools ON ToolStatuses.ToolId = Tools.ToolId AND ToolStatuses.SerialNumber = Tools.SerialNumber
                            INNER JOIN Boxes ON ToolStatuses.SerialNumber = Boxes.SerialNumber
                            WHERE ToolStatuses.StatusId = @statusId
                                  AND ToolStatuses.State != @clearPendingState
                                  AND Boxes.HardwareConfig = @hardwareType) AS Source
                  ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @currentTime
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @currentTime);

                UPDATE ToolStatuses
                SET
                    ToolStatuses.State = @clearPendingState
                FROM ToolStatuses
                    INNER JOIN Tools ON ToolStatuses.ToolId = Tools.ToolId AND ToolStatuses.SerialNumber = Tools.SerialNumber
                    INNER JOIN Boxes ON ToolStatuses.SerialNumber = Boxes.SerialNumber
                    WHERE ToolStatuses.StatusId = @statusId
                            AND ToolStatuses.State != @clearPendingState
                            AND Boxes.HardwareConfig = @hardwareType
            ",
            new SqlParameter("@statusId", statusId),
            new SqlParameter("@clearPendingState", (int)ToolStatusState.ClearPending),
            new SqlParameter("@hardwareType", (int)type),
            new SqlParameter("@currentTime", currentTime),
            new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
            new SqlParameter("@actionCode", (int)DranoRio.LogActions.StatusChange),
            new SqlParameter("@logMessage", statusName));
            // The batch above runs in order: the EventLog insert and the PendingUpdates merge
            // select rows with the same filter as the final UPDATE, and must come before it, since
            // setting State to ClearPending makes those rows fail the State != ClearPending test.
            // The MERGE only refreshes DateUpdated for an existing tool and box pair, and
            // otherwise inserts a row with null BoxUpdate and EmployeeId.
            return toolsList;
        }

        /// <summary>
        /// Each matching row yields the constant 1, and only the row count is checked, so no
        /// matching profile gives false.
        /// </summary>
        public bool DoesAnyBoxProfileNotAllowMultipleBoxIssuedTools()
        {
            // True when at least one box profile, other than the NoAccess profile, has the
            // AllowMultipleBoxIssuedTools column set to 0. The column name comes from the enum member name,
            // and the profile name comes from ProfileConsts.
            return (mAtcAdminContext.ExecuteStoreQuery<int>(string.Format("SELECT 1 FROM BoxProfiles Where {0} = 0 AND Name != '{1}'", BoxProfileTasks.AllowMultipleBoxIssuedTools, ProfileConsts.NoAccess)).Count()) > 0;
        }

        public bool VerifyBoxProfileExists(string profileName)
        {
            // Any becomes an existence query, so no profile rows are loaded; an unknown name gives
            // false.
            return mAtcAdminContext.BoxProfiles.Select(d => d).Any(p => p.Name == profileName);
        }

        public bool VerifyAdminProfileExists(string profileName)
        {
            // Same check as VerifyBoxProfileExists, run against AdminProfiles.
            return mAtcAdminContext.AdminProfiles.Select(d => d).Any(p => p.Name == profileName);
        }

        /// <summary>
        /// Returns null both when no profile has the id and when the query throws; the exception is
        /// only logged, so callers cannot tell the two cases apart.
        /// </summary>
        public BoxProfile GetBoxProfileByProfileId(int profileId)
        {
            try
            {
                return mAtcAdminContext.BoxProfiles.Where(d => d.ProfileId == profileId).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to load Box Profile for number {0}, {1}",profileId,e);
                return null;
            }

        }

        /// <summary>
        /// If several profiles share the name, FirstOrDefault returns one of them with no ordering
        /// given; null means no match or a logged failure.
        /// </summary>
        public BoxProfile GetBoxProfileByName(string name)
        {
            try
            {
                return mAtcAdminContext.BoxProfiles.Where(d => d.Name == name).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to load Box Profile for name {0}, {1}", name, e);
                return null;
            }
        }

        public List<WcfProfileData> GetDeviceProfiles() {
            // ToList loads every box profile first, so CopyToWcfProfileData runs in memory rather
            // than being part of the database query.
            return mAtcAdminContext.BoxProfiles.Select(d => d).ToList().Select(p => { return p.CopyToWcfProfileData(); }).ToList();
        }

        public List<int> DeviceProfileIdsWithViewPermissionGet() {
            // Only profiles whose ViewInfo is true are included, and only their ids are loaded.
            return mAtcAdminContext.BoxProfiles.Where(d => d.ViewInfo == true).Select(d => d.ProfileId).ToList();
        }

        public List<BoxProfile> GetBoxProfiles() {
            // Returns the entity objects themselves rather than WCF copies.
            return mAtcAdminContext.BoxProfiles.Select(d => d).ToList();
        }

        public WcfProfileData GetProfileByProfileId(int profileId, ProfileTypes type)
        {
            // Stays null for an unknown id and for any type other than the two handled cases, so
            // callers get null in both situations.
            WcfProfileData profileData = null;

            switch (type)
            {
                case ProfileTypes.ADMIN_PROFILE:
                    var adminProfile = mAtcAdminContext.AdminProfiles.Where(d => d.ProfileId == profileId).FirstOrDefault();
                    profileData = adminProfile == null ? null : adminProfile.CopyToWcfProfileData();
                    break;

                case ProfileTypes.BOX_PROFILE:
                    var boxProfile = mAtcAdminContext.BoxProfiles.Where(d => d.ProfileId == profileId).FirstOrDefault();
                    profileData = boxProfile == null ? null : boxProfile.CopyToWcfProfileData();
                    break;
            }

            return profileData;
        }

        public AdminProfile GetAdminProfileByProfileId(int profileId)
        {
            try
            {
                // Same null-on-miss and null-on-failure contract as GetBoxProfileByProfileId.
                return mAtcAdminContext.AdminProfiles.Where(d => d.ProfileId == profileId).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to load Admin Profile for number {0}, {1}", profileId, e);
                return null;
            }
        }

        public AdminProfile GetAdminProfileByName(string name)
        {
            try
            {
                // Same contract as GetBoxProfileByName, run against AdminProfiles.
                return mAtcAdminContext.AdminProfiles.Where(d => d.Name == name).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to load Admin Profile for name {0}, {1}", name, e);
                return null;
            }
        }

        public List<WcfProfileData> GetAdminProfiles() {
            // Loads all admin profiles before copying, as GetDeviceProfiles does for box profiles.
            return mAtcAdminContext.AdminProfiles.Select(d => d).ToList().Select(p => { return p.CopyToWcfProfileData(); }).ToList();
        }

        public List<int> AdminProfileIdsWithViewAllPermissionGet()
        {
            // A profile qualifies when either FullBoxAccess or FullBoxViewer is true.
            return mAtcAdminContext.AdminProfiles.Where(d => d.FullBoxAccess == true || d.FullBoxViewer == true).Select(d => d.ProfileId).ToList();
        }

        public int UpdateProfile(WcfProfileData profile)
        {
            AdminProfile adminProfile;
            BoxProfile deviceProfile;
            // Returned unchanged for an existing profile; replaced by the database-assigned id
            // when a new profile is created.
            int returnId = profile.Id;

            // profile.Type is an int, so each case compares it against a ProfileTypes value cast
            // to int.
            switch (profile.Type)
            {

                case ((int)ProfileTypes.ADMIN_PROFILE):
                    //Check to see if record already exists
                    adminProfile = mAtcAdminContext.AdminProfiles.Where(p => p.ProfileId == profile.Id).FirstOrDefault();
                    
                    if (null == adminProfile)
                    {
                        // The new row is saved with only its Name so the database assigns
                        // ProfileId before any permission is set.
                        Log.Write("Profile doesn't already exist so we must be adding it");
                        adminProfile = new AdminProfile(){Name = profile.Name};
                        mAtcAdminContext.AdminProfiles.AddObject(adminProfile);
                        mAtcAdminContext.SaveChanges();

                        //Fetch back this profile to get the new Profile Id
                        adminProfile = mAtcAdminContext.AdminProfiles.Where(p => p.Name == profile.Name).First();
                        // Reading the id back by name means the caller receives the new ProfileId
                        // rather than the id it sent.
                        returnId = adminProfile.ProfileId;
                    }

                    //Update Name
                    adminProfile.Name = profile.Name;

                    //Loop through and update Permissions
                    foreach (var item in profile.Permissions)
                    {
                        // An undefined task throws here; a newly created profile has already been
                        // saved, while permission changes made earlier in this loop stay pending
                        // in the context without a SaveChanges.
                        if(!Enum.IsDefined(typeof(AdminProfileTasks), item.Task))
                        {
                            Log.Write(Log.Type.ERROR, "Invalid Admin Permission Task: {0}", item.Task);
                            throw new ArgumentOutOfRangeException("Invalid Admin Permission Task");
                        }

                        AdminProfileTasks adminTask = (AdminProfileTasks)item.Task;
                        var propertyName = adminTask.ToString();
                        // The enum member name must match a property on AdminProfile that has a
                        // setter, and item.Permission is passed as the new value, so its type must
                        // fit that property.
                        adminProfile.GetType().GetProperty(propertyName).GetSetMethod().Invoke(adminProfile, new Object[]{item.Permission});
                    }
                    // One SaveChanges writes the name and all permission changes together.
                    mAtcAdminContext.SaveChanges();
                    break;

                case ((int)ProfileTypes.BOX_PROFILE):
                    deviceProfile = mAtcAdminContext.BoxProfiles.Where(p => p.ProfileId == profile.Id).FirstOrDefault();
                    
                    // Same create-then-fetch sequence as the admin branch, so returnId becomes the
                    // new box ProfileId.
                    if(null == deviceProfile)
                    {
                        Log.Write("Profile doesn't already exist so we must be adding it");
                         deviceProfile = new BoxProfile(){Name = profile.Name};
                         mAtcAdminContext.BoxProfiles.AddObject(deviceProfile);
                         mAtcAdminContext.SaveChanges();

                         //Fetch back this profile to get the new Profile Id
                         deviceProfile = mAtcAdminContext.BoxProfiles.Where(p => p.Name == profile.Name).First();
                         returnId = deviceProfile.ProfileId;
                    }

                    //Update Name
                    deviceProfile.Name = profile.Name;

                    foreach (var item in profile.Permissions)
                    {
                        // Each task must be a defined BoxProfileTasks value, or the method throws
                        // before the final save.
                        if (!Enum.IsDefined(typeof(BoxProfileTasks), item.Task))
                        {
                            Log.Write(Log.Type.ERROR, "Invalid Device Permission Task: {0}", item.Task);
                            throw new ArgumentOutOfRangeException("Invalid Device Permission Task");
                        }

                        BoxProfileTasks boxTask = (BoxProfileTasks) item.Task;
                        var propertyName = boxTask.ToString();
                        // For example, BoxProfileTasks.AllowMultipleBoxIssuedTools sets the
                        // AllowMultipleBoxIssuedTools property to item.Permission.
                        deviceProfile.GetType().GetProperty(propertyName).GetSetMethod().Invoke(deviceProfile, new Object[]{item.Permission});
                    }
                    mAtcAdminContext.SaveChanges();

                    break;
                default:
                     // Any Type value other than the two profile types is logged and rejected, and
                     // nothing is saved.
                     Log.Write("Attempt to update invalid profile type: {0}", profile.LogInfo());
                     throw new ArgumentOutOfRangeException("Invalid profile type");
            }

            return returnId;

        }


        public List<WcfEmployeeBoxProfileData> GetEmployeeBoxProfileData(WcfEmployeeBoxProfileData filter) {
            // These lookups are used in the final projection: active boxes keyed by serial number
            // ignoring case, active employees by id, and all box profiles by id. A mapping whose
            // box or employee is deactivated has no entry, so the indexer throws there.
            var boxes = mAtcAdminContext.Boxes.Where(d => !d.Deactivated).ToList().ToDictionary(b => b.SerialNumber, StringComparer.OrdinalIgnoreCase);
            var employees = mAtcAdminContext.Employees.Where(d => !d.Deactivated).ToList().ToDictionary(e => e.EmployeeId);
            var boxProfiles = mAtcAdminContext.BoxProfiles.Select(d => d).ToList().ToDictionary(p => p.ProfileId);

            var ret = new List<WcfEmployeeBoxProfileData>();

            // -1 in a filter field means that field is not filtered; admin profile rows are only
            // added when no group is requested.
            if (-1 == filter.GroupId)
            {
                ret = AddAdminProfileData(filter, ret, boxes);
            }

            // An admin profile filter limits the result to admin rows, so group and direct
            // mappings are skipped.
            if (-1 != filter.AdminProfile)
            {
                return ret;
            }

            // Group-based rows come next, built from the employee and box profile lookups.
            ret = AddGroupProfileData(filter, ret, employees, boxProfiles);

            // A group filter returns admin rows are not included in that case, only the group rows
            // just added.
            if(-1 != filter.GroupId)
            {
                return ret;
            }

            List<Employees_Boxes> profileMappings;

            // Eight query shapes cover BoxProfile set or -1, EmployeeId set or -1, and
            // SerialNumber present or null/empty, each adding only the conditions that are set.
            if(-1 != filter.BoxProfile)
            {
                if(-1 != filter.EmployeeId && !string.IsNullOrEmpty(filter.SerialNumber))
                {
                    // Serial numbers are compared ignoring case, matching the box dictionary's
                    // comparer.
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.ProfileId == filter.BoxProfile && d.EmployeeId == filter.EmployeeId && d.SerialNumber.Equals(filter.SerialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
                } 
                else if(-1 != filter.EmployeeId && string.IsNullOrEmpty(filter.SerialNumber))
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.ProfileId == filter.BoxProfile && d.EmployeeId == filter.EmployeeId).ToList();
                }
                else if(-1 == filter.EmployeeId && !string.IsNullOrEmpty(filter.SerialNumber))
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.ProfileId == filter.BoxProfile && d.SerialNumber.Equals(filter.SerialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.ProfileId == filter.BoxProfile).ToList();
                }
            } 
            else 
            {
                if(-1 != filter.EmployeeId && !string.IsNullOrEmpty(filter.SerialNumber))
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.EmployeeId == filter.EmployeeId && d.SerialNumber.Equals(filter.SerialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
                } 
                else if(-1 != filter.EmployeeId && string.IsNullOrEmpty(filter.SerialNumber))
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.EmployeeId == filter.EmployeeId).ToList();
                }
                else if(-1 == filter.EmployeeId && !string.IsNullOrEmpty(filter.SerialNumber))
                {
                    profileMappings = mAtcAdminContext.Employees_Boxes.Where(d => d.SerialNumber.Equals(filter.SerialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    // With no filter at all, every employee-to-box mapping is read.
                    profileMappings = mAtcAdminContext.Employees_Boxes.Select(d => d).ToList();
                }
            }

              // Both match and profile refer to the same mapping. Group and admin fields are set
              // to -1 and null to mark a direct mapping. For a mapping with serial "ab12",
              // employee 7 and profile 3, BoxId comes from boxes["ab12"], which also finds a box
              // stored as "AB12".
              ret.AddRange(profileMappings.Select(a => new {match = a, profile = a}).Select(a => new WcfEmployeeBoxProfileData()
                {
                    SerialNumber = a.match.SerialNumber,
                        BoxId = boxes[a.profile.SerialNumber].BoxId,
                        EmployeeId = a.match.EmployeeId,
                        EmployeeNumber = employees[a.match.EmployeeId].EmployeeNumber,
                        BoxProfile = a.profile.ProfileId,
                        BoxProfileName = boxProfiles[a.profile.ProfileId].Name,
                        GroupId = -1,
                        GroupName = null,
                        AdminProfile = -1,
                        AdminProfileName = null
                })); 

            // The result holds admin rows, then group rows, then direct mapping rows, in that
            // order, for whichever parts the filter allowed.
            return ret;

        }

    }
}
