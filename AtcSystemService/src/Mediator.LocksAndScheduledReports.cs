/* UTF-8 BOM SET for EDITING do NOT CHANGE THIS TO ANSI */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AtcDataContracts;
using AlriTra.Common;

using System.Transactions;
using DranoRio;
using AtcAdminDatabase;
#if Installer
using ElnoNia;
#endif
using Ionic.Zip;
using ZipFile = Ionic.Zip.ZipFile;
using Log = AlriTra.Common.Log;
#if !Installer
using AtcAdminDatabase;
#endif

namespace AtcSystemService
{
    public partial class Mediator
    {
        private static readonly string CHANGE_SYMBOL = " -> ";
        public class NamedLocker
        {
            private readonly ConcurrentDictionary<string, object> mLockDict = 
                new ConcurrentDictionary<string, object>();

            public object GetLock(string name)
            {
                return mLockDict.GetOrAdd(name.ToLower(), s => new object());
            }

            /// <summary>
            /// Why use this when one has a lock look at http://msdn.microsoft.com/en-us/library/c5kehkcz.aspx
            /// Well this problem isn't so simple because we have to for sure start with a new object
            /// every time we are trying to operate on a resource.  Consider the case where two 
            /// requests coming in for the same resource are operating one after the other.  They
            /// will both lock the same object until they are done, then the next one will create
            /// a new lock.
            /// </summary>
            /// <typeparam name="TResult"></typeparam>
            /// <param name="name"></param>
            /// <param name="body"></param>
            /// <returns></returns>

            public TResult RunWithLock<TResult>(string name, Func<TResult> body)
            {
                lock (mLockDict.GetOrAdd(name.ToLower(), s => new object()))
                    return body();
            }

            public void RunWithLock(string name, Action body)
            {
                lock (mLockDict.GetOrAdd(name.ToLower(), s => new object()))
                    body();
            }

            public void RemoveLock(string name)
            {
                object removeMe;
                mLockDict.TryRemove(name.ToLower(), out removeMe);
            }
        }

        #region Reports 

        public void ReportsRemoveCustomReport(int id, int responsibleEmployeeId)
        {
            var dataAccess = GetServiceDataAdapterLibrary();
            using (var transaction = new TransactionScope())
            {
                try
                {
                    var report = dataAccess.GetReport(id);

                    var eventLogs = dataAccess.RemoveCustomReport(id, responsibleEmployeeId);
                    foreach (var wcfEventLog in eventLogs)
                    {
                        HandleEventLogEvent(wcfEventLog);
                    }
                    
                    EventLogAdminsUpdate(eventLogs);
                    foreach (var admin in GetAdminConnections())
                    {
                        try
                        {
                            var updatedData = new WcfReportUpdatedData()
                            {
                                Report = report,
                                Added = false
                            };
                            admin.ReportUpdated(updatedData);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error,
                                      "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, e);
                    throw;
                }
                finally
                {
                    dataAccess.Dispose();
                }
                // Always last!
                transaction.Complete();
            }
        }

        public WcfScheduledReport ScheduledReportUpdate(WcfScheduledReport update, int responsibleEmployeeId)
        {
            Log.Write("Got request from {0} to update scheduledReport: {1}", responsibleEmployeeId, update.LogInfo());
            if (String.IsNullOrWhiteSpace(update.Description))
            {
                Log.Write(Log.Type.Error, "Received update that is not valid from {0}", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.Invalidated_ScheduledReport)
                {
                    Message = "White space field is not valid"
                });
            }
            // Assume that it will be sent to the admins because we won't know if they will be needed or not.
            var eventLogs = new List<WcfEventLog>();
            using (var dataAccess = GetServiceDataAdapterLibrary())
            {
                using (var transaction = new TransactionScope())
                {
                    if (update.Custom)
                    {
                        // Check that the id exists in the custom reports.
                        var report = dataAccess.GetReport(update.ReportId);
                        if (report == null)
                        {
                            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ArgumentNullException)
                            {
                                Message = "custom report id does not exist"
                            });
                        }
                    }
                    else
                    {
                        // Check that the id is a valid standard report id other standard id's should
                        // fall through.
                        try
                        {
                            var standardCheck = (ReportTypes) update.ReportId;
                            Log.Write("Report is standard update {0}", standardCheck.ToString());
                        }
                        catch (Exception)
                        {
                            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ArgumentNullException)
                            {
                                Message = "invalid standard report id"
                            });
                        }


                    }
                    // Check that the employee id provided is valid.
                    if (!dataAccess.IsEmployeeIdActive(responsibleEmployeeId))
                    {
                        Log.Write(Log.Type.Error, "Received update from unrecognized or deactivated employee ID: {0}", responsibleEmployeeId);
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.EmployeeDeactivated)
                        {
                            Message = "unrecognized or deactivated employee ID"
                        });
                    }
                    
                    var original = dataAccess.GetScheduledReport(update.Id);
                    eventLogs = ScheduledReportGenerateUpdateEventLogs(original, update, responsibleEmployeeId);
                    update = dataAccess.UpdateScheduledReport(update);
                    transaction.Complete();
                    mReportScheduler.FireTheReportSchedulerInBackground();
                }
            }
            if (update != null)
            {
                EventLogAdminsUpdate(eventLogs);
                foreach (var admin in GetAdminConnections())
                {
                    try
                    {
                        admin.ScheduledReportUpdated(update);
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.Error,
                                  "Failed to send update to admin ... moving on: {0}", e);
                    }
                }
            }
            else
            {
                Log.Write(Log.Type.Error, "Null zone update result was not passed to admins");
            }
            
            
            return update;
        }

        private List<WcfEventLog> ScheduledReportGenerateUpdateEventLogs(WcfScheduledReport original,
                                                                         WcfScheduledReport update, int respEmpId)
        {
            var eventLogs = new List<WcfEventLog>();
            var time = DateTime.UtcNow;
            if (update.Deactivated)
            {
                if (original != null)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.ScheduledReportDeleted,
                        EventTime = time,
                        EmployeeId = respEmpId,
                        Data = original.Description
                    }));
                }
            }
            else
            {
                if (original == null)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.ScheduledReportAdded,
                        EventTime = time,
                        EmployeeId = respEmpId,
                        Data = update.Description
                    }));

                }
                else
                {
                    if (original.ReportId != update.ReportId
                        || original.Custom != update.Custom
                        || original.AttachmentType != update.AttachmentType)
                    {
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                        {
                            ActionId = (int)LogActions.ScheduledReportReportChanged,
                            EventTime = time,
                            EmployeeId = respEmpId,
                            Data = update.Description
                        }));
                    }

                    if (original.Description != update.Description)
                    {
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                        {
                            ActionId = (int)LogActions.ScheduledReportDescriptionChanged,
                            EventTime = time,
                            EmployeeId = respEmpId,
                            Data = String.Format("{0}{1}{2}", original.Description, CHANGE_SYMBOL, update.Description)
                        }));
                    }

                    if (original.SendToGroup != update.SendToGroup || original.ToId != update.ToId)
                    {
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                        {
                            ActionId = (int)LogActions.ScheduledReportRecipientChanged,
                            EventTime = time,
                            EmployeeId = respEmpId,
                            Data = update.Description
                        }));
                    }

                    if (original.DayCode != update.DayCode || original.CodeIsDate != update.CodeIsDate ||
                        original.TimeOfDayMinutes != update.TimeOfDayMinutes || original.TimeZone != update.TimeZone)
                    {
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                        {
                            ActionId = (int)LogActions.ScheduledReportTimeChanged,
                            EventTime = time,
                            EmployeeId = respEmpId,
                            Data = update.Description
                        }));
                    }

                    if (original.SerialNumberFilter != update.SerialNumberFilter ||
                        original.PartNumberFilter != update.PartNumberFilter ||
                        original.DrawerFilter != update.DrawerFilter ||
                        original.EmployeeIdFilter != update.EmployeeIdFilter ||
                        original.TimeRangeMinutes != update.TimeRangeMinutes ||
                        original.TimeRangeType != update.TimeRangeType ||
                        original.ParentIdFilter != update.ParentIdFilter ||
                        original.AffectedEmployeeIdFilter != update.AffectedEmployeeIdFilter ||
                        original.ToolStatusFilter != update.ToolStatusFilter ||
                        original.LogActionFilter != update.LogActionFilter ||
                        original.WorkOrderFilter != update.WorkOrderFilter ||
                        original.GroupIdFilter != update.GroupIdFilter)
                    {
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                        {
                            ActionId = (int)LogActions.ScheduledReportFilterChanged,
                            EventTime = time,
                            EmployeeId = respEmpId,
                            Data = update.Description
                        }));
                    }
                }
            }


            return eventLogs;
        }

        public WcfScheduledReport ReportsGetScheduledReport(int id)
        {
            WcfScheduledReport result;
            using (var dataAccess = GetServiceDataAdapterLibrary())
            {
                result = dataAccess.GetScheduledReport(id);
            }

            return result;
        }

        public List<ScheduledReport> ReportsGetScheduledReports()
        {
            try
            {
                using (var dataAccess = GetServiceDataAdapterLibrary())
                {
                    return dataAccess.ReportsGetAllScheduled();
                }
            }
            catch (Exception e)
            {
                Log.Write("ReportsGetNextScheduled got an exception: {0}", e);
            }
            return new List<ScheduledReport>();
        }

        public string[] ReportsGetScheduledReportAddresses(WcfScheduledReport wcfReport)
        {
            try
            {
                using (var dataAccess = GetServiceDataAdapterLibrary())
                {
                    return dataAccess.ReportsGetScheduledReportAddresses(wcfReport);
                }
            }
            catch (Exception e)
            {
                Log.Write("ReportsGetScheduledReportAddresses got an exception: {0}", e);
            }
            return null;
        }
        private class Folders
        {
            public string Source { get; private set; }
            public string Target { get; private set; }

            public Folders(string source, string target)
            {
                Source = source;
                Target = target;
            }
        }

        private class DrawerId
        {
            public string SerialNumber;
            public int Drawer;
        }

        public static void HandleReadOnlyDataModelFile()
        {
            try
            {
                bool needsToBeReplaced = false;
                string inputFileName = @".\AtcReportDataModel.xml";
                if (File.Exists(inputFileName))
                {
                    if ((File.GetAttributes(inputFileName) & FileAttributes.ReadOnly)
                        != 0)
                    {
                        Log.Write("{0} is readonly, attempting to change", inputFileName);
                        File.SetAttributes(inputFileName, FileAttributes.Normal);
                        Log.Write("Successfully changed readonly status");
                        needsToBeReplaced = true;
                    }
                }
                else
                {
                    needsToBeReplaced = true;
                    Log.Write(Log.Type.Error, "{0} file does not exist", inputFileName);
                }


                if (needsToBeReplaced)
                {
                    Log.Write("Attempting to replace with updated version");
                    using (ZipFile z = ZipFile.Read(Path.Combine(@"Updates\", "8.10.2.0", "service.zip")))
                    {
                        z.ExtractSelectedEntries("name = AtcReportDataModel.xml",
                            "", @".\", ExtractExistingFileAction.OverwriteSilently);
                    }
                    Log.Write("Successfully replaced data model file with updated version");
                }

            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        #endregion
        private static Semaphore mImageSemaphore = 
            new Semaphore(4, 4);


    }
}
