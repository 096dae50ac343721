/*
 * Receives callbacks pushed by the device service and applies them to the box. File transfer
 * requests and service lock release are handed to the mediator, while employee, box and tool
 * updates are written to the local database. Employee and box updates run in retry loops that open
 * a fresh entity context per attempt, and the mediator's concurrency handler decides, from a
 * falling retry count, whether to try again. After a successful save, follow-up work is triggered:
 * picture, biometric and face downloads for an employee, or an UpdateBox event for the whole box.
 */
using System;
using System.Data;
using AtcDataContracts;
using AlriTra.Common;
using System.Linq;
using System.Transactions;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Callbacks are dispatched without the caller's synchronization context, so these methods run
    /// on service threads rather than the UI thread. The raised object-graph limit keeps large box
    /// updates from being rejected by the serializer.
    /// </summary>
    [System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false, MaxItemsInObjectGraph = int.MaxValue)]
    public class LegacyDeviceServiceCallback : ILegacyDeviceServiceCallback
    {
        private readonly MediatorGUI mMediator;

        public LegacyDeviceServiceCallback(MediatorGUI mediator)
        {
            mMediator = mediator;
        }

        public void UploadZippedFile(string filename)
        {
            mMediator.RequestUploadZippedFile(filename);
        }

        /// <summary>
        /// Failures are logged and swallowed, so no exception from a download request propagates
        /// back to the caller.
        /// </summary>
        public void DownloadZippedFileFromBox(WcfFileTransferInfo fileInfo, string destinationFilename)
        {
            try
            {
                Log.Write("Received request for files in {0}: {1}", destinationFilename, fileInfo.LogInfo());
                mMediator.RequestDownloadZippedFiles(fileInfo, destinationFilename);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.DbError, "Failed, destination filename = {0}/{1}: {2}", destinationFilename, fileInfo.LogInfo(), e);
            }

        }

        public void UpdateEmployeeOnBox(WcfDeviceEmployee wcfEmployee)
        {
            Log.Write("Entering UpdateEmployee for {0}", wcfEmployee.LogInfo());
            // Each concurrency failure passes the decremented count (4, 3, 2, ...) to
            // HandleOptimisticConcurency, which returns whether to go round again.
            var retries = 5;
            var retry = true;


            while (retry)
            {
                // Cleared at the start of each pass so only the concurrency handler can cause
                // another attempt; any other exception is logged and rethrown.
                retry = false;

                try
                {
                    using (var db = new AtcBoxEntities(mMediator.DbConnection))
                    {
                        var regenerateImage = false;
                        var regenerateBiometrics = false;
                        var regenerateFaceBiometrics = false;
                        // Profiles are loaded into a list once per attempt so employee links
                        // resolve without further queries; placeholders added below join the same
                        // list.
                        var profiles = db.Profiles.ToList();
                        var employee =
                            db.Employees.Where(d => d.EmployeeId == wcfEmployee.Id)
                                .FirstOrDefault();

                        if (employee == null)
                        {
                            Log.Write(Log.Type.Debug, "Adding new employee: ID = {0}, Name = {1}",
                                wcfEmployee.Id, wcfEmployee.ToString());

                            var newEmployee = wcfEmployee.ToDbEmployee(profiles);
                            db.Employees.AddObject(newEmployee);

                            // A new employee always has its picture flagged, but biometric and
                            // face data only when their timestamps are set.
                            regenerateImage = true;

                            if (newEmployee.BiometricsTimeStamp != null)
                                regenerateBiometrics = true;

                            if (newEmployee.FaceTimeStamp != null)
                                regenerateFaceBiometrics = true;
                        }
                        else
                        {
                            Log.Write(Log.Type.Debug, "Updating employee: ID = {0}, Name = {1}", employee.EmployeeId,
                                employee.EmployeeName);


                            // Timestamps are compared before they are overwritten below; reversing
                            // that order would make every comparison equal, and no download would
                            // be requested.
                            if (employee.ImageTimeStamp != wcfEmployee.ImageUpdated)
                                regenerateImage = true;

                            if (employee.BiometricsTimeStamp != wcfEmployee.BiometricsUpdated)
                                regenerateBiometrics = true;

                            if (employee.FaceTimeStamp != wcfEmployee.BiometricsFaceUpdated)
                                regenerateFaceBiometrics = true;

                            employee.EmployeeName = wcfEmployee.Name;
                            employee.ImageTimeStamp = wcfEmployee.ImageUpdated;
                            employee.BiometricsTimeStamp = wcfEmployee.BiometricsUpdated;
                            employee.FaceTimeStamp = wcfEmployee.BiometricsFaceUpdated;
                            employee.HasIssuedTools = wcfEmployee.HasIssuedToolsFromToolbox;
                            // Links are rebuilt from the incoming profile ids, so profiles absent
                            // from the message are dropped.
                            employee.Profiles.Clear();
                            // A blank badge deactivates the employee and leaves it with no
                            // profiles.
                            if (String.IsNullOrWhiteSpace(wcfEmployee.Badge))
                                employee.BadgeNumber = DranoRio.WpfConsts.DeactivatedBadge;
                            else
                            {
                                employee.BadgeNumber = wcfEmployee.Badge;
                                foreach (var profId in wcfEmployee.BoxProfileIds)
                                {
                                    var profile = profiles.FirstOrDefault(p => p.ProfileId == profId);
                                    if (profile == null)
                                    {
                                        Log.Write(Log.Type.Warning, "Profile id {0} not in db, adding a temporary placeholder assuming a later update", profId);
                                        // An unknown id gets a placeholder named Pending, added
                                        // both to the context and to the cached list. A repeated
                                        // id then reuses it instead of inserting a second row with
                                        // the same key.
                                        profile = new Profile() {ProfileId = profId, Name = "Pending"};
                                        db.Profiles.AddObject(profile);
                                        profiles.Add(profile);
                                    }
                                    employee.Profiles.Add(profile);
                                }

                                // Access needs at least one profile whose name differs from
                                // NoAccess; for example, ids that resolve only to NoAccess
                                // profiles clear the links and deactivate the badge.
                                if (employee.Profiles.Count == 0 || !employee.Profiles.Any(p => p.Name != ProfileConsts.NoAccess))
                                {
                                    Log.Write(Log.Type.Warning, "Employee had no profiles granting access, deactivating badge");
                                    employee.Profiles.Clear();
                                    employee.BadgeNumber = DranoRio.WpfConsts.DeactivatedBadge;
                                }
                            }
                        }

                        // Downloads are requested only after the save succeeds, and only when the
                        // incoming timestamp is non-null; a flag set because a timestamp was
                        // cleared requests nothing.
                        db.SaveChanges();

                        if (regenerateImage)
                        {
                            if (wcfEmployee.ImageUpdated != null)
                            {
                                var ids = new System.Collections.Generic.List<int>(1);
                                ids.Add(wcfEmployee.Id);
                                mMediator.RequestEmployeePictures(ids);
                            }
                        }

                        if (regenerateBiometrics)
                        {
                            if (wcfEmployee.BiometricsUpdated != null)
                            {
                                var ids = new System.Collections.Generic.List<int>(1);
                                ids.Add(wcfEmployee.Id);
                                mMediator.RequestEmployeeBiometrics(ids);
                            }
                        }

                        if (regenerateFaceBiometrics)
                        {
                            if (wcfEmployee.BiometricsFaceUpdated != null)
                            {
                                var ids = new System.Collections.Generic.List<int>(1);
                                ids.Add(wcfEmployee.Id);
                                mMediator.RequestEmployeeFaces(ids);
                            }
                        }

                        Log.Write("Completed UpdateEmployee for employee id {0}", wcfEmployee.Id);
                    }
                }
                catch (OptimisticConcurrencyException failure)
                {
                    // When the handler declines, the original concurrency exception is rethrown to
                    // the service.
                    retry = mMediator.HandleOptimisticConcurency(--retries, failure);
                    if (retry == false) throw;
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.DbError, "Admin Service: Failed to update employee {0}--{1}: {2}", wcfEmployee.Id, wcfEmployee.Name, e);
                    throw;
                }
            }
            Log.Write("Completed for employee {0}", wcfEmployee.Id);
        }

        public void UpdateBoxOnBox(UpdateBoxData data)
        {
            Log.Write("Entering UpdateBox: {0}", data.LogInfo());

            var retries = 5;
            bool retry = true;
            while (retry)
            {
                retry = false;
                try
                {
                    // A deactivation message skips all database work, and break leaves the loop
                    // without retrying or publishing UpdateBox.
                    if (data.Deactivated)
                    {
                        mMediator.DeactivateFromService();
                        break;
                    }

                    // The link wipe, the profile import and the writes made through this context
                    // commit only once Complete is reached; an exception disposes the scope
                    // without it.
                    using (var transaction = new TransactionScope())
                    {
                        using (var entities = new AtcBoxEntities(mMediator.DbConnection))
                        {
                            var boxParameterName = BoxParameterNames.DeviceHardwareType.ToString();
                            var param = entities.Parameters.Where(d => d.Name == boxParameterName).FirstOrDefault();

                            // Without the hardware type (written when the serial number is
                            // entered) the box is treated as unconfigured; the loop exits without
                            // completing the transaction, so nothing is applied and no event is
                            // published.
                            if (param == null) break;

                            mMediator.UpdateBoxConfigurationData(entities, data);
                            // All employee-to-profile links are removed first, so any link not
                            // re-created by the imports below does not survive.
                            entities.ExecuteStoreCommand("DELETE FROM Employees_Profiles");

                            // Custom profiles are saved before employees are imported; an invalid
                            // profile throws here and the transaction is abandoned.
                            CallbackUpdateUtils.UpdateCustomProfiles(data.CustomProfiles, entities);

                            mMediator.UpdateParentChildLocationsToDb(data.ParentLocations);
                            mMediator.UpdateEmployeesAndProfilesToDb(data.Employees);

                            mMediator.RemoveBadgesFromEmployeesWithoutAccess();
                        }
                        transaction.Complete();
                    }

                    // Published only after the scope has been completed and disposed, so listeners
                    // see committed data.
                    mMediator.BoxEventAggregator.GetEvent<UpdateBox>().Publish(new object());
                    Log.Write("Completed UpdateBox");
                }
                catch (OptimisticConcurrencyException failure)
                {
                    retry = mMediator.HandleOptimisticConcurency(--retries, failure);
                    if (retry == false) throw;
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.DbError, "GUI: Box Service failed to update box. {0}", e);
                    throw;
                }
            }

        }

        public void UpdateToolOnBox(WcfTool wcfTool)
        {
            Log.Write("Entering UpdateTool: {0}", wcfTool.LogInfo());

            try
            {
                // Tool updates are delegated entirely to the tool list manager; failures are
                // logged with tool id and part number, then rethrown.
                mMediator.ToolListManager.UpdateTool(wcfTool);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.DbError, "Box Service failed to update tool {0}/{1}: {2}", wcfTool.ToolId, wcfTool.PartNumber, e);
                throw;
            }
        }

        public void RemoveServiceLockout()
        {
            Log.Write("Got request by service to unlock any existing service access lock");
            mMediator.ReleaseServiceLock();
        }
    }
}
