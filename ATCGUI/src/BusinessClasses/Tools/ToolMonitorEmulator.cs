using System;
using System.Collections.Generic;
using System.Linq;
using DranoRio;
using AlriTra.Common;
using BoxComposite = Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses.Tools
{
    /// <summary>
    /// Turns tool transactions published on EmulatedToolTransaction into the same database and
    /// display updates the RFID locker path makes, so test mode runs without hardware.
    /// </summary>
    public class ToolMonitorEmulator : IDisposable
    {
        private readonly MediatorGUI mMediator;
        private readonly IssuedToolHandler mIssuedToolHandler;
        private readonly object mLocker = new object();

        public ToolMonitorEmulator(MediatorGUI mediator)
        {
            mMediator = mediator;
            mIssuedToolHandler = new IssuedToolHandler(mMediator);

            mMediator.BoxEventAggregator.GetEvent<EmulatedToolTransaction>()
                .Subscribe(OnEmulateToolTransaction, BoxComposite.ThreadOption.UIThread,true ); // true keeps a weak reference to the object that contains OnEmulateToolTransaction method, this allow it to be garbage collected after Dispose 
        }

        public void Dispose()
        {
            mMediator.BoxEventAggregator.GetEvent<EmulatedToolTransaction>()
                .Unsubscribe( OnEmulateToolTransaction );
        }

        /// <summary>
        /// An EmployeeId of -1 marks a tool as not issued, so that value alone decides between
        /// issuing and returning.
        /// </summary>
        private void OnEmulateToolTransaction( BoxToolDisplay tool )
        {
            // Serializes emulated transactions so the issue or return and the summary published
            // for it are never interleaved with another.
            lock ( mLocker )
            {
                bool returningTool;

                // if the emulator is taking an unissued tool out of the locker, have the mIssuedToolHandler issue the tool in the DB
                if ( tool.EmployeeId == -1 )
                {
                    returningTool = false;
                    Log.Write( "Emulator issuing tool {0}:{1}", tool.ToolId, tool.ToolName );
                    mIssuedToolHandler.HandleIssuedTools( new List<BoxToolDisplay>{ tool }, "emulator" );
                }
                // if the emulator is putting back an issued tool, have the mIssuedToolHandler return the tool in the DB
                else
                {
                    returningTool = true;
                    Log.Write( "Emulator returning tool {0}:{1}, was issued to {2}", tool.ToolId, tool.ToolName, tool.EmployeeName );
                    using ( var db = new AtcBoxEntities( mMediator.DbConnection ) )
                    {
                        // First throws if no IssuedTools row exists for this tool, so a tool shown
                        // as issued must have a matching row before it can be returned.
                        var checkIn = db.IssuedTools.First( t => t.ToolID == tool.ToolId );
                        db.IssuedTools.DeleteObject( checkIn );
                        db.SaveChanges();
                    }
                    // Runs only after SaveChanges succeeds, so a failed delete leaves the
                    // displayed tool still issued.
                    tool.ReturnTool();
                    mMediator.CreateLogEvent( LogActions.ToolReturned, tool, "emulator" );
                }

                // display the results of the transfer, making debug computers able to track their emulated use
                mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>()
                    .Publish( new ToolStatusSummary
                        {
                            Drawer = tool.Drawer,
                            IssuedTools = returningTool ? 0 : 1,
                            ReturnedTools = returningTool ? 1 : 0,
                            FinalNotification = true
                        } );
                // Each emulated transaction is one tool, so the summary counts above are always 1
                // and 0 and marked final.
                mMediator.BoxEventAggregator.GetEvent<MediatorUpdateToolSearchScreen>().Publish( new {} );

            }


        }
    }
}
