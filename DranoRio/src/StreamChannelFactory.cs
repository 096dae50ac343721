/*
 * Builds a WCF channel factory for a streaming contract from a connection config and a port, then
 * hands out channels from it. The constructor derives the endpoint address and the binding from
 * the same StreamBindingConfig setting. It attaches a client certificate found by subject name and
 * requires the server certificate to pass peer or chain trust. The factory is created once and
 * kept in a field, and each GetStreamServiceChannel call creates a new channel from it.
 */
using Common;
using AlriTra.Common;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

namespace DranoRio
{
    /// <summary>
    /// StreamInterface is the service contract type, and its type name also forms the path of HTTPS
    /// addresses.
    /// </summary>
    public class StreamChannelFactory<StreamInterface> where StreamInterface : class
    {
        ChannelFactory<StreamInterface> mDeviceStreamChannelFactory = null;

        public StreamChannelFactory(ServiceConnectionConfig connectionConfig, int streamingPort)
        {
            // The expected server identity is the DNS name from DnsIdentityOverride, not the
            // machine name in the URI.
            EndpointAddress endpointAddress = new EndpointAddress(GetStreamUri(connectionConfig, streamingPort), EndpointIdentity.CreateDnsIdentity(connectionConfig.DnsIdentityOverride));
            Binding deviceStreamingBinding = GetStreamBinding(connectionConfig);

            mDeviceStreamChannelFactory = new ChannelFactory<StreamInterface>(deviceStreamingBinding, endpointAddress);

            try
            {
                // The certificate is looked up in the current user's personal store first. If that
                // throws, the error is logged and the local machine's personal store is tried. A
                // failure there propagates out of the constructor.
                mDeviceStreamChannelFactory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, connectionConfig.ClientCertSubjectName);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to access certificate on current user.  Now trying local machine: {0}", e);
                mDeviceStreamChannelFactory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, connectionConfig.ClientCertSubjectName);
            }

            mDeviceStreamChannelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
        }

        public StreamInterface GetStreamServiceChannel()
        {
            // Every call returns a new channel, which the caller owns and must close or abort.
            return this.mDeviceStreamChannelFactory.CreateChannel();
        }

        private Binding GetStreamBinding(ServiceConnectionConfig connectionConfig)
        {
            switch (connectionConfig.StreamBindingConfig)
            {
                // None is rejected with NotSupportedException, although GetStreamUri runs first in
                // the constructor and already rejects it there.
                case ServiceConnectionConfig.SupportedBindingConfigs.None:
                    throw new System.NotSupportedException(ServiceConnectionConfig.SupportedBindingConfigs.None.ToString());
                case ServiceConnectionConfig.SupportedBindingConfigs.NetTcp:
                    NetTcpBinding tcpBinding = new NetTcpBinding();
                    tcpBinding.Security.Mode = SecurityMode.Transport;
                    tcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                    tcpBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    // 2147483647 is Int32.MaxValue, so messages up to about 2 GB are accepted.
                    // Streamed mode keeps them from being buffered whole in memory, and send and
                    // receive each time out after 5 minutes.
                    tcpBinding.MaxReceivedMessageSize = 2147483647L;
                    tcpBinding.ReceiveTimeout = TimeSpan.FromMinutes(5);
                    tcpBinding.SendTimeout = TimeSpan.FromMinutes(5);
                    return tcpBinding;
                case ServiceConnectionConfig.SupportedBindingConfigs.NetHttp:
                    NetHttpBinding httpBinding = new NetHttpBinding();
                    httpBinding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                    httpBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.Certificate;
                    httpBinding.TransferMode = System.ServiceModel.TransferMode.Streamed;
                    httpBinding.MaxReceivedMessageSize = 2147483647L;
                    httpBinding.ReceiveTimeout = TimeSpan.FromMinutes(5);
                    httpBinding.SendTimeout = TimeSpan.FromMinutes(5);
                    return httpBinding;
                default:
                    string msg = String.Format("Unknown Binding: {0}", connectionConfig.ServiceBindingConfig);
                    throw new System.NotImplementedException(msg);
            }
        }

        private Uri GetStreamUri(ServiceConnectionConfig connectionConfig, int port)
        {
            switch (connectionConfig.StreamBindingConfig)
            {
                case ServiceConnectionConfig.SupportedBindingConfigs.NetHttp:
                    return new Uri(String.Format("https://{0}:{1}/{2}", connectionConfig.MachineName, port, typeof(StreamInterface).Name));
                case ServiceConnectionConfig.SupportedBindingConfigs.None:
                    throw new System.NotSupportedException(ServiceConnectionConfig.SupportedBindingConfigs.None.ToString());
                case ServiceConnectionConfig.SupportedBindingConfigs.NetTcp:
                    return new Uri(String.Format("net.tcp://{0}:{1}", connectionConfig.MachineName, port));
                default:
                    string msg = String.Format("Unknown Binding: {0}", connectionConfig.ServiceBindingConfig);
                    throw new System.NotImplementedException(msg);
            }
        }
    }
}
