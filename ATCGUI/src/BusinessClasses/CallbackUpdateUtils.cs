/*
 * Copies custom profile definitions from the service into the local database. For each incoming
 * profile it finds or creates the Profile row with the same id and sets its name. Each permission
 * then becomes a write to the Profile boolean property whose name matches the BoxProfileTasks
 * member for that task. All rows are saved in one SaveChanges call at the end, so an exception
 * thrown partway leaves the whole batch unsaved by this method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AtcDataContracts;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    public static class CallbackUpdateUtils
    {
        public static void UpdateCustomProfiles(WcfProfileData[] customProfiles, AtcBoxEntities database)
        {
            // A null or empty array returns before SaveChanges, so nothing is written.
            if (customProfiles == null) return;
            if (customProfiles.Length == 0) return;

            // Readable bool properties of Profile are collected once and serve as the lookup table
            // for every permission of every profile.
            IEnumerable<PropertyInfo> boolPropertyInfos = typeof(Profile).GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            foreach (var customProfile in customProfiles)
            {
                Log.Write("Updating custom profile id {0} name {1} to dB", customProfile.Id, customProfile.Name);

                // Ids of 3 and below are refused, and one such id aborts the whole batch.
                if (customProfile.Id <= 3)
                {
                    Log.Write("Custom profile id {0} name {1} trying to use reserved default id", customProfile.Id, customProfile.Name);
                    throw new ArgumentException(String.Format("Custom profile id {0} cannot use reserved id value", customProfile.Id));
                }

                if (customProfile.Permissions == null)
                {
                    Log.Write(Log.Type.Error, "Custom profile id {0} name {1} had null array of permissions", customProfile.Id, customProfile.Name);
                    throw new NullReferenceException(String.Format("Custom profile id {0} had null permissions array", customProfile.Id));
                }

                var dbProfile = database.Profiles.Where(p => p.ProfileId == customProfile.Id).FirstOrDefault();
                if (dbProfile == null)
                {
                    Log.Write("Custom profile did not already exist, adding to db");
                    dbProfile = new Profile();
                    dbProfile.ProfileId = customProfile.Id;
                    database.Profiles.AddObject(dbProfile);
                }

                dbProfile.Name = customProfile.Name;

                foreach (var permission in customProfile.Permissions)
                {
                    // The raw task number must name a BoxProfileTasks member before the cast, so
                    // unknown numbers throw instead of becoming unnamed enum values.
                    if (Enum.IsDefined(typeof(BoxProfileTasks), permission.Task) == false)
                    {
                        Log.Write(Log.Type.Error, "Permission {0} not defined for BoxProfileTasks enum", permission.Task);
                        throw new ArgumentException(String.Format("Custom profile id {0} contains invalid permission task {1}", customProfile.Id, permission.Task));
                    }

                    var safePermission = (BoxProfileTasks) permission.Task;
                    // The enum member name is the key: a task whose name equals a bool property of
                    // Profile sets that property to the permission flag, while a defined task with
                    // no such property is only logged.
                    var matchingProperty = boolPropertyInfos.FirstOrDefault(b => b.Name == safePermission.ToString());
                    if (matchingProperty != null)
                    {
                        matchingProperty.GetSetMethod().Invoke(dbProfile, new object[] { permission.Permission });
                    }
                    else
                    {
                        Log.Write(Log.Type.Error, "Couldn't find property in database that matches {0}", safePermission.ToString());
                    }
                }
            }

            database.SaveChanges();
        }
    }
}
