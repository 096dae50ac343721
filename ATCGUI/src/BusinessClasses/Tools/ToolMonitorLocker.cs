/*
 * Turns RFID scans of the locker into tool issue and return transactions. Caches of drawer-0 tools
 * are built from the mediator's tool list at construction and on refresh, and kept in step with
 * single-tool updates, all under one lock. Each scan is sorted against the caches into returned,
 * issued and unregistered lists and logged. Only with a user logged in are issued tools passed to
 * IssuedToolHandler, returned tools deleted from IssuedTools, and a SessionSummary published with
 * the tool list captured at login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DranoRio;
using Common.Resources;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;
using BoxComposite = Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses.Tools
{

    public class ToolMonitorLocker : IDisposable
    {
        private readonly MediatorGUI Mediator;
        private readonly IssuedToolHandler mIssuedToolHandler;

        /// <summary>
        /// Tools issued to anyone (EmployeeId not -1) when the last successful login finished; null
        /// until then, and passed unchanged into each SessionSummary.
        /// </summary>
        private List<BoxToolDisplay> mIssuedToolsAtSessionStart;

        private Dictionary<string,BoxToolDisplay> mTagLookup; // a cache of all the tools that are in this box. otherwise db queries are needed for every RFID scan and they're too slow.
        private List<BoxToolDisplay> mLockerTools;            // a cache of all tools in the locker that do have an RFID tag assigned
        private List<BoxToolDisplay> mTaglessTools;    // a cache of all tools in the locker that do not have an RFID tag assigned

        /// <summary>
        /// Guards the three tag caches; every method that reads, edits or rebuilds them takes it.
        /// </summary>
        private object mCacheLocker = new object();

        public ToolMonitorLocker( MediatorGUI mediator )
        {
            Mediator = mediator;
            mIssuedToolHandler = new IssuedToolHandler( Mediator );
            // The caches are filled before subscribing, so the first scan has a lookup to read.
            RefreshTagLookup();
            
            Mediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>()
                .Subscribe( OnMediatorLogInProcessDone, BoxComposite.ThreadOption.UIThread, true ); // true keeps a weak reference to the object that contains OnMediatorLogInProcessDone, this allow it to be garbage collected after Dispose 

            Mediator.BoxEventAggregator.GetEvent<RfidScanResults>()
                .Subscribe( ProcessRfidScanData, BoxComposite.ThreadOption.UIThread, true );

            Mediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>()
                .Subscribe( OnUpdateToolCompleted, BoxComposite.ThreadOption.UIThread, true );

            Mediator.BoxEventAggregator.GetEvent<RefreshToolList>()
                .Subscribe( OnRefreshToolList, BoxComposite.ThreadOption.UIThread, true );
        }

        public void Dispose()
        {
            Mediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>()
                .Unsubscribe( OnMediatorLogInProcessDone );

            Mediator.BoxEventAggregator.GetEvent<RfidScanResults>()
                .Unsubscribe( ProcessRfidScanData );

            Mediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>()
                .Unsubscribe( OnUpdateToolCompleted );

            Mediator.BoxEventAggregator.GetEvent<RefreshToolList>()
                .Unsubscribe( OnRefreshToolList );
        }

        private void OnMediatorLogInProcessDone( MsgResponse response )
        {

            Log.Write( "Debug, log in done, pending employee is {0}", Mediator.PendingEmployee == null ? String.Empty : Mediator.PendingEmployee.EmployeeName );

            // A failed login, or one without a pending employee, keeps the previous snapshot; the
            // snapshot is taken once per login and is not rebuilt on later scans.
            if ( response.Value == ReturnValue.NoError && Mediator.PendingEmployee != null )
            {
                mIssuedToolsAtSessionStart =
                    Mediator.ToolDisplayList.Where( t => t.EmployeeId != -1 )
                        .ToList();
            }
        }

        /// <summary>
        /// Only tag changes and deactivations affect the caches; other edits leave them untouched.
        /// </summary>
        private void OnUpdateToolCompleted( ToolUpdateNotice update )
        {
            if ( update.RfidTagChanged || update.Deactivated )
            {
                UpdateTagCacheSingleItem( update.PrevRfidTag, update.UpdatedTool, update.Deactivated );
            }
        }

        /// <summary>
        /// The drawer number is ignored; every refresh rebuilds all locker caches from the full
        /// tool list.
        /// </summary>
        private void OnRefreshToolList( int drawerOneIndexed )
        {
            RefreshTagLookup();
        }

        private void RefreshTagLookup()
        {
            lock ( mCacheLocker )
            {
                mLockerTools =
                    Mediator.ToolDisplayList.Where( t => t.Drawer == 0 &&
                                                            ! string.IsNullOrWhiteSpace( t.Tag ) )
                        .ToList();

                mTaglessTools =
                    Mediator.ToolDisplayList.Where( t => t.Drawer == 0 &&
                                                            string.IsNullOrWhiteSpace( t.Tag ) )
                        .ToList();

                // Two tagged locker tools with the same tag, ignoring case, make ToDictionary
                // throw after both lists have already been replaced, leaving the old lookup in
                // place.
                mTagLookup = mLockerTools.ToDictionary( t => t.Tag, StringComparer.OrdinalIgnoreCase );
            }
        }

        /// <summary>
        /// Applies one tool edit without a rebuild; oldTag must be the tag the caches currently
        /// hold for the tool. Deactivation drops the tool from every cache and from the session
        /// snapshot. For a locker tool, tag A to none removes key A and moves the tool to tagless;
        /// none to B moves it to tagged and adds key B; A to B just swaps the keys. Tools outside
        /// drawer 0 are otherwise ignored.
        /// </summary>
        private void UpdateTagCacheSingleItem( string oldTag, BoxToolDisplay updatedItem, bool deactivateItem )
        {
            lock ( mCacheLocker )
            {
                if ( deactivateItem )
                {
                    if ( ! string.IsNullOrWhiteSpace( oldTag ) )
                    {
                        mTagLookup.Remove( oldTag );
                    }

                    if ( mLockerTools != null )
                    {
                        mLockerTools.Remove( updatedItem );
                    }

                    if ( mTaglessTools != null )
                    {
                        mTaglessTools.Remove( updatedItem );
                    }

                    if ( mIssuedToolsAtSessionStart != null )
                    {
                        mIssuedToolsAtSessionStart.Remove( updatedItem );
                    }
                }
                else if ( updatedItem.Drawer == 0 )
                {
                    if ( !string.IsNullOrWhiteSpace( oldTag ) )
                    {
                        mTagLookup.Remove( oldTag );
                    }
                    else
                    {
                        mLockerTools.Add( updatedItem );
                        mTaglessTools.Remove( updatedItem );
                    }

                    if ( !string.IsNullOrWhiteSpace( updatedItem.Tag ) )
                    {
                        // Dictionary.Add throws if another cached tool already holds this tag,
                        // ignoring case.
                        mTagLookup.Add( updatedItem.Tag, updatedItem );
                    }
                    else
                    {
                        mLockerTools.Remove( updatedItem );
                        mTaglessTools.Add( updatedItem );
                    }
                }
            }
        }


        /// <summary>
        /// Appends to the caller's lists without clearing them. A locker tool that was read while
        /// issued counts as returned, and one not read while unissued counts as issued. Example: T1
        /// has tag A and is unissued, T2 has tag B and is issued, T3 is tagless and unissued; reads
        /// A, B, X give returned T2, removed T3, unknown X, and T1 unchanged.
        /// </summary>
        private void SortTagsIntoReturnedRemovedUnknownLists(
            List<RfidTagReadInfo> tagsReadList, List<BoxToolDisplay> returnedItems, List<BoxToolDisplay> removedItems, List<string> unknownTags )
        {

            lock ( mCacheLocker )
            {

                var presentList = new List<BoxToolDisplay>();

                StringBuilder builder = new StringBuilder("Sorting RFID tags read:\n\nPRESENT\nReads\tRssi\t\tEpc Tag\t\t\tId\tPN\n",mTagLookup.Count*180 );
                // Reads are deduplicated by their exact EPC string, keeping the first read's count
                // and RSSI; the lookup then ignores case.
                foreach ( var tag in tagsReadList.GroupBy( t1 => t1.EpcTag ).Select( t2 => t2.First() ).ToList() )
                {
                    BoxToolDisplay tool;
                    if ( mTagLookup.TryGetValue(tag.EpcTag.ToUpperInvariant(),out tool ) )
                    {
                        presentList.Add( tool );
                        builder.AppendFormat(" {0}\t{1}\t{2}\t{3}\t{4}\t{5}\n",tag.ReadCount, tag.Rssi, tag.EpcTag.PadRight(24), tool.ToolId, tool.PartNumber.PadRight(24), tool.ToolName );
                    }
                    else
                    {
                        unknownTags.Add( tag.EpcTag );

                    }
                }


                builder.Append("\nABSENT\n");
                foreach ( var tool in mLockerTools )
                {
                    bool present = presentList.Any( t => t.ToolId == tool.ToolId );

                    if ( !present )
                    {
                        builder.AppendFormat("{0}\t{1}\t{2}\t{3}\n",(tool.Tag ?? "NO TAG").PadRight(24), tool.ToolId, tool.PartNumber.PadRight(32), tool.ToolName );
                    }

                    if ( tool.EmployeeId != -1 && present )
                    {
                        returnedItems.Add( tool );
                    }
                    else if ( tool.EmployeeId == -1 && !present )
                    {
                        removedItems.Add( tool );
                    }
                }

                // A tagless tool can never be read, so each unissued one counts as issued on every
                // scan.
                foreach ( var tool in mTaglessTools.Where( t => t.EmployeeId == -1 ) )
                {
                    builder.AppendFormat("{0}\t{1}\t{2}\n NO TAG", tool.ToolId, tool.PartNumber.PadRight(32), tool.ToolName );
                    removedItems.Add( tool );
                }


                if ( unknownTags.Count > 0 )
                {
                    builder.Append("\nUNREGISTERED TAGS\n");
                    foreach ( var tag in unknownTags )
                    {
                        builder.AppendFormat("{0}\n",tag);
                    }
                }

                // With nobody logged in, the report also goes to the debug display; it is written
                // to the log either way.
                if ( !Mediator.UserLoggedIn )
                {
                    Mediator.BoxEventAggregator.GetEvent<RfidDebugLogAvailable>().Publish( builder.ToString() );
                }
               
                Log.Write(builder.ToString());
            }
        }

        /// <summary>
        /// Sorting and logging always run; transactions happen only for a logged-in user. If a
        /// returned tool has no IssuedTools row, First throws before SaveChanges, so none of this
        /// scan's deletions are saved and nothing after them runs.
        /// </summary>
        private void ProcessRfidScanData( List<RfidTagReadInfo> tagsReadList )
        {

            var unknownTags = new List<string>();
            
            var returnedTools = new List<BoxToolDisplay>();
            var removedTools = new List<BoxToolDisplay>();

            // sort the tools into lists 
            SortTagsIntoReturnedRemovedUnknownLists( tagsReadList, returnedTools, removedTools, unknownTags );

            //Process Transactions
            if ( !Mediator.UserLoggedIn )
            {
                Log.Write("No user logged in, skipping transaction processing");
                return;
            }

            StringBuilder builder = new StringBuilder( "Beginning RFID transaction processing:\n" , (returnedTools.Count+removedTools.Count) * 80 );
            
            if ( returnedTools.Count > 0 )
            {
                builder.Append("\nRETURNED\n");

                foreach ( var returned in returnedTools )
                {
                    builder.AppendFormat("{0}\t{1}\t{2}\n", returned.ToolId, returned.PartNumber.PadRight(32), returned.ToolName );
                }
            }

            if ( removedTools.Count > 0 )
            {
                builder.Append("\nISSUED\n");

                foreach ( var removed in removedTools )
                {
                    builder.AppendFormat("{0}\t{1}\t{2}\n", removed.ToolId, removed.PartNumber.PadRight(32), removed.ToolName );
                }
            }
            
            Log.Write(builder.ToString());


            var badStatusResults = mIssuedToolHandler.HandleIssuedTools( removedTools, null );
            Log.Write("Checked tools out display handled");

            using ( var db = new AtcBoxEntities( Mediator.DbConnection ) )
            {
                // All rows are read once, so each returned tool is matched in memory instead of by
                // one query per tool.
                var allRows = db.IssuedTools.ToList();

                foreach ( var checkin in returnedTools )
                {
                    db.IssuedTools.DeleteObject( allRows.First( it => it.ToolID == checkin.ToolId ) );
                }

                db.SaveChanges();
            }
            Log.Write("Checked tools in to database");

            // Display objects are marked returned only after the database deletions have been
            // saved.
            foreach ( var tool in returnedTools )
            {
                tool.ReturnTool();
            }
            Mediator.CreateLogEventList( LogActions.ToolReturned, returnedTools );
            Log.Write("Checked tools in display handled");

            // The counts cover this scan only; SessionStartIssuedTools is the login snapshot, or
            // null if no login has completed.
            Mediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Publish( new SessionSummary
                                                                                      {
                                                                                          IssuedThisScan = removedTools.Count(),
                                                                                          ReturnedThisScan = returnedTools.Count(),
                                                                                          SessionStartIssuedTools = mIssuedToolsAtSessionStart,
                                                                                          BadStatusTools = badStatusResults
                                                                                      } );
            
            Mediator.BoxEventAggregator.GetEvent<MediatorUpdateToolSearchScreen>().Publish( new{} );

            // Cleared only at the end of a logged-in scan; the early return above leaves it
            // unchanged.
            Mediator.ToolDetectionActive = false;


        }

    }
}
