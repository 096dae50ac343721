using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Threading;
using AlriTra.Common;
using AtcDataContracts;
using Ionic.Zip;

namespace AtcSystemService.Host
{
    /// <summary>
    /// AtcSystemServiceHost.exe: runs the ATC System Service as a Windows service, or with the
    /// argument -console in the foreground (the way it runs under Mono). It creates the Mediator,
    /// waits for it to finish initializing, then opens the service endpoints on the ports that
    /// AtcPreferences.xml gives.
    /// </summary>
    public class Program : ServiceBase
    {
        /// <summary>
        /// Name of the certificate the service presents to its clients (transport security on the
        /// TCP and streaming endpoints, message security on the web service).
        /// </summary>
        private const string ServiceCertificateName = "AtcServiceCert";
        private const string WebServiceCertificateName = "AtcWsCert";

        private readonly ManualResetEvent mStopped = new ManualResetEvent(false);
        private readonly List<ServiceHost> mHosts = new List<ServiceHost>();
        private Mediator mMediator;
        private Thread mStartThread;
        private bool mConsole;

        public static int Main(string[] args)
        {
            Log.SelfHost();
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Log.Write(Log.Type.Error, "Unhandled exception, the service stops: {0}", e.ExceptionObject);
                Log.Flush();
            };

            var program = new Program();
            if (args.Length > 0 && (args[0] == "-console" || args[0] == "/console"))
            {
                program.mConsole = true;
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    program.mStopped.Set();
                };
                program.OnStart(args);
                program.mStopped.WaitOne();
                program.OnStop();
                return 0;
            }

            // A Windows service starts in the system folder; the preferences, log and data folders
            // are beside the executable.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Run(program);
            return 0;
        }

        public Program()
        {
            ServiceName = "ATC System Service";
        }

        protected override void OnStart(string[] args)
        {
            Log.Write("Starting the ATC System Service host in {0}", Directory.GetCurrentDirectory());
            mStartThread = new Thread(StartService) { IsBackground = true, Name = "ServiceStart" };
            mStartThread.Start();
        }

        protected override void OnStop()
        {
            Log.Write("Stopping the ATC System Service host");
            mStopped.Set();
            lock (mHosts)
            {
                foreach (var host in mHosts)
                {
                    try
                    {
                        host.Close(TimeSpan.FromSeconds(10));
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.Warning, "Failed to close {0}: {1}", host.Description.Name, e);
                        host.Abort();
                    }
                }
                mHosts.Clear();
            }
            if (mMediator != null && mMediator.Initialized)
            {
                mMediator.Dispose();
            }
            Log.Write("Stopped the ATC System Service host");
            Log.Flush();
        }

        private void StartService()
        {
            try
            {
                // The report data model in the working folder must be writable (restored from the
                // installed update package when it is read-only or missing).
                Mediator.HandleReadOnlyDataModelFile();
                mMediator = new Mediator();
                mMediator.KillMeNow += OnKillMeNow;
                AtcSystemService.mMediator = mMediator;

                Log.Write("Waiting for the mediator to initialize");
                while (!mMediator.Initialized)
                {
                    if (mStopped.WaitOne(1000))
                    {
                        return;
                    }
                }

                OpenEndpoints(mMediator.Preferences);
                Log.Write("The ATC System Service is running");
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "The ATC System Service failed to start: {0}", e);
                Log.Flush();
                StopHost();
            }
        }

        /// <summary>
        /// The Mediator asks for a restart after a software update (the release's name): as
        /// ServiceConfig's manual update does, the release's service.zip is unpacked into Update\,
        /// Updater.exe is started to copy it over this folder (AtcServiceUpdater.bat) once this
        /// process has exited and to start the service again, and the host stops.
        /// </summary>
        private void OnKillMeNow(string release)
        {
            Log.Write("The mediator asked the service to stop for the update to {0}", release);
            try
            {
                using (var zip = ZipFile.Read(Path.Combine(Mediator.GetUpdateFolder(release), "service.zip")))
                {
                    zip.ExtractAll("Update", ExtractExistingFileAction.OverwriteSilently);
                }
                Process.Start(Path.Combine(".", "Updater.exe"),
                    Process.GetCurrentProcess().Id + " AtcServiceUpdater.bat \"AtcSystemServiceHost.exe\" \"" + ServiceName + "\"");
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to start the software update: {0}", e);
            }
            Log.Flush();
            StopHost();
        }

        /// <summary>
        /// In the foreground the main thread stops the host once released; a Windows service asks
        /// the service manager to stop it.
        /// </summary>
        private void StopHost()
        {
            if (mConsole)
            {
                mStopped.Set();
            }
            else
            {
                Stop();
            }
        }

        private void OpenEndpoints(AtcAdminDatabase.Preferences preferences)
        {
            // Admin consoles and devices: duplex contracts over TCP; files: streamed contracts on
            // the streaming port, bound as DranoRio.StreamChannelFactory's NetTcp clients bind.
            var service = new ServiceHost(typeof(AtcSystemService),
                new Uri(string.Format("net.tcp://localhost:{0}/", preferences.AtcServicePort)));
            var tcpBinding = new NetTcpBinding(SecurityMode.Transport)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue,
                ReaderQuotas = { MaxArrayLength = int.MaxValue, MaxStringContentLength = int.MaxValue }
            };
            tcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            service.AddServiceEndpoint(typeof(IAdminClientService), tcpBinding, "");
            service.AddServiceEndpoint(typeof(IAtcSystemService), tcpBinding, "AtcSystemService");
            service.AddServiceEndpoint(typeof(IDeviceService), tcpBinding, "DeviceService");
            service.AddServiceEndpoint(typeof(ILegacyDeviceService), tcpBinding, "LegacyDeviceService");
            service.AddServiceEndpoint(typeof(IAdminCommunicationService), tcpBinding, "AdminCommunicationService");

            var streamBinding = new NetTcpBinding(SecurityMode.Transport)
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = 2147483647L,
                ReceiveTimeout = TimeSpan.FromMinutes(5),
                SendTimeout = TimeSpan.FromMinutes(5)
            };
            streamBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
            var streamBase = string.Format("net.tcp://localhost:{0}", preferences.AtcServiceStreamingPort);
            service.AddServiceEndpoint(typeof(IAdminClientStreamService), streamBinding, streamBase);
            service.AddServiceEndpoint(typeof(IAtcStreamService), streamBinding, streamBase);
            service.AddServiceEndpoint(typeof(ILegacyDeviceStreamService), streamBinding, streamBase);
            SetServiceCertificate(service, ServiceCertificateName);
            AddMetadata(service, preferences.AtcServiceMetaDataPort);
            Open(service);

            if (preferences.IsWebServiceEnabled)
            {
                // The integration web service, bound as ServiceConfig's (015) test client binds.
                var web = new ServiceHost(typeof(AtcCommunicationService),
                    new Uri(string.Format("http://localhost:{0}/", preferences.AtcWebServicePort)));
                var webBinding = new WSHttpBinding(SecurityMode.Message)
                {
                    MaxReceivedMessageSize = 4194303,
                    MessageEncoding = WSMessageEncoding.Mtom,
                    ReliableSession = { Enabled = true, InactivityTimeout = TimeSpan.MaxValue }
                };
                webBinding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                web.AddServiceEndpoint(typeof(IAtcCommunicationService), webBinding, "");
                SetServiceCertificate(web, WebServiceCertificateName);
                AddMetadata(web, preferences.AtcWebServiceMetaDataPort);
                Open(web);
            }
        }

        private static void SetServiceCertificate(ServiceHost host, string subjectName)
        {
            host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My,
                X509FindType.FindBySubjectName, subjectName);
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode =
                System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
        }

        private static void AddMetadata(ServiceHost host, int port)
        {
            if (port <= 0)
            {
                return;
            }
            host.Description.Behaviors.Add(new ServiceMetadataBehavior
            {
                HttpGetEnabled = true,
                HttpGetUrl = new Uri(string.Format("http://localhost:{0}/{1}", port, host.Description.Name))
            });
        }

        private void Open(ServiceHost host)
        {
            host.Open();
            lock (mHosts)
            {
                mHosts.Add(host);
            }
            foreach (var endpoint in host.Description.Endpoints)
            {
                Log.Write("Listening: {0} at {1}", endpoint.Contract.Name, endpoint.Address);
            }
        }
    }
}
