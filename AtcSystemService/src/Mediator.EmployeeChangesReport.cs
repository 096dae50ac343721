/*
 * Builds audit event logs that describe how a submitted employee differs from the stored one, and
 * works out which box serial numbers an employee loses access to. ReportEmployeeChanges loads the
 * stored employee through the data layer and compares it field by field, then compares box and
 * group assignments. It stamps each draft log with the acting employee, the affected employee and
 * the time, and returns what HandleEventLogEvent gives back for each draft.
 * CreateListOfRemovedBoxes replaces null Boxes and Groups arrays on the submitted employee with
 * empty ones, which ReportEmployeeChanges needs because it enumerates both without null checks.
 * Both methods write failures to the log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElnoNia;
using AtcDataContracts;
using AtcAdminDatabase;
using AlriTra.Common;
using System.Transactions;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Results come back in a fixed order: general and field logs first, then box logs, then
        /// group logs. A new employee yields a single "added" log instead. The stored employee's
        /// AdminProfile, Employees_Boxes and Employees_Groups are dereferenced directly, so they
        /// must be loaded.
        /// </summary>
        private WcfEventLog[] ReportEmployeeChanges(IReadWriteDal dal, WcfEmployee employee, int currentEmployeeId)
        {
            // Holds the values returned by HandleEventLogEvent, while logsList holds unprocessed
            // drafts and is reused for each of the three batches.
            var eventLogs = new List<WcfEventLog>();
            try
            {
                // Changes are only found if the stored record does not yet hold the submitted
                // values.
                var oldEmp = dal.GetEmployeeByEmployeeId(employee.EmployeeId);
                var logsList = new List<WcfEventLog>();

                //If this is a new employee
                if (oldEmp == null || oldEmp.EmployeeNumber == "blank")
                {
                    // A missing record, or one whose EmployeeNumber is the literal "blank", counts
                    // as new. Data then reads "Added employee <last>, <first>", and every field,
                    // box and group comparison below is skipped.
                    var desc = $"Added employee {employee.LastName}, {employee.FirstName}";

                    var log = new AtcDataContracts.WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeAddedChange,
                        EventTime = DateTime.UtcNow,
                        AffectedEmployeeId = employee.EmployeeId,
                        EmployeeId = currentEmployeeId,
                        Data = desc
                    };
                    // The caller receives what HandleEventLogEvent returns, not the draft built
                    // above.
                    eventLogs.Add(HandleEventLogEvent(log));

                    return eventLogs.ToArray();
                }


                // The two records are compared through their string forms, so any difference that
                // ToString renders produces one general edit log. That log carries both strings,
                // paired by EventLogDataChangeFieldCreate.
                var oldEmployeeString = oldEmp.ToString();
                var newEmployeeString = employee.ToString();
                if (newEmployeeString != oldEmployeeString)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EditEmployeeGeneral,
                        Data = EventLogDataChangeFieldCreate(oldEmployeeString, newEmployeeString)
                    });
                }


                // Profiles are compared by id but logged by name, so the new profile has to be
                // looked up to get its name.
                if (employee.AdminProfileId != oldEmp.AdminProfile.ProfileId)
                {
                    var newAdminProfile = dal.GetAdminProfileByProfileId(employee.AdminProfileId);
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeAdminProfileChange,
                        Data = EventLogDataChangeFieldCreate(oldEmp.AdminProfile.Name, newAdminProfile.Name)
                    });
                }
                if (employee.EmployeeNumber != oldEmp.EmployeeNumber)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeNumberChange,
                        Data = EventLogDataChangeFieldCreate(oldEmp.EmployeeNumber, employee.EmployeeNumber)
                    });
                }
                if (employee.UserName != oldEmp.UserName)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeUserNameChange,
                        Data = EventLogDataChangeFieldCreate(oldEmp.UserName, employee.UserName)
                    });
                }
                // A password change is logged with no Data, so neither the old value nor the new
                // one is written into the log.
                if (employee.Password != oldEmp.Password)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeePasswordChange
                    });
                }
                if (employee.BadgeNumber != oldEmp.BadgeNumber)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeBadgeChange,
                        Data = EventLogDataChangeFieldCreate(oldEmp.BadgeNumber, employee.BadgeNumber)
                    });
                }
                // Any change to ImageUpdated, including to or from null, produces a photo log with
                // no Data.
                if (employee.ImageUpdated != oldEmp.ImageUpdated)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeePhotoChange
                    });
                }
                // The direction is chosen by the new value. For example, an old timestamp with a
                // null new value gives BiometricsRemoved, and any non-null new value gives
                // BiometricsUpdated.
                if (employee.BiometricsUpdated != oldEmp.BiometricsUpdated)
                {
                    if (employee.BiometricsUpdated != null)
                    {
                        logsList.Add(new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.EmployeeBiometricsUpdated
                        });
                    }
                    else
                    {
                        logsList.Add(new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.EmployeeBiometricsRemoved
                        });
                    }
                }
                // Face biometrics follow the same rule: a non-null new value means updated, and
                // null means removed.
                if (employee.BiometricsFaceUpdated != oldEmp.BiometricsFaceUpdated)
                {
                    if (employee.BiometricsFaceUpdated != null)
                    {
                        logsList.Add(new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.EmployeeBiometricsFaceUpdated
                        });
                    }
                    else
                    {
                        logsList.Add(new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.EmployeeBiometricsFaceRemoved
                        });
                    }
                }
                if (employee.Email != oldEmp.Email)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeEmailChange
                    });
                }
                if (employee.CellPhone != oldEmp.CellPhone)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeCellPhoneChange
                    });
                }
                if (employee.Carrier != oldEmp.Carrier)
                {
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeCarrierChange
                    });
                }
                // Setting Deactivated to true logs EmployeeDeactivated, and changing it back to
                // false logs EmployeeReactivated.
                if (employee.Deactivated != oldEmp.Deactivated)
                {
                    var actionId = employee.Deactivated
                        ? (int)DranoRio.LogActions.EmployeeDeactivated
                        : (int)DranoRio.LogActions.EmployeeReactivated;
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = actionId
                    });
                }
                // If a zone id has no record, an empty string is used in its place, so the log is
                // still written.
                if (employee.ZoneId != oldEmp.ZoneId)
                {
                    var newZone = dal.GetZoneById(oldEmp.ZoneId);
                    var oldZone = dal.GetZoneById(employee.ZoneId);
                    logsList.Add(new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.EmployeeZoneChange,
                        Data = EventLogDataChangeFieldCreate((newZone == null) ? "" : newZone.Name, (oldZone == null) ? "" : oldZone.Name)
                    });
                }
                // Common fields are set here rather than in each initializer. UtcNow is read once
                // per log, so times within one call can differ slightly.
                logsList.ForEach(ld =>
                {
                    ld.EventTime = DateTime.UtcNow;
                    ld.EmployeeId = currentEmployeeId;
                    ld.AffectedEmployeeId = employee.EmployeeId;
                    eventLogs.Add(HandleEventLogEvent(ld));
                });

                // Both lookups are fetched once and reused by the queries below. First throws
                // InvalidOperationException when a profile id or serial number is absent, and the
                // catch block logs and rethrows it.
                var boxProfilesInSystem = dal.GetDeviceProfiles();
                var boxesInSystem = dal.GetBoxesInSystem();

                // Box assignments are matched by SerialNumber. One that is in the old list but not
                // the new one becomes a "Removed from <profile> on <box>" log. The box object
                // itself is interpolated, so its ToString decides that part of the text.
                var removedBoxes = oldEmp.Employees_Boxes
                                         .Where(eb => !employee.Boxes.Any(x => x.SerialNumber == eb.SerialNumber))
                                         .Select(eb =>
                                                 new WcfEventLog
                                                 {
                                                     Data =
                                                     $"Removed from {boxProfilesInSystem.First(bp => bp.Id == eb.ProfileId).Name} on {boxesInSystem.First(b => b.SerialNumber == eb.SerialNumber)}",
                                                     SerialNumber = eb.SerialNumber
                                                 });
                // A serial number present on both sides whose ProfileId differs becomes a "Changed
                // from <old profile> to <new profile>" log. For example, serial S1 moving from
                // profile 3 to profile 5 gives one entry naming both profiles.
                var changedBox = oldEmp.Employees_Boxes
                                        .Where(eb => employee.Boxes.Any(x => x.SerialNumber == eb.SerialNumber))
                                        .Where(
                                            cb => cb.ProfileId != employee.Boxes.First(b => b.SerialNumber == cb.SerialNumber).ProfileId)
                                        .Select(eb =>
                                                new WcfEventLog
                                                {
                                                    Data =
                                                    $"Changed from {boxProfilesInSystem.First(bp => bp.Id == eb.ProfileId).Name} to {boxProfilesInSystem.First(bp => bp.Id == employee.Boxes.First(b => b.SerialNumber == eb.SerialNumber).ProfileId).Name} on {boxesInSystem.First(b => b.SerialNumber == eb.SerialNumber)}",
                                                    SerialNumber = eb.SerialNumber
                                                });

                // Serial numbers in the new list that are missing from the old one become "Added
                // <profile> to <box>" logs.
                var createdBoxes = employee.Boxes.Where(b => !oldEmp.Employees_Boxes.Any(x => x.SerialNumber == b.SerialNumber))
                                           .Select(ab =>
                                                   new WcfEventLog
                                                   {
                                                       Data =
                                                       $"Added {boxProfilesInSystem.First(bp => bp.Id == ab.ProfileId).Name} to {boxesInSystem.First(b => b.SerialNumber == ab.SerialNumber)}",
                                                       SerialNumber = ab.SerialNumber
                                                   });
                // The three queries are lazy, so ToList here is where the profile and box lookups
                // actually run and where a missing lookup would throw.
                logsList = removedBoxes.Union(changedBox.Union(createdBoxes)).ToList();
                logsList.ForEach(ld =>
                {
                    // Every box log shares one action id and differs only in its Data text and
                    // SerialNumber.
                    ld.ActionId = (int)DranoRio.LogActions.EmployeeBoxChange;
                    ld.EventTime = DateTime.UtcNow;
                    ld.EmployeeId = currentEmployeeId;
                    ld.AffectedEmployeeId = employee.EmployeeId;
                    eventLogs.Add(HandleEventLogEvent(ld));
                });

                // Groups are matched by GroupId. The text names only the profile, and GroupId
                // carries the group.
                var removedGroups = oldEmp.Employees_Groups
                                          .Where(eg => !employee.Groups.Any(x => x.GroupId == eg.GroupId))
                                          .Select(eg =>
                                                  new WcfEventLog
                                                  {
                                                      Data =
                                                      $"Removed {boxProfilesInSystem.First(bp => bp.Id == eg.ProfileId).Name}",
                                                      GroupId = eg.GroupId
                                                  });

                // A group kept on both sides with a different ProfileId produces Data of the form
                // "<old profile> -> <new profile>".
                var changedGroup = oldEmp.Employees_Groups
                                         .Where(eg => employee.Groups.Any(x => x.GroupId == eg.GroupId) == true)
                                         .Where(
                                             cg => cg.ProfileId != employee.Groups.First(g => g.GroupId == cg.GroupId).ProfileId)
                                         .Select(cg =>
                                                 new WcfEventLog
                                                 {
                                                     Data =
                                                     $"{boxProfilesInSystem.First(bp => bp.Id == cg.ProfileId).Name} -> {boxProfilesInSystem.First(bp => bp.Id == employee.Groups.First(g => g.GroupId == cg.GroupId).ProfileId).Name}",
                                                     GroupId = cg.GroupId
                                                 });

                // Groups in the new list that the stored employee lacks become "Added <profile>"
                // logs.
                var addedGroups = employee.Groups.Where(eg => !oldEmp.Employees_Groups.Any(x => x.GroupId == eg.GroupId))
                                          .Select(eg =>
                                                  new WcfEventLog
                                                  {
                                                      Data = $"Added {boxProfilesInSystem.First(bp => bp.Id == eg.ProfileId).Name}",
                                                      GroupId = eg.GroupId
                                                  });
                // As with boxes, the group queries run at this point, and every entry gets the
                // single group-change action id below.
                logsList = removedGroups.Union(changedGroup.Union(addedGroups)).ToList();
                logsList.ForEach(ld =>
                {
                    ld.ActionId = (int)DranoRio.LogActions.EmployeeGroupChange;
                    ld.EventTime = DateTime.UtcNow;
                    ld.EmployeeId = currentEmployeeId;
                    ld.AffectedEmployeeId = employee.EmployeeId;
                    eventLogs.Add(HandleEventLogEvent(ld));
                });
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the original exception with its stack trace intact.
                Log.Write(Log.Type.ERROR, "ReportEmployeeChanges failed to save the updated employee information. {0}", ex);
                throw;
            }


            // An existing employee with no differences gets an empty array.
            return eventLogs.ToArray();
        }

        /// <summary>
        /// Returns the serial numbers the employee could reach before this update and cannot reach
        /// after it. As a side effect, null Boxes and Groups on the argument are replaced with
        /// empty arrays.
        /// </summary>
        private List<string> CreateListOfRemovedBoxes(WcfEmployee wcfEmployee)
        {
            // This method opens its own data adapter, which is disposed when the method returns or
            // throws.
            using (var dal = GetServiceDataAdapterLibrary())
            {
                if (wcfEmployee.Boxes == null)
                {
                    wcfEmployee.Boxes = new WcfEmployeeBoxes[0];
                }
                if (wcfEmployee.Groups == null)
                {
                    wcfEmployee.Groups = new WcfEmployeeGroups[0];
                }
                try
                {
                    // The stored record is the "before" state, so the result is only meaningful
                    // while it still holds the old assignments.
                    var oldEmployee = dal.GetEmployeeByEmployeeId(wcfEmployee.EmployeeId);
                    // With no stored employee there is nothing that could be lost, so the result
                    // is empty.
                    if (oldEmployee == null)
                    {
                        return new List<string>();
                    }

                    // Group definitions are read now, so the box lists of groups on both the old
                    // and new side reflect current group contents.
                    var groups = dal.GetGroupsInSystem().ToList();

                    // The new set is the direct box serials joined with the serials of every box
                    // in each submitted group. A deactivated employee keeps an empty set, which
                    // means every previously reachable box is returned as removed.
                    var newBoxes = wcfEmployee.Deactivated
                        ? new List<string>()
                        : wcfEmployee.Boxes.Select(x => x.SerialNumber)
                            .Union(groups
                                .Where(g => wcfEmployee.Groups.Any(wcfg => wcfg.GroupId == g.GroupId))
                                .SelectMany(g => g.Boxes)
                                .Select(b => b.SerialNumber))
                            .Distinct();

				    // Only the profile's FullBoxAccess flag is used from here on.
				    var newAdminProfile = dal.GetAdminProfileByProfileId(wcfEmployee.AdminProfileId);


                    //if they had full box access during the last authorization and they do not now, then their boxes need to be 'recalculated' and any boxes no longer authorized need returned
                    if (oldEmployee.AdminProfile.FullBoxAccess && !newAdminProfile.FullBoxAccess)
                    {
                        // When full access is lost, every box in the system that is outside the
                        // new set is returned. For example, with system boxes A, B and C and a new
                        // set of {A}, the result is B and C.
                        return
                            dal.GetBoxesInSystem().ToList().Where(b => !newBoxes.Any(nb => nb == b.SerialNumber)).Select(b => b.SerialNumber).ToList();
                    }


                    // Serial numbers the employee reached through old group memberships, resolved
                    // with the current group definitions.
                    var oldAuthorizedBoxes = groups.Where(g => oldEmployee.Employees_Groups.Any(eg => eg.GroupId == g.GroupId))
                        .SelectMany(g => g.Boxes)
                        .Select(b => b.SerialNumber)
                        .Distinct();

                    // Old direct boxes joined with old group boxes, minus the new set. For
                    // example, old direct {A}, old group {B} and new {B, C} give {A}. Except also
                    // removes duplicates.
                    var removedBoxes = oldEmployee.Employees_Boxes.Select(box => box.SerialNumber)
                        .Distinct()
                        .Union(oldAuthorizedBoxes).Distinct()
                        .Except(newBoxes)
                        .ToList();

                    return removedBoxes;
                }
                catch (Exception e)
                {
                    // The error is logged, and the exception is rethrown to the caller unchanged.
                    Log.Write(Log.Type.ERROR, "CreateListOfRemovedBoxes failed: {0}", e);
                    throw;
                }
            }
        }
    }
}
