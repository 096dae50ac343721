/*
 * Runs, on a background worker thread, the sequence that joins this machine to a device service
 * over a duplex WCF channel. It opens the channel while polling for cancellation, sends a join
 * request, and, if the service runs a different software version, either refuses or downloads,
 * extracts and installs the service's software and requests a restart. After the join it waits for
 * the service to call back through BoxUpdateStarted and BoxUpdateComplete, which share state with
 * the worker through volatile fields and an AutoResetEvent. It then pushes each drawer's
 * inventory, applies any id remaps the service returns, resubmits, sends a second join and stamps
 * local file sync times. Failures become exceptions carrying user-facing resource strings, and a
 * finally block closes or aborts the channel.
 */
using DranoRio;
using AtcDataContracts;
using Common;
using Resources = Common.Resources;
using AlriTra.Common;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Handles the process of connecting to a new Eagle Lock service
    /// </summary>
    /// <remarks>
    /// Marked with the "Code" designer category so the designer does not
    /// treat this BackgroundWorker based class as a designable component.
    /// </remarks>
    [System.ComponentModel.DesignerCategory( "Code" )]
    public class Assimilator : System.ComponentModel.BackgroundWorker, IAssimilatorCallback
    {
        /// <summary>
        /// Requires a command handler, which supplies the local inventory, database and restart
        /// operations; enabling progress and cancellation lets OnDoWork report status text through
        /// ReportProgress and poll CancellationPending.
        /// </summary>
        public Assimilator( IAssimilatorCommands commandHandler )
        {
            if (commandHandler == null)
            {
                throw new ArgumentNullException( "commandHandler" );
            }

            mServiceCommandHandler = commandHandler;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }


        protected override void OnDoWork( System.ComponentModel.DoWorkEventArgs e )
        {
            // Clears callback error state before the service can call back during this run, so the
            // check after the wait only reflects this attempt.
            mCallbackErrorMsg = string.Empty;
            mCallbackHadError = false;

            // The argument must be an AssimilatorArguments with a non-blank serial number; either
            // failure throws before any connection attempt and ends the work with that exception.
            var args = e.Argument as AssimilatorArguments;
            if (args == null) { throw new ArgumentNullException( "DoWorkEventArgs", "Join Service argument parameter was unexpectedly null" ); }
            if (string.IsNullOrWhiteSpace( args.SerialNumber )) { throw new ArgumentNullException( "SerialNumber", "Serial Number was unexpectedly null" ); }


            // Declared outside the try so the finally block can close whatever channel was
            // created, even when the join failed partway.
            AssimilateServiceCallback loginCallback = null;
            IDeviceService serviceChannel = null;
            // Badge logins show a generic status, while user logins also show the user name.
            if (args.IsBadgeCredentials)
            {
                ReportProgress( 0, Resources.GUIStrings.ConnectingToServiceBadgeStatus );
            }
            else
            {
                ReportProgress( 0, $"{ Resources.GUIStrings.ConnectingToServiceAtcUserStatus } { args.UserName }" );
            }
            try
            {
                // The inner try covers only channel creation, opening and the first join; each
                // catch below logs the cause and rethrows a plain Exception whose message is a
                // user-facing string, which the BackgroundWorker hands back as the completion
                // error.
                try
                {
                    loginCallback = new AssimilateServiceCallback( this );
                    serviceChannel = CreateServiceChannel( args.ServiceConnection, loginCallback );
                    AssimilateToServiceStart( serviceChannel, args );
                }
                //catch exceptions to provide meaningful messages to the user
                catch (TimeoutException tEx)
                {
                    Log.Write( Log.Type.Error, "Timeout exception: {0}", tEx.Message );
                    throw new Exception( Resources.GUIStrings.ConnectingToServiceTimeoutStatus );
                }
                catch (System.InvalidOperationException opEx)
                {
                    // An InvalidOperationException raised while connecting or joining is reported
                    // to the user as a certificate problem.
                    Log.Write( "invOpEx: {0}", opEx );
                    throw new Exception( Resources.GUIStrings.ConnectingToServiceCertificateErrorStatus );
                }
                catch (System.UriFormatException ufEx)
                {
                    Log.Write( ufEx );
                    throw new Exception( ufEx.Message );
                }
                catch (System.ServiceModel.EndpointNotFoundException nfEx)
                {
                    string msg;
                    //for an underlaying socket exception, unpack it to provide a more meaningful message
                    if (nfEx.InnerException is System.Net.Sockets.SocketException)
                    {
                        // Only a SocketException inner cause is unpacked; its error code selects
                        // the message, and an unrecognized code is shown with its number appended.
                        int code = ((SocketException)nfEx.InnerException).ErrorCode;

                        if (code == (int)SocketError.HostNotFound)              //11001 - Invalid PCname or Machine name
                        {
                            msg = Resources.GUIStrings.ConnectingToServiceDNSErrorStatus;
                        }
                        else if (code == (int)SocketError.ConnectionRefused)    //10061 - Configuration error port incorrect
                        {
                            // Two-line message: the refusal status followed by a suggested fix.
                            msg = string.Format( "{0}\n{1}", Resources.GUIStrings.ConnectingToServiceRefusedErrorStatus, Resources.GUIStrings.ConnectingToServiceRefusedErrorSuggestedFix );
                        }
                        else if (code == (int)SocketError.NoData)               //11004 - Not connected to network
                        {
                            msg = "Could not find external network connection.";
                        }
                        else
                        {
                            msg = string.Format( "{0}: {1}", Resources.GUIStrings.ConnectingToServiceUnknownSocketException, code );
                        }
                    }
                    else
                    {
                        msg = string.Format( Resources.GUIStrings.ConnectingToServiceUnknownEndpointNotFoundException );
                    }

                    Log.Write( Log.Type.Error, nfEx );
                    throw new Exception( msg );
                }
                catch (MessageSecurityException msEx)
                {
                    Log.Write( Log.Type.Error, msEx );
                    throw new Exception( string.Format( "{0}\n{1}", Resources.GUIStrings.ConnectingToServiceMessageSecurityErrorStatus, Resources.GUIStrings.ConnectingToServiceMessageSecurityErrorSuggestedFix ) );
                }
                catch (FaultException<AtcFault> fault)
                {
                    string msg;
                    // Known fault kinds map to localized messages; MessageOnly passes the
                    // service's own text through, which is also how AssimilateToServiceStart
                    // surfaces an incompatible software version.
                    switch (fault.Detail.Fault)
                    {
                        case ExceptionTypes.InvalidCredentials:
                            msg = Resources.GUIStrings.InvalidCredentials;
                            Log.Write( Log.Type.Warning, "Invalid credentials to join service" );
                            break;
                        case ExceptionTypes.InsufficientPermission:
                            msg = Resources.GUIStrings.NoPermissionToJoinService;
                            Log.Write( Log.Type.Warning, "Insufficient permission to join service" );
                            break;
                        case ExceptionTypes.DatabaseError:
                            msg = Resources.GUIStrings.DatabaseFailure;
                            Log.Write( Log.Type.Warning, "Service failed to access database" );
                            break;
                        case ExceptionTypes.MessageOnly:
                            msg = fault.Detail.Message;
                            Log.Write( Log.Type.Warning, fault.Detail.Message );
                            break;
                        case ExceptionTypes.UnsupportedAuthenticationType:
                            msg = Resources.GUIStrings.UnsupportedAuthenticationType;
                            Log.Write( Log.Type.Warning, "Authentication type not supported by service" );
                            break;
                        default:
                            // Unlisted fault kinds include the fault value in the message when
                            // detail is present.
                            if (fault.Detail != null)
                            {
                                msg = string.Format( "{0}: {1}", Resources.GUIStrings.ServiceSideFault, fault.Detail.Fault );
                                Log.Write( Log.Type.Error, "Service side fault: {0}", fault.Detail.Fault );
                            }
                            else
                            {
                                msg = Resources.GUIStrings.ServiceSideFault;
                                Log.Write( Log.Type.Error, "Service side fault, fault detail was null" );
                            }
                            break;
                    }

                    throw new Exception( msg );
                }
                catch (OperationCanceledException)
                {
                    // Raised by ConnectToServiceAsync when the user cancels while the channel is
                    // opening; setting Cancel and returning ends the work as cancelled rather than
                    // as an error.
                    e.Cancel = true;
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure is wrapped with a generic prefix and the original message.
                    Log.Write( Log.Type.Error, "Unknown exception : {0}", ex );
                    throw new Exception( string.Format( "{0}: {1}", Resources.GUIStrings.UnknownError, ex.Message ) );
                }


                // The join reply does not end the handshake: the service later calls
                // BoxUpdateComplete, which clears mWaitingForCallback and signals the event.
                // Waiting in one-second slices lets a cancel request be noticed within about a
                // second even if no callback arrives.
                while (mWaitingForCallback)
                {
                    if (CancellationPending)
                    {
                        Log.Write( Log.Type.Warning, "User canceled assimilation process" );
                        e.Cancel = true;
                        return;
                    }

                    callbackWaitHandle.WaitOne( 1000 );
                }

                // The error text was recorded by BoxUpdateComplete when the service reported
                // failure.
                if (mCallbackHadError)
                {
                    throw new Exception( mCallbackErrorMsg );
                }

                //send the complete inventory update
                for (int drawerId = 0; drawerId <= MachineInfo.NUMBER_OF_DRAWERS; drawerId++)
                {
                    // Drawer ids run from 0 through NUMBER_OF_DRAWERS inclusive, so with four
                    // drawers five inventory lists are sent, one per id.
                    Log.Write( "Sending inventory for drawer {0} to service", drawerId );
                    WcfTool[] inventory = mServiceCommandHandler.GetInventoryListForDrawer( drawerId );
                    ReportProgress( 75, $"{ Resources.GUIStrings.SendingServiceDrawerInventory } { drawerId } ({ inventory.Length } { Resources.GUIStrings.Tools })" );

                    WcfRemap[] remaps;
                    try
                    {
                        // The service answers with an array of remaps, each pairing an OriginalId
                        // with a RemapId; an empty array skips all remap handling for this drawer.
                        // mResponsibleEmployeeId comes from BoxUpdateStarted and is still -1 if
                        // that callback never ran.
                        remaps = serviceChannel.UpdateInventoryStorage( inventory, drawerId, mResponsibleEmployeeId );
                    }
                    catch (FaultException<AtcFault> fault)
                    {
                        string msg;
                        // A fault here is reported by its fault value only; no fault kind gets a
                        // special message as in the join handler.
                        if (fault.Detail != null)
                        {
                            msg = string.Format( "{0}: {1}", Resources.GUIStrings.ServiceSideFault, fault.Detail.Fault );
                            Log.Write( Log.Type.Error, "Service side fault: {0}", fault.Detail.Fault );
                        }
                        else
                        {
                            msg = Resources.GUIStrings.ServiceSideFault;
                            Log.Write( Log.Type.Error, "Service side fault, fault detail was null" );
                        }

                        throw new Exception( msg );
                    }

                    //handle the remaps locally
                    if (remaps.Count() > 0)
                    {
                        //check for conflicts
                        var tagConflicts = remaps.Where( r => r.TagConflict ).ToList();
                        // Any tag conflict stops the whole process; the TagConflictException
                        // carries the conflicting original ids and the responsible employee for
                        // the caller to resolve.
                        if (tagConflicts.Count > 0)
                        {
                            Log.Write( Log.Type.Warning, "{0} Tag conflicts reported", tagConflicts.Count );
                            throw new TagConflictException( tagConflicts.Select( c => c.OriginalId ).ToList(), mResponsibleEmployeeId );
                        }

                        //handle color tag conflicts
                        var colorConflicts = remaps.Where( r => r.ColorTagConflict ).ToList();
                        // Color conflicts do not stop the process; they are handled locally and
                        // the drawer is still remapped and resubmitted below.
                        if (colorConflicts.Count > 0)
                        {
                            //save all the old remaps, delete the color conflicts before doing remap
                            //this is because we need to ensure that we resubmit
                            List<WcfRemap> oldRemaps = remaps.ToList();

                            Log.Write( Log.Type.Warning, "{0} Color tag conflicts reported", colorConflicts.Count );
                            foreach (var conflict in colorConflicts)
                            {
                                // A conflict whose ids are equal would map an id to itself, so it
                                // is dropped; conflicts with different ids stay in the list and
                                // are still remapped. Example: remaps {5 to 5 with color conflict,
                                // 7 to 9} leave only 7 to 9, and tool 5 has its color tag negated.
                                if (conflict.OriginalId == conflict.RemapId)
                                {
                                    oldRemaps.Remove( conflict );
                                }

                                //this negates the color tag for the tool, doesn't reassign it
                                //we can do this because we expect it to be reassigned on the resubmit
                                //if we tried remapping the color tag, it could have been remapped already
                                //if we tried reassigning it, it might be reassigned twice, creating a second conflict
                                mServiceCommandHandler.NegateColorTag( conflict.OriginalId );
                            }

                            // From here on remaps holds the pruned list that is turned into remap
                            // pairs.
                            remaps = oldRemaps.ToArray();
                        }


                        ReportProgress( 75, string.Format( "{0} {1}", Resources.GUIStrings.ServiceRequiresInventoryRemap, drawerId ) );
                        Log.Write( "Remaps required" );

                        // Pairs are (OriginalId, RemapId) and the command handler applies them to
                        // the local database for this drawer only.
                        List<Tuple<int, int>> remapPairs = new List<Tuple<int, int>>();
                        if (remaps != null)
                        {
                            foreach (var remap in remaps)
                            {
                                remapPairs.Add( new Tuple<int, int>( remap.OriginalId, remap.RemapId ) );
                            }
                        }

                        //remaps originalIds in the local db then send a new inventory update request
                        mServiceCommandHandler.RemapInventoryIds( remapPairs, drawerId );

                        ReportProgress( 75, $"{ Resources.GUIStrings.SendingServiceRemappedDrawerInventory } { drawerId }" );
                        Log.Write( "Resubmitting inventory update to service after remaps" );

                        // Inventory is reread after remapping so the resubmission carries the new
                        // ids; the service must then accept it with no further remaps, otherwise
                        // the process fails instead of looping.
                        inventory = mServiceCommandHandler.GetInventoryListForDrawer( drawerId );
                        remaps = serviceChannel.UpdateInventoryStorage( inventory, drawerId, mResponsibleEmployeeId );
                        if (remaps.Count() > 0)
                        {
                            Log.Write( Log.Type.Error, "Second update inventory request returned unexpected remap" );
                            throw new InvalidOperationException( Resources.GUIStrings.ServiceInventoryUpdateAfterRemapError );
                        }

                        Log.Write( "Completed inventory update to service" );
                    }
                }


                //set time of all current data on drawer
                mServiceCommandHandler.ToolsStatusPrepareForServiceSync();
                // Second JoinService call, made after every drawer is synced, passing 2 and the
                // hardware description where the first call passed the credential type and
                // identity, and an empty string as the last argument.
                serviceChannel.JoinService( args.SerialNumber, args.SoftwareVersion.ToString(), 2, args.Hardware.ToString(), string.Empty );

                //update DbSyncTimeStamp times to initiate full sync on next startup
                List<FileTransferRequest> allFiles = new List<FileTransferRequest>();
                // One request for the database, then for each drawer 1 through NUMBER_OF_DRAWERS
                // one request per aligned foam file and trained drawer image that exists on disk;
                // none of them are downloads from the service.
                allFiles.Add( new FileTransferRequest()
                {
                    Type = FileTypes.DatabaseMysql,
                    DownloadFromService = false,
                    Index = 0,
                    FileTime = DateTime.UtcNow
                } );
                for (int i = 1; i <= MachineInfo.NUMBER_OF_DRAWERS; i++)
                {
                    if (System.IO.File.Exists( FileConstants.GetFoamFileFullPath( FileConstants.FoamFileTypes.Aligned, i ) ))
                    {
                        allFiles.Add( new FileTransferRequest()
                        {
                            Type = FileTypes.BoardImage,
                            DownloadFromService = false,
                            Index = i,
                            FileTime = DateTime.UtcNow
                        } );
                    }

                    if (System.IO.File.Exists( FileConstants.GetTrainedDrawerImagePath( i ) ))
                    {
                        allFiles.Add( new FileTransferRequest()
                        {
                            Type = FileTypes.DrawerImage,
                            DownloadFromService = false,
                            Index = i,
                            FileTime = DateTime.UtcNow
                        } );
                    }
                }

                // SqlDateTime.MinValue is the smallest value a SQL Server datetime accepts, so the
                // stored sync stamp compares older than any real time.
                mServiceCommandHandler.UpdateFileSyncTimeStamp( SqlDateTime.MinValue.Value, allFiles );

                ReportProgress( 100, Resources.GUIStrings.JoinServiceSuccess );
                // The result is set only when every step above finished; cancellation and errors
                // leave it unset.
                e.Result = Resources.GUIStrings.Success;
            }
            finally
            {
                //close the service channel
                if (serviceChannel is IClientChannel)
                {
                    // Only channels exposing IClientChannel are closed, which covers the proxy
                    // returned by the channel factory.
                    var clientChannel = serviceChannel as IClientChannel;
                    try
                    {
                        // Close on a faulted channel throws, so a faulted channel is aborted
                        // directly; Close can still throw or time out on an open channel, hence
                        // Abort in the catch as well.
                        if (clientChannel.State != CommunicationState.Faulted)
                        {
                            clientChannel.Close();
                        }
                        else
                        {
                            clientChannel.Abort();
                        }
                    }
                    catch (Exception)
                    {
                        clientChannel.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// The duplex channel to the service's device endpoint; the service's replies arrive at callback.
        /// </summary>
        protected virtual IDeviceService CreateServiceChannel( ServiceConnectionConfig connection, AssimilateServiceCallback callback )
        {
            // Virtual so a derived class can supply its own channel; the factory binds callback as
            // the duplex callback object through which the service reaches BoxUpdateStarted and
            // BoxUpdateComplete.
            var channelFactory = new ServiceChannelFactory<IDeviceService, IDeviceServiceCallback>( connection, callback );
            return channelFactory.GetDeviceServiceChannel();
        }

        /// <summary>
        /// Opens the channel, sends the credential join and compares software versions. With
        /// matching versions it simply returns and OnDoWork goes on to wait for callbacks;
        /// otherwise it either throws a MessageOnly fault or downloads and installs the service's
        /// software and triggers a restart.
        /// </summary>
        private void AssimilateToServiceStart( IDeviceService serviceChannel, AssimilatorArguments args )
        {
            Log.Write( "Trying to join service " + args.ServiceConnection.LogInfo() );
            ConnectToServiceAsync( (IChannel)serviceChannel );

            var toolSoftware = args.SoftwareVersion;
            var serialNumber = args.SerialNumber;
            // Badge logins pass 0 with the badge credential as the identity and no secret; user
            // logins pass 1 with the user name and the credential.
            var connectionInfo = serviceChannel.JoinService( serialNumber, args.SoftwareVersion.ToString(), (args.IsBadgeCredentials ? 0 : 1), (args.IsBadgeCredentials ? args.Credential : args.UserName), (args.IsBadgeCredentials ? null : args.Credential) );

            if (connectionInfo != null)
            {
                // Logs the connection state, service software version and streaming port from the
                // reply.
                Log.Write( "Join service returned\n  Connected {0}\n  Software {1}\n  StreamingPort {2}", connectionInfo.Connected, connectionInfo.SoftwareVersion, connectionInfo.StreamingPort );
            }
            else
            {
                Log.Write( Log.Type.Error, "Join service returned null value" );
            }

            var serviceVersion = new AtcSoftwareVersion( connectionInfo.SoftwareVersion );
            // Differing versions lead either to an update or to refusal, depending on whether this
            // hardware can run the service's version.
            if (!toolSoftware.SameVersion( serviceVersion ))
            {
                //the service is on a different version and we are connected to a database server or cloud service
                //update if the software if it can be done
                if (!toolSoftware.CanUpdateTo( serviceVersion, args.Hardware, args.HardwareRevision, args.ChargerHardware ))
                {
                    //different version but can't update so don't allow joining
                    //close the connection with a legit exception so we don't risk updating to an older/newer version
                    AtcFault atcFault = new AtcFault( ExceptionTypes.MessageOnly );
                    // Thrown as a MessageOnly fault so OnDoWork's fault handler shows this text
                    // unchanged, listing the service's version and this machine's version.
                    atcFault.Message = string.Format( "{0}: {1}\n\t({2}: {3})", Resources.GUIStrings.IncompatibleSoftwareVersion, serviceVersion.ToString(), Resources.GUIStrings.ATCSoftwareReleaseVersion, toolSoftware.ToString() );
                    throw new FaultException<AtcFault>( atcFault );
                }

                ReportProgress( 55, Resources.GUIStrings.DownloadingSoftwareUpdate );

                //download the files from service and save to disk
                //download the zip into the directory where files are extracted
                FileStreamer fileStreamer = new FileStreamer( serialNumber, args.ServiceConnection, connectionInfo.StreamingPort );
                string outputFilePath;
                // Downloaded through a separate streamer on the streaming port from the join
                // reply; the saved file path comes back in outputFilePath.
                fileStreamer.GetFileFromService( new FileTransferRequest() { Type = FileTypes.Software, Index = 0, DownloadFromService = true }, out outputFilePath );

                // Runs against this machine's database, via the command handler's connection
                // string, before any new files are extracted.
                if (serviceVersion.RequiresManualDbIntervention())
                {
                    //if the software version being updated to is older, we need to wipe out EmployeeId
                    //since EmployeeId is removed in newer version of the software, we won't have a chance to wipe it out after update
                    var dbUpdater = new DbUpdater();
                    dbUpdater.RemoveEmployeesTableColumnsForBackwardsCompatibility( DbConnectionString );
                }

                //extract out the zip archive and overwrite the files on existing location
                using (var zipFile = ZipFile.Read( outputFilePath ))
                {
                    // An archive path with no directory part extracts into the current directory;
                    // basePath gets a trailing separator so that a sibling folder such as
                    // C:\AppOld does not pass a StartsWith check against C:\App.
                    string extractDirectory = System.IO.Path.GetDirectoryName( outputFilePath );
                    string basePath = System.IO.Path.GetFullPath( string.IsNullOrEmpty( extractDirectory ) ? "." : extractDirectory );
                    if (!basePath.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString() ))
                    {
                        basePath += System.IO.Path.DirectorySeparatorChar;
                    }

                    //every entry must resolve to a location inside the extraction directory
                    foreach (ZipEntry entry in zipFile)
                    {
                        // Combining then normalizing resolves '..' segments and rooted entry
                        // names, so an entry such as ..\x.dll resolves outside basePath and the
                        // whole archive is refused before any file is written.
                        string entryPath = System.IO.Path.GetFullPath( System.IO.Path.Combine( basePath, entry.FileName ) );
                        if (!entryPath.StartsWith( basePath, StringComparison.OrdinalIgnoreCase ))
                        {
                            Log.Write( Log.Type.Error, "Zip archive entry {0} resolves outside of {1}", entry.FileName, basePath );
                            throw new System.IO.InvalidDataException( string.Format( "Software update archive entry '{0}' is outside the extraction folder", entry.FileName ) );
                        }
                    }

                    // Existing program files in the extraction folder are replaced without
                    // prompting.
                    zipFile.ExtractAll( extractDirectory, ExtractExistingFileAction.OverwriteSilently );
                }
                Log.Write( "Extracted files from zip archive {0}", outputFilePath );

                // The archive is removed only after extraction succeeded; an exception above
                // leaves it on disk.
                System.IO.File.Delete( outputFilePath );
                Log.Write( "Deleted zip archive {0}", outputFilePath );

                //trigger a wait notification to delay in between
                ReportProgress( 56, Resources.GUIStrings.DownloadCompleteRestarting );
                // Holds the completion message on screen for three seconds before the restart is
                // requested.
                Thread.Sleep( 3000 );
                mServiceCommandHandler.TriggerUpdateRestart();
            }
        }

        // BeginOpen call handling is fully delegated
        // But we need to be able to stop waiting for a connection and exit properly 
        void ConnectToServiceAsync( IChannel serviceChannel )
        {
            // BeginOpen is given no callback; completion is polled instead so CancellationPending
            // can be checked roughly once a second, with callbackWaitHandle serving as an
            // interruptible sleep.
            IAsyncResult result = serviceChannel.BeginOpen( null, null );
            while (!result.IsCompleted)
            {
                if (CancellationPending)
                {
                    Log.Write( Log.Type.Warning, "User canceled assimilation process during initial connection" );
                    // Caught by OnDoWork's OperationCanceledException handler, which marks the
                    // work cancelled; the half-open channel is left to the finally block.
                    throw new OperationCanceledException( "User cancelled operation" );
                }

                callbackWaitHandle.WaitOne( 1000 );
            }

            // this will throw any exceptions that were caught on other thread
            serviceChannel.EndOpen( result );
        }

        /// <summary>
        /// Service callback; the id stored here is sent with every UpdateInventoryStorage call in
        /// OnDoWork.
        /// </summary>
        public void BoxUpdateStarted( int responsibleEmployeeId )
        {
            mResponsibleEmployeeId = responsibleEmployeeId;
            Log.Write( "Received update everything reply from service during assimilation, responsible employee is {0}", mResponsibleEmployeeId );

            ReportProgress( 50, Resources.GUIStrings.ConnectingToServiceReceivedInfoStatus );
        }

        /// <summary>
        /// Service callback that ends the wait in OnDoWork: on failure it records the error for
        /// OnDoWork to throw, and in either case clears the flag and signals the event. The error
        /// fields are written before the flag is cleared, so once OnDoWork sees the flag false it
        /// also sees the error.
        /// </summary>
        public void BoxUpdateComplete( bool success, string error )
        {
            if (!success)
            {
                mCallbackErrorMsg = error;
                mCallbackHadError = true;
            }
            else
            {
                ReportProgress( 75, Resources.GUIStrings.ConnectingToServiceSavedInfoStatus );
            }

            //call to stop waiting for this process
            mWaitingForCallback = false;
            callbackWaitHandle.Set();
        }

        /// <summary>
        /// Callback data is handed straight to the command handler, which owns the local database.
        /// </summary>
        public void UpdateBoxConfigurationData( AtcBoxEntities context, UpdateBoxData boxData )
        {
            mServiceCommandHandler.UpdateBoxConfigurationData( context, boxData );
        }

        public void UpdateEmployeesAndProfilesToDb( WcfDeviceEmployee[] employees )
        {
            mServiceCommandHandler.UpdateEmployeesAndProfilesToDb( employees );
        }

        /// <summary>
        /// Used by the database cleanup in AssimilateToServiceStart when the service's version
        /// requires it.
        /// </summary>
        public string DbConnectionString
        {
            get { return mServiceCommandHandler.DbConnection; }
        }

        /// <summary>
        /// Written by service callbacks and read by the worker loop; volatile so the loop sees
        /// changes without locking. mWaitingForCallback starts true and only BoxUpdateComplete
        /// clears it.
        /// </summary>
        volatile bool mCallbackHadError;
        volatile string mCallbackErrorMsg = string.Empty;
        volatile bool mWaitingForCallback = true;

        IAssimilatorCommands mServiceCommandHandler;

        /// <summary>
        /// Stays -1 until BoxUpdateStarted supplies the responsible employee.
        /// </summary>
        int mResponsibleEmployeeId = -1;

        /// <summary>
        /// Starts unsignaled; serves as the one-second wait in both polling loops, and a Set from
        /// BoxUpdateComplete cuts the current wait short.
        /// </summary>
        AutoResetEvent callbackWaitHandle = new AutoResetEvent( false );
    }
}
