using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using AtcDataContracts;
using AlriTra.Common;

namespace AtcAdminDatabase
{
    /// <summary>
    /// Encapsulates the SQL database commands for clients that wish to read and write admin data
    /// </summary>
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        #region Employee Queries

        /// <summary>
        /// Returns the employee with the specified employee ID, null if not exists
        /// </summary>
        /// <param name="employeeNumber"></param>
        /// <returns></returns>
        public Employee GetEmployeeByEmployeeNumber(string employeeNumber)
        {
            try
            {
                return mAtcAdminContext.Employees.Include("Employees_Boxes")
                    .Include("Employees_Groups")
                    .Include("Notifications")
                    .Include("AdminProfile")
                    .Where(d => d.EmployeeNumber == employeeNumber)
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "Failed in GetEmployeeByEmployeeNumber for number {0}, {1}", employeeNumber, e);
                return null;
            }
        }

        /// <summary>
        /// Gets the Employee with the corresponding UserName and includes the AdminProfile; returns null if not found
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public Employee GetEmployeeByUserNameWithAdminProfile(string userName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userName))
                {
                    return null;
                }
                // Both sides are lowercased, so the name match ignores case in the query.
                return mAtcAdminContext.Employees.Include("AdminProfile")
                    .Where(d => d.UserName.ToLower() == userName.ToLower())
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                // This runs only after a failure past the whitespace check, so userName is not
                // null here.
                Log.Write(Log.Type.warning, "Failed in GetEmployeeByUserName for {0}, {1}", userName.ToLower(), e);
                return null;
            }
        }

        /// <summary>
        /// Gets the Employee with the corresponding Badge and includes the AdminProfile; returns null if not found
        /// </summary>
        /// <param name="badge"></param>
        /// <returns></returns>
        public Employee GetEmployeeByBadgeWithAdminProfile(string badge)
        {
            try
            {
                return mAtcAdminContext.Employees.Include("AdminProfile")
                    .Where(d => d.BadgeNumber == badge)
                    .FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "Failed in GetEmployeeByBadge for badge {0}, {1}", badge, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the employee with the specified employee ID, null if not exists
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public Employee GetEmployeeByEmployeeId(int employeeId)
        {
            try
            {
                return mAtcAdminContext.Employees.Include("Employees_Boxes")
                    .Include("Employees_Groups")
                    .Include("Notifications")
                    .Include("AdminProfile")
                .Where(d => d.EmployeeId == employeeId)
                .FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "Failed in GetEmployeeByEmployeeId for id {0}, {1}", employeeId, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the employee used by the device with the specified employee ID, null if not exists; returns less info then the normal GetEmployeeByEmployeeId(...) and is used by the device
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="includeIssuedToolInfo"></param>
        /// <returns></returns>
        public Employee GetEmployeeByEmployeeIdForDevice(int employeeId, bool includeIssuedToolInfo)
        {
            try
            {
                if (includeIssuedToolInfo)
                {
                    return mAtcAdminContext.Employees.Include("Employees_Boxes")
                    .Include("Employees_Groups")
                    .Include("AdminProfile")
                    .Include("IssuedTools")
                    .Include("IssuedTools.Tool")
                    .Include("IssuedTools.Box")
                    .Where(d => d.EmployeeId == employeeId)
                    .FirstOrDefault();
                }
                else
                {
                    return mAtcAdminContext.Employees.Include("Employees_Boxes")
                        .Include("Employees_Groups")
                        .Include("AdminProfile")
                        .Where(d => d.EmployeeId == employeeId)
                        .FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "Failed for id {0}, {1}", employeeId, e);
                return null;
            }
        }


        /// <summary>
        /// Returns the employee with the corresponding full box access profile
        /// </summary>
        /// <returns></returns>
        public List<Employee> EmployeesWithFullBoxAccess()
        {
            try
            {
                return mAtcAdminContext.Employees.Include("IssuedTools")
                                     .Include("IssuedTools.Tool")
                                     .Include("IssuedTools.Box")
                                     .Where(d => d.AdminProfile != null && d.AdminProfile.FullBoxAccess == true && d.BadgeNumber != null && !d.Deactivated == true).ToList();
            }
            catch (Exception e)
            {
                Log.Write(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the Employees_Boxes with the corresponding serial number and includes the Employee, AdminProfile, IssuedTools, Tool, and Box
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public List<Employees_Boxes> EmployeesWithDeviceProfile(string serialNumber)
        {
            try
            {
                return mAtcAdminContext.Employees_Boxes.Include("Employee")
                                    .Include("Employee.IssuedTools")
                                    .Include("Employee.IssuedTools.Tool")
                                    .Include("Employee.IssuedTools.Box")
                                     .Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && d.Employee.BadgeNumber != null && !d.Employee.Deactivated == true).ToList();
            }
            catch (Exception e)
            {
                Log.Write(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the total number of superusers 
        /// </summary>
        /// <returns></returns>
        public int GetCountOfSuperusers()
        {
            // Only active superusers that have a password are counted; an employee with no profile
            // does not match.
            return mAtcAdminContext.Employees.Where(d => d.AdminProfile.Name == ProfileConsts.SuperUser && d.Password != null && !d.Deactivated == true).Count();
        }

        /// <summary>
        /// Verifies that the employee with the given ID is active in the database.
        /// </summary>
        /// <param name="employeeId"> Employee's ID number </param>
        /// <returns> True if the employee is active in the database; false otherwise. </returns>
        public bool IsEmployeeIdActive(int employeeId)
        {
            return mAtcAdminContext.Employees.Any(u => u.EmployeeId == employeeId && !u.Deactivated);
        }

        public bool IsEmployeeNumberActive(string employeeNumber)
        {
            return mAtcAdminContext.Employees.Any(u => u.EmployeeNumber == employeeNumber && !u.Deactivated);
        }

        /// <summary>
        /// Verifies that the employee with the given employee ID is in the database (both active and inactive)
        /// </summary>
        /// <param name="employeeId"></param>
        /// <returns></returns>
        public bool IsEmployeeInSystem(int employeeId)
        {
            return mAtcAdminContext.Employees.Any(u => u.EmployeeId == employeeId);
        }

        /// <summary>
        /// Given an employee number, attempts to find it in the database
        /// </summary>
        /// <returns>Returns the employee ID if it exists; if not, returns 0</returns>
        public int GetEmployeeIdByEmployeeNumber(string employeeNumber)
        {
            // Returns 0 when no employee has this number, because 0 is the default for int.
            return mAtcAdminContext.Employees.Where(emp => emp.EmployeeNumber == employeeNumber).Select(emp => emp.EmployeeId).FirstOrDefault();
        }


        public bool IsEmployeeNumberInSystem(string employeeNumber)
        {
            return mAtcAdminContext.Employees.Any(u => u.EmployeeNumber == employeeNumber);
        }
        #endregion

        #region Employee Mutators
        /// <summary>
        /// Add new employee
        /// </summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        public int AddEmployee(Employee employee)
        {
            //Attempt to save the newly added employee
            try
            {
                // On success SaveChanges fills in EmployeeId from the database, which is what gets
                // returned; on failure the caller gets -1.
                mAtcAdminContext.Employees.AddObject(employee);
                mAtcAdminContext.SaveChanges();
            }

            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "Failed to add employee to database. {0}", e);
                return -1;
            }

            return employee.EmployeeId;
        }

        /// <summary>
        /// Update employee 
        /// </summary>
        /// <param name="employee"></param>
        public void UpdateEmployee(WcfEmployee employee)
        {
            // First throws when no employee has this ID, before any length check runs.
            Employee EmployeeToUpdate = mAtcAdminContext.Employees.Where(e => e.EmployeeId == employee.EmployeeId).First();

            //Check all string parameter lengths prior to updating
            if (!VerifyLength(employee.EmployeeNumber) || !VerifyLength(employee.UserName) || !VerifyLength(employee.BadgeNumber) ||
                !VerifyLength(employee.Title) || !VerifyLength(employee.FirstName) || !VerifyLength(employee.MiddleInitial) || !VerifyLength(employee.LastName))
            {
                Log.Write(Log.Type.warning, "Maximum string length violation: {0}", employee.LogInfo());
                throw new ArgumentException("String length violation");
            }
            
            EmployeeToUpdate.EmployeeNumber = employee.EmployeeNumber;
            EmployeeToUpdate.UserName = employee.UserName;
            EmployeeToUpdate.Password = employee.Password;

            //when the employee is deactivated, we keep everything but delete the badge number
            //if an employee is reactivated, employee.BadgeNumber is null, need to do the logic first
            if (!EmployeeToUpdate.Deactivated && employee.Deactivated)
            {
                EmployeeToUpdate.BadgeNumber = null;
            }
            else
            {
                EmployeeToUpdate.BadgeNumber = employee.BadgeNumber;
            }

            EmployeeToUpdate.ForcePasswordChange = employee.ForcePasswordChange;
            EmployeeToUpdate.Title = employee.Title;
            EmployeeToUpdate.FirstName = employee.FirstName;
            EmployeeToUpdate.MiddleInitial = employee.MiddleInitial;
            EmployeeToUpdate.LastName = employee.LastName;
            EmployeeToUpdate.Deactivated = employee.Deactivated;
            EmployeeToUpdate.Email = employee.Email;
            EmployeeToUpdate.CellPhone = employee.CellPhone;
            EmployeeToUpdate.Carrier = employee.Carrier;
            EmployeeToUpdate.ImageUpdated = employee.ImageUpdated;
            EmployeeToUpdate.BiometricsUpdated = employee.BiometricsUpdated;
            EmployeeToUpdate.BiometricsFaceUpdated = employee.BiometricsFaceUpdated;

			// Update of ZoneID
			EmployeeToUpdate.ZoneId = employee.ZoneId;

            //Negative AdminProfileId values are treated as null
            if (employee.AdminProfileId < 0)
            {
                EmployeeToUpdate.AdminProfile = null;
            }
            else
            {
                EmployeeToUpdate.AdminProfile = mAtcAdminContext.AdminProfiles.Where(ap => ap.ProfileId == employee.AdminProfileId).FirstOrDefault();
            }
            try
            {
                // Box and group links are always cleared. A deactivated employee gets none back,
                // while the badge-removal comment above says links are kept; the outcome depends
                // on how clearing is saved for these link entities.
                EmployeeToUpdate.Employees_Boxes.Clear();
                EmployeeToUpdate.Employees_Groups.Clear();

                //when an employee is deactivated, it is treated as though you removed the employee from all boxes/groups by deleting the badge number and retaining relationships
                //if an employee is reactivated, all boxes/groups is assigned
                //all other cases, update accordingly
                if (!EmployeeToUpdate.Deactivated)
                {
                    // Entries with ProfileId 0 are left out, so a zero profile removes that box
                    // permission.
                    foreach (WcfEmployeeBoxes eb in employee.Boxes.Where(b => b.ProfileId != 0))
                    {
						EmployeeToUpdate.Employees_Boxes.Add(new Employees_Boxes()
						{
							EmployeeId = employee.EmployeeId,
							SerialNumber = eb.SerialNumber,
							ProfileId = eb.ProfileId
						});
                    }

                    foreach (WcfEmployeeGroups eg in employee.Groups.Where(g => g.ProfileId != 0))
                    {
						EmployeeToUpdate.Employees_Groups.Add(new Employees_Groups()
						{
							EmployeeId = employee.EmployeeId,
							GroupId = eg.GroupId,
							ProfileId = eg.ProfileId
						});
                    }

                    mAtcAdminContext.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown, so the SaveChanges below does not run
                // when rebuilding the links failed.
                Log.Write(Log.Type.warning, "DAL: AddEmployee failed to add the employee to the database. {0}", e);
                throw;
            }

            mAtcAdminContext.SaveChanges();
        }

        #endregion

        #region User Authentication

        /// <summary>
        /// Get list of all user domains from the database
        /// </summary>
        /// <returns></returns>
        public List<string> GetDomainsInSystem()
        {
            return mAtcAdminContext.UserDomains.Select(d => d.Domain).ToList();
        }

        /// <summary>
        /// Update the authentication mechanism and all user domains
        /// </summary>
        /// <param name="data"></param>
        public void UpdateUserAuthentication(WcfUserAuthenticationUpdate data)
        {
            // The authentication mode is written before the transaction scope opens, so it stays
            // changed even if replacing the domains fails.
            this.UpdateIntParameter(AdminDbParameterNames.UserAuthenticationMode, data.AuthenticationMode);

            //convert array to a list to make it easier to access
            List<string> userDomains = data.UserDomains.ToList();

            //for a transaction, we need to delete all existing entries and re-add the correct ones
            using (TransactionScope scope = new TransactionScope())
            {
                foreach (UserDomain domain in mAtcAdminContext.UserDomains)
                {
                    mAtcAdminContext.UserDomains.DeleteObject(domain);
                }

                foreach (String domain in userDomains)
                {
                    mAtcAdminContext.UserDomains.AddObject(new UserDomain {Domain = domain});
                }

                mAtcAdminContext.SaveChanges();
                scope.Complete();
            }
        }

        #endregion

        /// <summary>
        /// Retrieves the EmployeeIds of employees that have tools checked out from toolboxes. Used when an employee's badge is removed.
        /// </summary>
        /// <returns></returns>
        public List<int> EmployeesWithToolsIssuedFromToolboxes()
        {
            // Only non-deactivated tools issued from devices whose hardware configuration is a
            // toolbox are counted; DISTINCT gives each employee ID once however many tools they
            // hold.
            return mAtcAdminContext.ExecuteStoreQuery<int>(@"
                SELECT DISTINCT it.EmployeeId
                FROM IssuedTools it
                JOIN Boxes b ON it.SerialNumber = b.SerialNumber
                JOIN Tools t ON it.SerialNumber = t.SerialNumber AND it.ToolId = t.ToolId
                WHERE t.Deactivated != 1 AND b.HardwareConfig = @toolboxHardwareConfig
                ", new System.Data.SqlClient.SqlParameter("@toolboxHardwareConfig", DeviceHardwareTypes.Toolbox)).ToList();
        }

        /// <summary>
        /// Associates the boxes and the groups the boxes are associated to
        /// </summary>
        /// <returns></returns>
        public List<WcfGroupDeviceAssociation> GetGroupDeviceAssociations()
        {
            // ToList pulls the boxes into memory before SelectMany, so each association is built
            // from the loaded Groups collection, giving one entry per box-group pair.
            return mAtcAdminContext.Boxes
                .Include("Groups")
                .Select(d => d)
                .ToList()
                .SelectMany(d =>
                    d.Groups
                    .Select(g =>
                        new WcfGroupDeviceAssociation(g.GroupId, d.SerialNumber)))
                        .ToList();
        }

        #region Group Queries

        /// <summary>
        /// Get all groups from the system.
        /// </summary>
        /// <returns> Queryable list of groups in the system. </returns>
        public IQueryable<Group> GetGroupsInSystem()
        {
            return mAtcAdminContext.Groups.Include("Employees_Groups").Include("Boxes").Include("ParentLocations").Select(d => d);
        }

        /// <summary>
        /// Returns a list of all WCF Groups objects
        /// </summary>
        /// <returns></returns>
        public List<WcfGroup> GetGroups()
        {
            return mAtcAdminContext.Groups.Select(d => d).ToList().Select(x => x.CopyToWcf()).ToList();
        }

        /// <summary>
        /// Returns a list of groups that the device is associated to.
        /// </summary>
        /// <param name="serialNumber"> The given device's serial number </param>
        /// <returns></returns>
        public List<Group> GetGroupsForBox(string serialNumber)
        {
            // query for the box with this serial number then return the list of groups associated with that box.
            return mAtcAdminContext.Boxes.Include("Groups").Include("ParentLocations").Where(e => e.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).First().Groups.ToList();
        }

        /// <summary>
        /// Gets a group with a given ID.
        /// </summary>
        /// <param name="groupId"> The given group ID. </param>
        /// <returns> The group's data or null if group not found. </returns>
        public Group GetGroupFromGroupId(int groupId)
        {
            return mAtcAdminContext.Groups.Include("Employees_Groups").Include("Boxes").Include("ParentLocations").Where(d => d.GroupId == groupId).FirstOrDefault();
        }

        public WcfGroup GroupGetNoRelationships(int groupId)
        {
            Group result = mAtcAdminContext.Groups.Where(d => d.GroupId == groupId).FirstOrDefault();
            if (result == null)
            {
                return null;
            }
            return result.CopyToWcf();
        }

        /// <summary>
        /// Checks to see if the group is in the system
        /// </summary>
        /// <param name="groupId"> The group's ID </param>
        /// <returns> True if the group is in the system, false otherwise. </returns>
        public bool IsGroupInSystem(int groupId)
        {
            return mAtcAdminContext.Groups.Any(u => u.GroupId == groupId);
        }

        /// <summary>
        /// Checks to see if the group name is taken by another group in the system
        /// </summary>
        /// <param name="groupName"> The group's name </param>
        /// <returns> True if group name is taken in the system, false otherwise. </returns>
        public bool IsGroupNameInSystem(string groupName)
        {
            return mAtcAdminContext.Groups.Any(u => u.Name == groupName);
        }
        #endregion

        #region Group Mutators

        /// <summary>
        /// Add group.
        /// </summary>
        /// <param name="groupData"> Group's data. </param>
        /// <param name="groupEmployeePermissions"> Array of key value pairs such that the key is an employee ID
        /// and the value is the profile ID that that employee is associated to this group. </param>
        /// <param name="deviceSerialNumbers"> Array of device's serial numbers to be associated with this group. </param>
        /// <returns> The newly added group's ID, -1 if it failed. </returns>
        public int AddGroup(Group groupData, WcfEmployeeProfiles[] groupEmployeePermissions, string[] deviceSerialNumbers, int[] locationIds)
        {
            //Check all string parameter lengths prior to updating
            if (!VerifyLength(groupData.Name))
            {
                Log.Write(Log.Type.warning, "Maximum string length violation: {0}", groupData.LogInfo());
                throw new ArgumentException("String length violation");
            }

            Group newGroup;
            try
            {
                // The shallow copy becomes the tracked entity, so the relationship collections
                // below are filled on the copy and groupData itself is never added to the context.
                newGroup = groupData.ShallowCopy();
                try
                {
                    // loop through the deviceSerialNumbers array and copy each device to the group's data structure.
                    foreach (string serialNumber in deviceSerialNumbers)
                    {
                        var box = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase));
                        // FirstOrDefault yields null when no box matches the serial number, and
                        // that null is added to the collection as is.
                        newGroup.Boxes.Add(box.FirstOrDefault());
                    }

                    // loop through the groupEmployeePermissions array where each element
                    // contains an employeeID and a profile that the employee is associated with this group
                    // then add it to the group's data structure as a Employees_Group type.
                    foreach (WcfEmployeeProfiles profile in groupEmployeePermissions)
                    {
                        // A new group has no database ID yet, so GroupId here holds whatever the
                        // copy carries; the link itself comes from adding the row to
                        // newGroup.Employees_Groups.
                        newGroup.Employees_Groups.Add(new Employees_Groups
                                                           {
                                                               EmployeeId = profile.EmployeeId,
                                                               GroupId = newGroup.GroupId,
                                                               ProfileId = profile.ProfileId
                                                           });
                    }
                    foreach (int locationId in locationIds)
                    {
                        var parentLocation = mAtcAdminContext.ParentLocations.Where(d => d.ParentId == locationId);
                        newGroup.ParentLocations.Add(parentLocation.FirstOrDefault());
                    }
                }
                catch (Exception e)
                {
                    // Any failure while building relationships returns -1 before the group is
                    // added, so nothing from this call is saved.
                    Log.Write(Log.Type.warning, "DAL: AddGroup failed to add the group to the groups_boxes or groups_employees junction table. {0}", e);
                    return -1;
                }

                mAtcAdminContext.Groups.AddObject(newGroup);
                mAtcAdminContext.SaveChanges(); // save the change to the database.
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.warning, "DAL: AddEmployee failed to add the employee to the employee table. {0}", e);
                return -1;
            }
            // The new ID is looked up again by name, so this relies on group names being unique;
            // if two groups shared the name, First would return whichever the database gives
            // first.
            return mAtcAdminContext.Groups.Where(d => d.Name == groupData.Name).Select(d => d.GroupId).First();
        }

        /// <summary>
        /// Updates the group with the given group's ID.
        /// </summary>
        /// <param name="group"> The new group's data. </param>
        /// <param name="groupEmployeePermissions"> Array of key value pairs such that the key is an employee ID
        /// and the value is the number of profile ID that that employee is associated with this group. </param>
        /// <param name="deviceSerialNumbers"> Array of device's serial numbers to be associated with this group. </param>
        public void UpdateGroup(Group group, WcfEmployeeProfiles[] groupEmployeePermissions, string[] deviceSerialNumbers, int[] locationIds)
        {
            Group newGroupData = group;

            //Check all string parameter lengths prior to updating
            if (!VerifyLength(newGroupData.Name) || !VerifyLength(newGroupData.AuditImages))
            {
                Log.Write(Log.Type.warning, "Maximum string length violation: {0}", newGroupData.LogInfo());
                throw new ArgumentException("String length violation");
            }

            //grab a local pointer
            Group currentGroup = mAtcAdminContext.Groups.Where(d => d.GroupId == newGroupData.GroupId).FirstOrDefault();

            // Scalar fields are copied onto the tracked entity first, so the Deactivated check
            // below already sees the incoming value.
            currentGroup.ShallowLoad(newGroupData);

            // need to clear out all the Employees and Boxes before reassigning the new ones
            try
            { 
                // All three link sets are cleared before rebuilding; for a deactivated group they
                // stay empty once SaveChanges runs.
                currentGroup.Employees_Groups.Clear();
                currentGroup.Boxes.Clear();
                currentGroup.ParentLocations.Clear();

                //when a group is deactivated, it has been removed from all employees/boxes routines
                //all other cases, update accordingly
                if (!currentGroup.Deactivated)
                {
                    // loop through the groupEmployeePermissions array where each element 
                    // contains an employeeID and a profile that the employee is associated with this group
                    // then add it to the group's data structure as a Employees_Group type.
                    foreach (WcfEmployeeProfiles profile in groupEmployeePermissions.Where(p => p.ProfileId != 0))
                    {
                        currentGroup.Employees_Groups.Add(new Employees_Groups
                                                               {
                                                                   EmployeeId = profile.EmployeeId,
                                                                   GroupId = currentGroup.GroupId,
                                                                   ProfileId = profile.ProfileId
                                                               });
                    }

                    // loop through the deviceSerialNumbers array and copy each device to the group's data structure as a box type.
                    foreach (string serialNumber in deviceSerialNumbers)
                    {
                        var box = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase));
                        currentGroup.Boxes.Add(box.FirstOrDefault());
                    }

                    foreach (int locationId in locationIds)
                    {
                        var parentLocation = mAtcAdminContext.ParentLocations.Where(d => d.ParentId == locationId);
                        currentGroup.ParentLocations.Add(parentLocation.FirstOrDefault());
                    }
                }

            }
            catch (Exception e)
            {
                // Failures while rebuilding links are logged and rethrown, so SaveChanges does not
                // run with partly rebuilt or empty relationships.
                Log.Write(Log.Type.warning, "DAL: UpdateBox failed to update the  groups to employees or groups to boxes junction table. {0}", e);
                throw;
            }

            mAtcAdminContext.SaveChanges();
        }

        #endregion

        /// <summary>
        /// Returns the serial numbers of member devices that did not already inherit this group's
        /// options, so the caller can act on only those devices.
        /// </summary>
        public List<string> UpdateDevicesToInheritOptions(WcfGroup group, int currentEmployeeId, string changeSymbol, DateTime currentTime)
        {
            // This selection uses the same filter as the per-device log insert and runs before the
            // update, so the returned serial numbers match the devices that receive a log entry.
            List<string> updatedSerialNumbers = mAtcAdminContext.ExecuteStoreQuery<string>(@"
                SELECT bo.SerialNumber
                FROM Boxes bo
                JOIN Boxes_Groups bg ON bo.SerialNumber = bg.SerialNumber
                WHERE bg.GroupId = @groupId 
                AND  (bo.InheritedOptions is null OR bo.InheritedOptions != @groupId)
                ", new System.Data.SqlClient.SqlParameter("@groupId", group.Id)).ToList();

            // The three statements run as one batch in this order: both log inserts select only
            // devices whose InheritedOptions is not yet this group, so they must run before the
            // update sets it, or no device entry would ever be written.
            mAtcAdminContext.ExecuteStoreCommand(@"
                INSERT INTO EventLog (EventTime, EmployeeId, Data, ActionId)
                SELECT @currentTime, @actionEmployeeId, @logMessage, @actionCode

                INSERT INTO EventLog (EventTime, EmployeeId, Data, ActionId, SerialNumber)
                SELECT @currentTime, @actionEmployeeId, Groups.Name + @changeSymbol + @logMessage, @boxActionCode, bo.SerialNumber
                FROM Boxes bo
                JOIN Boxes_Groups bg ON bo.SerialNumber = bg.SerialNumber
                LEFT JOIN Groups ON bg.GroupId = Groups.GroupId
                WHERE bg.GroupId = @groupId 
                AND  (bo.InheritedOptions is null OR bo.InheritedOptions != @groupId)

                UPDATE bx
                  SET
                    InheritedOptions = @groupId
                  FROM
                    Boxes bx
	              JOIN
	                Boxes_Groups bg ON bx.SerialNumber = bg.SerialNumber
                  WHERE
                    bg.GroupId = @groupId",
                new System.Data.SqlClient.SqlParameter("@currentTime", currentTime),
                new System.Data.SqlClient.SqlParameter("@actionEmployeeId", currentEmployeeId),
                new System.Data.SqlClient.SqlParameter("@actionCode", (object)12308),
                new System.Data.SqlClient.SqlParameter("@boxActionCode", (object)4122),
                new System.Data.SqlClient.SqlParameter("@logMessage", group.Name),
                new System.Data.SqlClient.SqlParameter("@groupId", group.Id),
                new System.Data.SqlClient.SqlParameter("@changeSymbol", changeSymbol));


            // The store command writes straight to the database; SaveChanges here only pushes
            // whatever tracked entity changes are pending in the context.
            mAtcAdminContext.SaveChanges();

            return updatedSerialNumbers;
        } 
    }
}
