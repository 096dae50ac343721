/*
 * Part of the admin data-access class. It pushes a group's box settings onto the boxes that
 * inherit from that group, adds and updates parent and child work locations and their links, and
 * reads tools by device serial, tag and color tag. Every method works through the one shared
 * context, mAtcAdminContext, so entities one call loads or changes stay tracked for the next call.
 * Add methods save and then read the new id back by location name, or return -1 after logging a
 * failure. Update methods log the exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using AtcDataContracts;
using System.Data.Objects;
using System.Data.SqlClient;
using AlriTra.Common;

namespace AtcAdminDatabase {
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal {

        #region Group Server wrappers
        // For Group Server use only, not database server

        /// <summary>
        /// Updates the box options for all devices that inherit from this specific group
        /// </summary>
        /// <param name="group">Group with the updated box options</param>
        public void GroupRemoveDevices(WcfGroup group) {
            // Nullable so that a group with no local file server writes NULL into
            // LocalFileServerId; the null-coalesce to DBNull.Value at the parameter does that
            // conversion.
            int? localFileServer;

            // The group and its BoxConfiguration must be non-null here; only LocalFileServer is
            // allowed to be null.
            if (group.BoxConfiguration.LocalFileServer != null) {
                localFileServer = group.BoxConfiguration.LocalFileServer.Id;
            } else {
                localFileServer = null;
            }

            //timout in AtcBox is in minutes, not seconds
            double boxTimeout = (group.BoxConfiguration.InactivityTimeoutSeconds / 60d);

            //zero special case is for one that hasen't been converted yet
            if (boxTimeout == 0) {
                // A stored value of 0 seconds gives 0 minutes and takes the minimum. The
                // @autoLogoutEnabled parameter below is then false, because it tests the seconds
                // value for being above zero.
                boxTimeout = TimeoutConsts.MinAutoLogoutTimeout;
            
            //if greater than max force it to the max
            } else if (boxTimeout > TimeoutConsts.MaxAutoLogoutTimeout) {
                // For example, 90 seconds gives 1.5 minutes. That value is kept only if it lies
                // between MinAutoLogoutTimeout and MaxAutoLogoutTimeout; otherwise it is clamped
                // to the nearer bound and the change is logged.
                Log.Write("Adjusting AutoLogoutTime to maximum");
                boxTimeout = TimeoutConsts.MaxAutoLogoutTimeout;
            //if too small force it to the min
            } else if (boxTimeout < TimeoutConsts.MinAutoLogoutTimeout) {
                Log.Write("Adjusting AutoLogoutTime to minimum");
                boxTimeout = TimeoutConsts.MinAutoLogoutTimeout;
            }

            // Bulk SQL update. Much more efficient than updating each record separately.
            mAtcAdminContext.ExecuteStoreCommand(@"
            UPDATE bx
                SET
                AuditImages = @auditImages, AutoLogoutTime = @autoLogoutTime, AutoLogoutEnabled = @autoLogoutEnabled, NotYourToolPrompt = @notYourTool,
                InactivityTimeout = @inactivityTimeout, DrawerOpenTimeout = @drawerOpenTimeout, DrawerOpenLegacy = @drawerOpenLegacy,
                SecondLookKitVerify = @secondLookKit, CompleteOpens = @completeOpens, WorkOrderEntryEnabled = @workOrdersEnabled, DualAudit = @dualAudit, 
                BoxAuditToolConfirm = @BoxAuditToolConfirm, BoxAuditDrawerConfirm = @BoxAuditDrawerConfirm, Language = @language, AudioAlertLevel = @audioAlert,
                ImageQuality = @imageQuality, LogOutWarning = @logOutWarning, LocalFileServerId = @fileServerId, InheritedOptions = null
                FROM
                Boxes bx
                WHERE
                bx.InheritedOptions = @groupId",
                new SqlParameter("@auditImages", group.BoxConfiguration.AuditImages),
                new SqlParameter("@autoLogoutTime", boxTimeout),
                new SqlParameter("@autoLogoutEnabled", group.BoxConfiguration.InactivityTimeoutSeconds > 0),
                new SqlParameter("@inactivityTimeout", group.BoxConfiguration.InactivityTimeoutSeconds),
                new SqlParameter("@drawerOpenTimeout", group.BoxConfiguration.DrawerOpenTimeoutSeconds),
                new SqlParameter("@drawerOpenLegacy", group.BoxConfiguration.DrawerOpenLegacy),
                new SqlParameter("@notYourTool", group.BoxConfiguration.NotYourToolPrompt),
                new SqlParameter("@secondLookKit", group.BoxConfiguration.SecondLookKitVerify),
                new SqlParameter("@completeOpens", group.BoxConfiguration.CompleteOpens),
                new SqlParameter("@workOrdersEnabled", group.BoxConfiguration.WorkOrderEntryEnabled),
                new SqlParameter("@dualAudit", group.BoxConfiguration.DualAudit),
                new SqlParameter("@BoxAuditToolConfirm", group.BoxConfiguration.BoxAuditIssuedToolConfirm),
                new SqlParameter("@BoxAuditDrawerConfirm", group.BoxConfiguration.BoxAuditDrawerConfirm),
                new SqlParameter("@language", group.BoxConfiguration.Language),
                new SqlParameter("@audioAlert", group.BoxConfiguration.AudioAlertLevel),
                new SqlParameter("@imageQuality", group.BoxConfiguration.ImageQuality),
                new SqlParameter("@logOutWarning", group.BoxConfiguration.LogOutWarningOptions),
                new SqlParameter("@fileServerId", (object)localFileServer ?? DBNull.Value),
                new SqlParameter("@groupId", group.Id));

            // The UPDATE already ran when ExecuteStoreCommand returned. It copied the settings to
            // each box whose InheritedOptions equals group.Id and set that column to null, so
            // those boxes stop inheriting and GroupAddInheritingDevices no longer finds them for
            // this group. SaveChanges writes any other tracked changes; Box entities the context
            // already holds are not refreshed by the raw command.
            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Returns the caller's serials merged with the serials of boxes that still inherit from
        /// groupId. Union removes duplicates with the default case-sensitive string comparison, so
        /// "ab1" and "AB1" both stay. The box list is read now, but the union is only enumerated by
        /// the caller.
        /// </summary>
        public IEnumerable<string> GroupAddInheritingDevices(int groupId, IEnumerable<string> devices) {
            List<string> newDevices = mAtcAdminContext.Boxes.Where(d => d.InheritedOptions == groupId).Select(d => d.SerialNumber).ToList();

            return devices.Union(newDevices);
        }
        #endregion

        #region Location Methods
        #region GetLocationJunction
        /// <summary>
        /// ToList loads every parent location with its Boxes into memory first. The second from
        /// then flattens them into one pair per parent-box link, so a parent with no boxes yields
        /// no pair.
        /// </summary>
        public List<WcfLocationDeviceAssociation> GetLocationDeviceAssociations() {
            return (from p in mAtcAdminContext.ParentLocations.Include("Boxes").Select(d => d).ToList()
                    from b in p.Boxes
                    select new WcfLocationDeviceAssociation(p.ParentId, b.SerialNumber)).ToList();
        }

        /// <summary>
        /// Same flattening as the device associations, giving one pair per parent-group link.
        /// </summary>
        public List<WcfLocationGroupAssociation> GetLocationGroupAssociations() {
            return (from p in mAtcAdminContext.ParentLocations.Include("Groups").Select(d => d).ToList()
                    from g in p.Groups
                    select new WcfLocationGroupAssociation(p.ParentId, g.GroupId)).ToList();
        }

        /// <summary>
        /// Same flattening, giving one pair per parent-child location link.
        /// </summary>
        public List<WcfLocationLocationAssociation> GetLocationLocationAssociations() {
            return (from p in mAtcAdminContext.ParentLocations.Include("ChildLocations").Select(d => d).ToList()
                    from c in p.ChildLocations
                    select new WcfLocationLocationAssociation(p.ParentId, c.ChildId)).ToList();
        }
        #endregion

        #region ParentLocations

        /// <summary>
        /// Returns an unexecuted query with three eager-loaded collections; it runs only when the
        /// caller enumerates it, and the context must still be alive then.
        /// </summary>
        public IQueryable<ParentLocation> GetParentWorkLocationsInSystem() {
            return mAtcAdminContext.ParentLocations.Include("ChildLocations").Include("Boxes").Include("Groups").Select(d => d);
        }

        /// <summary>
        /// ToList runs the store query first, so CopyToWcfNoRelationships runs in memory over each
        /// loaded entity rather than inside the query.
        /// </summary>
        public List<WcfLocation> GetParentLocations() {
            return mAtcAdminContext.ParentLocations.Select(d => d).ToList().Select(x => x.CopyToWcfNoRelationships()).ToList();
        }

        /// <summary>
        /// Returns null when no parent has this id; children, boxes and groups are loaded with it.
        /// </summary>
        public ParentLocation GetParentLocationFromId(int locationId) {
            return mAtcAdminContext.ParentLocations.Include("ChildLocations").Include("Boxes").Include("Groups").Where(d => d.ParentId == locationId).FirstOrDefault();
        }

        public bool IsParentLocationInSystem(int locationId) {
            return mAtcAdminContext.ParentLocations.Any(u => u.ParentId == locationId);
        }

        /// <summary>
        /// Builds the parent with its links to children, boxes and groups, inserts it and returns
        /// its new ParentId. Any failure while linking or saving is logged and gives -1; only a
        /// failed length check throws.
        /// </summary>
        public int AddParentLocation(string location, bool workOrderEntryEnabled, WcfLocation[] children, string[] boxes, int[] groups,
                                     int? zoneId) {
            // The length check runs before any database work, so an over-long name throws without
            // touching the context.
            if (!VerifyLength(location)) {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", location);
                throw new ArgumentException("String length violation");
            }

            ParentLocation newParent;

            try {
                newParent = new ParentLocation {
                    Location = location, Deactivated = false, WorkOrderEntryEnabled = workOrderEntryEnabled,
                    ZoneId = zoneId
                };

                try {
                    // Children are matched by name against ChildLocation.Location, not by Id, and
                    // names with no match are skipped. A null children array throws inside the
                    // try, which logs the error and returns -1.
                    foreach (WcfLocation child in children) {
                        ChildLocation c =
                            mAtcAdminContext.ChildLocations.Where(d => d.Location == child.Name).FirstOrDefault();
                        if (c != null)
                            newParent.ChildLocations.Add(c);
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR,
                                  "DAL: AddParentLocation failed to add the work location to the ParentLocations_ChildLocations junction table. {0}",
                                  ex);
                    return -1;
                }

                try {
                    if (boxes != null) {
                        // A null boxes array adds no boxes. Each serial is compared ignoring case,
                        // and serials that match no box are skipped.
                        foreach (string b in boxes) {
                            Box thatBox =
                                mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(b, StringComparison.OrdinalIgnoreCase))
                                    .FirstOrDefault();
                            if (thatBox != null)
                                newParent.Boxes.Add(thatBox);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "DAL: AddParentLocation failed to add the boxes. {0}", ex);
                    return -1;
                }

                try {
                    if (groups != null) {
                        // Group ids with no matching group are skipped; a null array adds no
                        // groups.
                        foreach (int gr in groups) {
                            Group thatGroup = mAtcAdminContext.Groups.Where(d => d.GroupId == gr).FirstOrDefault();
                            if (thatGroup != null)
                                newParent.Groups.Add(thatGroup);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "DAL: AddParentLocation failed to add the groups. {0}", ex);
                    return -1;
                }

                // The parent is added only after all links are resolved, so a single SaveChanges
                // inserts the parent row and its junction rows together.
                mAtcAdminContext.ParentLocations.AddObject(newParent);
                mAtcAdminContext.SaveChanges();
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "DAL: AddParentLocation failed to add the work location to the ParentLocation table. {0}",
                              ex);
                return -1;
            }

            // Reads the id back by name. If several parent locations share this name, it returns
            // whichever matching row the query yields first.
            return
                mAtcAdminContext.ParentLocations.Where(d => d.Location == location).Select(d => d.ParentId).First();
        }

        /// <summary>
        /// Overwrites the scalar fields and replaces every association from the arrays passed in.
        /// Children are matched by Id here, unlike AddParentLocation, which matches them by name.
        /// </summary>
        public void UpdateParentLocation(int parentId, string location, bool deactivated, bool workOrder, WcfLocation[] children,
                                         string[] boxes, int[] groups, int? zoneId) {
            try {
                ParentLocation parentLocation =
                    mAtcAdminContext.ParentLocations.Where(d => d.ParentId == parentId).FirstOrDefault();
                parentLocation.Location = location;
                parentLocation.Deactivated = deactivated;
                parentLocation.WorkOrderEntryEnabled = workOrder;
                parentLocation.ZoneId = zoneId;

                // Clearing and then re-adding means a child in both the old and new sets is
                // removed and re-added before SaveChanges, which stores only the net result. The
                // children array must be non-null even for a deactivated location.
                parentLocation.ChildLocations.Clear();
                foreach (WcfLocation child in children) {
                    ChildLocation c =
                        mAtcAdminContext.ChildLocations.Where(d => d.ChildId == child.Id).FirstOrDefault();
                    if (c != null)
                        parentLocation.ChildLocations.Add(c);
                }

                // A deactivated location keeps its child links but loses every box and group link.
                // When it is active, boxes and groups must both be non-null.
                parentLocation.Boxes.Clear();
                parentLocation.Groups.Clear();
                if (!deactivated) {
                    foreach (string b in boxes) {
                        Box thatBox =
                            mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(b, StringComparison.OrdinalIgnoreCase))
                                .FirstOrDefault();
                        if (thatBox != null)
                            parentLocation.Boxes.Add(thatBox);
                    }

                    foreach (int gr in groups) {
                        Group thatGroup = mAtcAdminContext.Groups.Where(d => d.GroupId == gr).FirstOrDefault();
                        if (thatGroup != null)
                            parentLocation.Groups.Add(thatGroup);
                    }
                }
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "DAL: UpdateParentLocation failed to update the parent location in the database. {0}", ex);
                throw;
            }

            // Reached only when the update succeeded; a missing parentId gives a null reference
            // that is caught, logged and rethrown.
            mAtcAdminContext.SaveChanges();
        }
        #endregion

        #region ChildLocations
        /// <summary>
        /// Deferred query with ParentLocations eager-loaded; it executes when enumerated.
        /// </summary>
        public IQueryable<ChildLocation> GetChildWorkLocationsInSystem() {
            return mAtcAdminContext.ChildLocations.Include("ParentLocations").Select(d => d);
        }

        /// <summary>
        /// Materialized before conversion, as in GetParentLocations.
        /// </summary>
        public List<WcfLocation> GetChildLocations() {
            return mAtcAdminContext.ChildLocations.Select(d => d).ToList().Select(x => x.CopyToWcfNoRelationships()).ToList();
        }

        /// <summary>
        /// Returns null when no child has this id.
        /// </summary>
        public ChildLocation GetChildLocationFromId(int locationId) {
            return mAtcAdminContext.ChildLocations.Include("ParentLocations").Where(d => d.ChildId == locationId).FirstOrDefault();
        }

        public bool IsChildLocationInSystem(int locationId) {
            return mAtcAdminContext.ChildLocations.Any(u => u.ChildId == locationId);
        }

        /// <summary>
        /// Inserts a child location linked to the named parents and returns its new ChildId, or -1
        /// after logging a failure.
        /// </summary>
        public int AddChildLocation(string location, bool workOrderEntryEnabled, List<WcfLocation> parents, int? zoneId) {
            if (!VerifyLength(location)) {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", location);
                throw new ArgumentException("String length violation");
            }

            try {
                ChildLocation newChild = new ChildLocation {
                                                               Location = location, Deactivated = false,
                                                               WorkOrderEntryEnabled = workOrderEntryEnabled,
                                                               ZoneId = zoneId
                                                           };

                try {
                    // Parents are matched by name. Each match is added without a null check, and
                    // any exception in this loop, including one from a null parents list, is
                    // logged and gives -1.
                    foreach (WcfLocation dad in parents) {
                        IQueryable<ParentLocation> theParent =
                            mAtcAdminContext.ParentLocations.Where(d => d.Location == dad.Name);
                        newChild.ParentLocations.Add(theParent.FirstOrDefault());
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR,
                                  "DAL: AddChildLocation failed to add the work location to the ParentLocations_ChildLocations junction table. {0}",
                                  ex);
                    return -1;
                }

                // One SaveChanges inserts the child row and its junction rows.
                mAtcAdminContext.ChildLocations.AddObject(newChild);
                mAtcAdminContext.SaveChanges();
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "DAL: AddChildLocation failed to add the work location to the ChildLocation table. {0}", ex);
                return -1;
            }

            // Reads the id back by name; with duplicate names, the first matching row's ChildId is
            // returned.
            return mAtcAdminContext.ChildLocations.Where(d => d.Location == location).Select(d => d.ChildId).First();
        }

        /// <summary>
        /// Overwrites the fields and rebuilds the parent links from the parents list, which are
        /// matched by Id.
        /// </summary>
        public void UpdateChildLocation(int childId, string location, bool deactivated, bool workOrderEntryEnabled, List<WcfLocation> parents,
                                        int? zoneId) {
            try {
                ChildLocation childLocation =
                    mAtcAdminContext.ChildLocations.Where(d => d.ChildId == childId).FirstOrDefault();
                childLocation.Location = location;
                childLocation.Deactivated = deactivated;
                childLocation.WorkOrderEntryEnabled = workOrderEntryEnabled;
                childLocation.ZoneId = zoneId;

                // A deactivated child ends up with no parent links; when it is active, parents
                // must be non-null.
                childLocation.ParentLocations.Clear();
                if (!deactivated) {
                    foreach (WcfLocation par in parents) {
                        IQueryable<ParentLocation> p = mAtcAdminContext.ParentLocations.Where(d => d.ParentId == par.Id);
                        childLocation.ParentLocations.Add(p.FirstOrDefault());
                    }
                }
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "DAL: UpdateChildLocation failed to update the child location in the database. {0}", ex);
                throw;
            }

            // Reached only when the changes above succeeded; a caught exception is logged and
            // rethrown.
            mAtcAdminContext.SaveChanges();
        }
        #endregion
        #endregion

        /// <summary>
        /// Maps each non-blank tag on tools outside the given device to that tool's identifier.
        /// Blankness is tested on the trimmed tag, but the key stored is the untrimmed Tag, so "
        /// T1" and "T1" become separate keys.
        /// </summary>
        public Dictionary<string, ToolIdentifier> GetToolsWithTags(string serialNumber) {
            List<Tool> tools =
                    mAtcAdminContext.Tools.Where(
                            d => d.Tag != null && d.Tag.Trim() != string.Empty && !d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase))
                                                                        .ToList();

            // Checking for duplicate keys lets us alert the user early that the database
            // contains some bad information, because the database *shouldn't* contain duplicate tags
            Dictionary<string, ToolIdentifier> tag2Tool =
                    new Dictionary<string, ToolIdentifier>(StringComparer.OrdinalIgnoreCase);

            // Keys ignore case, so tags "T1" and "t1" on two tools count as duplicates. The first
            // tool read keeps the key, and each later one is only logged as a warning.
            foreach (Tool t in tools) {
                if (tag2Tool.ContainsKey(t.Tag)) {
                    Log.Write(Log.Type.WARNING, "Duplicate tag found in database: {0}", t.Tag);
                } else {
                    tag2Tool.Add(t.Tag, t.ToToolIdentifier());
                }
            }

            return tag2Tool;
        }

        /// <summary>
        /// Color tags of tools on other devices, keeping only positive values. Duplicates are kept,
        /// so the list can repeat a color.
        /// </summary>
        public List<int> GetToolsOutsideDeviceWithColorTags(string serialNumber) {
            return mAtcAdminContext.Tools.Where(d => d.ColorTag != null && d.ColorTag > 0
                                                     && !d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).Select(d => d.ColorTag.Value).ToList();
        }

        /// <summary>
        /// Loads every tool with maintenances, issued tool and statuses, then converts each one in
        /// memory.
        /// </summary>
        public List<WcfTool> GetTools() {
            return mAtcAdminContext.Tools.Include("CombinedMaintenances").Include("IssuedTool").Include("ToolStatuses").Select(d => d).ToList().Select(x => x.CopyToWcfTool()).ToList();
        }

        /// <summary>
        /// The serial filter is applied in the store query, before conversion.
        /// </summary>
        public List<WcfTool> GetTools(string serialNumber) {
            return mAtcAdminContext.Tools.Include("CombinedMaintenances").Include("IssuedTool").Include("ToolStatuses").Where(d => d.SerialNumber == serialNumber).ToList().Select(x => x.CopyToWcfTool()).ToList();
        }

        /// <summary>
        /// Returns tracked entities rather than WCF copies. The includes load the box,
        /// maintenances, the issued tool with its employee and locations, and the statuses with
        /// their employees.
        /// </summary>
        public List<Tool> GetToolsInBox(string serialNumber) {
            return mAtcAdminContext.Tools.Include("Box").Include("CombinedMaintenances").Include("IssuedTool").Include("IssuedTool.Employee").Include("IssuedTool.ParentLocation").Include("IssuedTool.ChildLocation").Include("ToolStatuses").Include("ToolStatuses.Employee")
                .Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Same includes as GetToolsInBox except ToolStatuses.Employee, restricted to one drawer of
        /// the device.
        /// </summary>
        public List<Tool> GetToolsInDrawer(string serialNumber, int drawer) {
            return mAtcAdminContext.Tools.Include("Box").Include("IssuedTool").Include("CombinedMaintenances").Include("IssuedTool.Employee").Include("IssuedTool.ParentLocation").Include("IssuedTool.ChildLocation").Include("ToolStatuses")
                .Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && d.Drawer == drawer)
                .ToList();
        }

        /// <summary>
        /// Both ToolId and serial number must match; returns null when no tool does.
        /// </summary>
        public Tool GetTool(int toolId, string serialNumber) {
            return mAtcAdminContext.Tools.Include("Box").Include("CombinedMaintenances").Include("IssuedTool").Include("IssuedTool.Employee").Include("IssuedTool.ParentLocation").Include("IssuedTool.ChildLocation").Include("ToolStatuses").Include("ToolStatuses.Employee")
                .Where(d => d.ToolId == toolId && d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Same match as GetTool, but no related data is eager-loaded.
        /// </summary>
        public Tool GetToolNoIncludes(int toolId, string serialNumber) {
            return mAtcAdminContext.Tools.Where(d => d.ToolId == toolId && d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Searches tools on every device. It returns null when none has this color tag, and an
        /// arbitrary one of them when several share it.
        /// </summary>
        public Tool GetToolByColorTag(int colorTag) {
            return mAtcAdminContext.Tools.Where(d => d.ColorTag == colorTag).FirstOrDefault();
        }
    }
}
