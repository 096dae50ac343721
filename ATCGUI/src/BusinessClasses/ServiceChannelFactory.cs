using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Builds duplex channels to one of the ATC service's device endpoints
    /// (net.tcp://machine:port/DeviceService or /LegacyDeviceService, the contract's name without
    /// its leading I), with transport security and the client certificate of the connection settings.
    /// </summary>
    public class ServiceChannelFactory<TService, TCallback> where TService : class
    {
        private readonly DuplexChannelFactory<TService> mFactory;

        public ServiceChannelFactory(ServiceConnectionConfig connectionConfig, TCallback callback)
        {
            if (connectionConfig.ServiceBindingConfig != ServiceConnectionConfig.SupportedBindingConfigs.NetTcp)
            {
                throw new NotSupportedException(string.Format("Service binding {0} is not supported by the device endpoints", connectionConfig.ServiceBindingConfig));
            }
            var binding = new NetTcpBinding(SecurityMode.Transport)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = { MaxArrayLength = int.MaxValue, MaxStringContentLength = int.MaxValue }
            };
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;

            string endpointName = typeof(TService).Name.Substring(1);
            var address = new EndpointAddress(
                new Uri(string.Format("net.tcp://{0}:{1}/{2}", connectionConfig.MachineName, connectionConfig.Port, endpointName)),
                EndpointIdentity.CreateDnsIdentity(connectionConfig.DnsIdentityOverride));

            mFactory = new DuplexChannelFactory<TService>(new InstanceContext(callback), binding, address);
            try
            {
                mFactory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, connectionConfig.ClientCertSubjectName);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Client certificate not in the current user store, trying the local machine: {0}", e.Message);
                mFactory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, connectionConfig.ClientCertSubjectName);
            }
            mFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
        }

        /// <summary>
        /// A new channel each call; the caller opens, closes or aborts it.
        /// </summary>
        public TService GetDeviceServiceChannel()
        {
            return mFactory.CreateChannel();
        }
    }
}
