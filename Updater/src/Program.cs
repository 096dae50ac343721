using System.Linq;
using System;
using System.Diagnostics;
using System.Threading;
using System.Security.Principal;
using AlriTra.Common;

namespace Updater
{
    class Program
    {
        // The following are the batch filenames which tells the updater to update the ATC Admin only
        const string mAdminUpdaterBatchFilename = "atc_admin_update.bat";
        // The old executable filename
        const string mAdminExeFilename = "ATC Admin.exe";

        // The following are the batch filenames which tells the updater to update the Service only
        const string mServiceUpdaterBatchFilename = "AtcServiceUpdater.bat";
        // The old service executable filename
        const string mServiceExeFilename = "AtcSystemServiceHost.exe";

        // The main function 
        static void Main(string[] args)
        {
            // Start up the logging capabilities
            Log.SelfHost();
            Log.Write("");
            Log.Write("***********************************************************************");
            Log.Write("Starting ATC Updater - 20161220");
            Log.Write("***********************************************************************");
            Log.Write("Local Time = {0}", DateTime.Now);

            // Console output is wrapped because the updater may run without a console, for example
            // when launched by the service.
            try {
                Console.WriteLine("***********************************************");
                Console.WriteLine("Preparing for software update ... Please Wait");
                Console.WriteLine("***********************************************");
            } catch (Exception e) {
                Log.Write(Log.Type.Error, "Failed writing to console: {0}", e);
            }

            try {
                // Log the username running the executable. This has to be run under the same credentials as the service in order for the service to be re-started
                string userName = WindowsIdentity.GetCurrent().Name;
                Log.Write("Current User Name = {0}", userName);
            } catch (Exception e) {
                Log.Write(Log.Type.Error, "Failed pulling user name: {0}", e);
            }

            // Log the arguments passed into the program from the service
            try {
                Log.Write("Number of args = {0}", args.Count());
                foreach (string arg in args) {
                    Log.Write("Arg = {0}", arg);
                }
            } catch (Exception e) {
                Log.Write(Log.Type.Error, "Failed logging arguments: {0}", e);
            }

            // This waits for the application to be closed prior to performing the updates
            try {
                Log.Write("Waiting for application exit: {0}", args[0]);
                // If args is empty or args[0] is not a number, or the process already exited, the
                // catch falls back to a fixed 30 second sleep. WaitForExit(30000) returns after at
                // most 30 seconds even if the caller is still running, so the update can start
                // while files are still in use.
                Process.GetProcessById(Int32.Parse(args[0])).WaitForExit(30000);
            } catch (Exception e) {
                // This is a catch in case the process is no longer running
                Log.Write(Log.Type.Error, "Failed waiting for application exit ... sleeping to give application time to exit: {0}", e);
                System.Threading.Thread.Sleep(30000);
                Log.Write(Log.Type.Error, "Done sleeping");
            }

            // This portion performs the actual updates based on the arguments passed in
            try {
                Log.Write("Applying the update: {0}", args[1]);
                // A missing args[1] throws here and the outer catch skips the update entirely, but
                // the restart step below still runs.
                switch (args[1]) {
                    // Requesting an update of the admin
                    case mAdminUpdaterBatchFilename:
                        Log.Write("Updating the admin");
                        // Just run the batch script provided because this is simple. Pause until it finishes
                        Process.Start(".\\" + mAdminUpdaterBatchFilename).WaitForExit();
                        break;
                    // Requesting an update of the service
                    case mServiceUpdaterBatchFilename:
                        Log.Write("Updating the service");
                        try {
                            // Before running the batch file, attempt to check for the serviceConfig application running
                            int kill_attempts = 4;

                            Process[] myProcesses = Process.GetProcessesByName("serviceConfig");
                            // Up to 4 passes of kill then 3 second wait, about 12 seconds at most;
                            // after that the batch file runs even if serviceConfig is still alive.
                            while (myProcesses.Count() > 0 && kill_attempts > 0) {
                                Log.Write("The serviceConfig application was found running. Attempting to kill.");

                                foreach (var myProcess in myProcesses) {
                                    myProcess.Kill();
                                }

                                // wait for a moment before doing the count and possibly checking again for the serviceConfig process
                                Thread.Sleep(3000);
                                myProcesses = Process.GetProcessesByName("serviceConfig");
                                kill_attempts--;
                            }
                        } catch (Exception) {
                            Log.Write(Log.Type.Error, "Failed attempting to check/kill the serviceConfig application");
                        }

                        // Just run the batch script provided because this is simple. Pause until it finishes
                        Process.Start(".\\" + mServiceUpdaterBatchFilename).WaitForExit();
                        break;
                    // All other requests are unrecognized
                    default:
                        Log.Write(Log.Type.Warning, "Unrecognized update type: {0}", args[1]);
                        break;
                }
            } catch (Exception e) {
                Log.Write(Log.Type.Error, "Failed updating the files: {0}", e);
            }


            // This portion restarts the application(s)
            try {
                Log.Write("Restarting the application: {0}", args[2]);
                // args[2] picks what to restart independently of args[1], so an admin update could
                // be followed by a service restart if the caller passes that combination.
                switch (args[2]) {
                    // Request to restart the admin
                    case mAdminExeFilename:
                        Log.Write("Restarting the admin");
                        // Simply run the admin directly because this will be run under the current user credentials
                        var adminProcess = System.Diagnostics.Process.Start("." + '\\' + mAdminExeFilename);
                        break;
                    // Request to restart the service
                    case mServiceExeFilename:
                        Log.Write("Restarting the service");
                        // Restart the service through the service control utility
                        using (Process proc = new Process()) {
                            ProcessStartInfo info = proc.StartInfo;
                            info.FileName = "sc";
                            info.WindowStyle = ProcessWindowStyle.Hidden;
                            // args[3] is the service name; embedded quotes are stripped so the
                            // value stays one quoted argument to sc. A missing args[3] throws and
                            // is logged by the outer catch.
                            info.Arguments = String.Format("start \"{0}\"", args[3].Replace("\"", string.Empty));
                            proc.Start();
                            // Waits only for sc to return, which happens once the start request is
                            // issued, not once the service is fully running.
                            proc.WaitForExit();
                            proc.Close();
                        }
                        break;
                    // All other requests are unrecognized
                    default:
                        Log.Write(Log.Type.Warning, "Unrecognized restart type: {0}", args[2]);
                        break;
                }
            } catch (Exception e) {
                Log.Write(Log.Type.Error, "Failed restarting: {0}", e);
            }

            Log.Write("Updater exiting");
            // Messages are only queued by Write and drained by a 1 second timer, so this forces
            // the last entries to disk before the process ends.
            Log.Flush();
        }
    }
}
