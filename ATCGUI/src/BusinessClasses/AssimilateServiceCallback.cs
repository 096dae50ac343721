/*
 * Handles the service's update-box callback while a trainer assimilates a database, and only logs
 * an error for each other callback. UpdateBox tells the handler the update started. Inside one
 * transaction it then checks the box is still locked, keeps copies of the issued tools, and wipes
 * event, employee, location and user-defined data. Next it loads the new configuration, profiles
 * and employees and puts the issued tools back. Either way, the handler is finally told whether
 * this succeeded and given a message. Callbacks run without the synchronization context, so they
 * are not marshalled to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtcDataContracts;
using AlriTra.Common;
using Common.Resources;
using System.Transactions;
using System.ServiceModel;

//this class is the callback a trainer uses to communicate with the service to help assimilate a new database
namespace ATCGUI.BusinessClasses
{
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class AssimilateServiceCallback : IDeviceServiceCallback
    {
        private IAssimilatorCallback mHandler;

        public AssimilateServiceCallback(IAssimilatorCallback handler)
        {
            mHandler = handler;
        }

        public void UpdateBox(UpdateBoxData data)
        {
            Log.Write("Received Update Box request during assimilation");

            mHandler.BoxUpdateStarted(data.ResponsibleEmployeeId);

            bool success = false;
            string message = string.Empty;

            try
            {
                // Complete is reached only after every step succeeds. Any exception leaves the
                // scope uncompleted, so the deletes and inserts made in it are rolled back when it
                // is disposed.
                using (TransactionScope transactionScope = new TransactionScope())
                {
                    using (AtcBoxEntities dbContext = new AtcBoxEntities(mHandler.DbConnectionString))
                    {
                        //make sure we are still locked
                        string lockName = BoxParameterNames.Locked.ToString();
                        // Proceeds only when the Locked parameter is true. A missing row or a
                        // false value takes the error branch and leaves the database untouched.
                        if (dbContext.Parameters.Where(val => val.Name == lockName).Select(d => d.ValueBoolean).FirstOrDefault() == true)
                        {
                            Log.Write("Beginning the assimilation process.");
                            //create the issued tool objects.  We need this before we delete the table :)
                            var toolList = dbContext.IssuedTools.Select(d => d).ToList();
                            var newIssuedTool = new List<IssuedTool>();
                            foreach (var issuedTool in toolList)
                            {
                                // Each copy keeps the tool's issue date and tool id but is
                                // assigned to the responsible employee, because the old employees
                                // are deleted below.
                                var toolNew = new IssuedTool() { EmployeeId = data.ResponsibleEmployeeId, DateIssued = issuedTool.DateIssued, ToolID = issuedTool.ToolID };

                                newIssuedTool.Add(toolNew);

                                dbContext.IssuedTools.DeleteObject(issuedTool);
                            }
                            Log.Write("Stored issued tools.");
                            // Saves the issued tool deletions before the raw SQL commands run; the
                            // copies exist only in memory until they are added back below.
                            dbContext.SaveChanges();

                            //remove general inforamtion 
                            dbContext.ExecuteStoreCommand("DELETE from EventLog");
                            dbContext.ExecuteStoreCommand("DELETE from FileTransfers");

                            //remove employees and their policies/profiles
                            dbContext.ExecuteStoreCommand("DELETE from Employees_Profiles");
                            // Employee references in tool statuses and drawer scans are cleared
                            // before the Employees rows are deleted, and statuses in the
                            // AvailableLocked state are removed outright.
                            dbContext.ExecuteStoreCommand("UPDATE ToolStatuses SET EmployeeId = NULL");
                            dbContext.ExecuteStoreCommand(string.Format("DELETE FROM ToolStatuses Where State = {0}", (int)ToolState.AvailableLocked));
                            dbContext.ExecuteStoreCommand("UPDATE DrawerScans SET EmployeeId = NULL");
                            dbContext.ExecuteStoreCommand("DELETE from Employees");

                            //remove topology
                            dbContext.ExecuteStoreCommand("DELETE from ParentLocations_ChildLocations");
                            dbContext.ExecuteStoreCommand("DELETE from ChildLocations");
                            dbContext.ExecuteStoreCommand("DELETE from ParentLocations");

                            //remove old user defined tables
                            dbContext.ExecuteStoreCommand("UPDATE Tools SET UserDefined01 = NULL, UserDefined02 = NULL");

                            Log.Write("Cleared old data from database tables.");

                            //update the box data
                            mHandler.UpdateBoxConfigurationData(dbContext, data);
                            
                            CallbackUpdateUtils.UpdateCustomProfiles(data.CustomProfiles, dbContext);
                            
                            // Runs after the old employees were deleted, so only the incoming
                            // employees are loaded.
                            mHandler.UpdateEmployeesAndProfilesToDb(data.Employees);
                            Log.Write("Added new employees.");

                            //put the issued tools back
                            foreach (IssuedTool tool in newIssuedTool)
                            {
                                dbContext.IssuedTools.AddObject(tool);
                            }
                            Log.Write("Recreated issued tools");
                            dbContext.SaveChanges();
                            Log.Write("Changes saved.  About to complete scope.");
                            transactionScope.Complete();
                            success = true;
                            Log.Write("Assimilation complete!");
                        }
                        else
                        {
                            Log.Write(Log.Type.Error, "Not executing assimilate box because box was not locked");
                            message = GUIStrings.TrainerLockFailure;
                        }
                    }
                }
            }
            catch (TransactionAbortedException te)
            {
                // A failed commit lands here as an aborted transaction. Both catch paths leave
                // success false and report the database failure message.
                Log.Write(Log.Type.Critical, "Box Service: Unable to prepare box for adding to an ATC system.  Transaction aborted. {0}", te);
                message = GUIStrings.DatabaseFailure;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Critical, "Box Service: Unable to prepare box for adding to an ATC system. {0}", e);
                message = GUIStrings.DatabaseFailure;
            }

            // Reached after success, lock failure or exception alike, so the handler always hears
            // the outcome.
            mHandler.BoxUpdateComplete(success, message);
        }

        /// <summary>
        /// This and the callbacks below are not part of assimilation; they log an error and ignore
        /// their arguments.
        /// </summary>
        public void RequestFile(int fileType, int[] fileIndeces, string trackingTicket, DateTime? startTime, DateTime? endTime, bool downloadFromService)
        {
            Log.Write(Log.Type.Error, "Unexpected callback during assimilate");
        }


        public void UpdateEmployee(WcfDeviceEmployee wcfEmployee)
        {
            Log.Write(Log.Type.Error, "Unexpected callback during assimilate");
        }


        public void UpdateTool(WcfTool wcfTool)
        {
            Log.Write(Log.Type.Error, "Unexpected callback during assimilate");
        }


        public void RemoveServiceLockout()
        {
            Log.Write(Log.Type.Error, "Unexpected callback during assimilate");
        }
    }
}
