using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AlriTra.Common;
using AtcDataContracts;
using DranoRio;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// File transfers with the service's streaming endpoint (ILegacyDeviceStreamService): the box
    /// software update, files the service keeps for the box, and files the box sends.
    /// </summary>
    public class FileStreamer
    {
        private readonly string mSerialNumber;
        private readonly StreamChannelFactory<ILegacyDeviceStreamService> mFactory;

        public FileStreamer(string serialNumber, ServiceConnectionConfig connectionConfig, int streamingPort)
        {
            mSerialNumber = serialNumber;
            mFactory = new StreamChannelFactory<ILegacyDeviceStreamService>(connectionConfig, streamingPort);
        }

        /// <summary>
        /// Downloads the requested file to where the box keeps that type (the software update to
        /// FileConstants.GetUpdateFilePath); outputFilePath is where it was written.
        /// </summary>
        public void GetFileFromService(FileTransferRequest request, out string outputFilePath)
        {
            bool software = request.Type == FileTypes.Software;
            outputFilePath = software ? FileConstants.GetUpdateFilePath() : request.GetRelativeFilePath(mSerialNumber);
            var info = new WcfFileTransferInfo { Type = request.Type, Index = request.Index, DeviceSerialNumber = mSerialNumber, Filename = Path.GetFileName(outputFilePath) };
            Pull(channel => software ? channel.DownloadBoxUpdate() : channel.PullFile(info), outputFilePath);
            Log.Write("Downloaded {0} {1} to {2}", request.Type, request.Index, outputFilePath);
        }

        /// <summary>
        /// Downloads a file the service stored for this box (its DeviceFiles, named by the service).
        /// </summary>
        public void GetDeviceFilesFromService(string serviceFileName, string outputFilePath)
        {
            var info = new WcfFileTransferInfo { Type = FileTypes.DeviceFiles, Filename = serviceFileName, DeviceSerialNumber = mSerialNumber };
            Pull(channel => channel.PullFile(info), outputFilePath);
            Log.Write("Downloaded device files {0} to {1}", serviceFileName, outputFilePath);
        }

        /// <summary>
        /// Sends a file to the service; what it is travels beside the stream, in the message header
        /// the service reads (its GenericContext of WcfFileTransferInfo).
        /// </summary>
        public bool PushFile(string path, WcfFileTransferInfo info)
        {
            ILegacyDeviceStreamService channel = mFactory.GetStreamServiceChannel();
            try
            {
                using (FileStream data = File.OpenRead(path))
                using (new OperationContextScope((IContextChannel)channel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(
                        Common.GenericContext<WcfFileTransferInfo>.HeaderName, Common.GenericContext<WcfFileTransferInfo>.HeaderNamespace,
                        new Common.GenericContext<WcfFileTransferInfo>(info)));
                    return channel.PushFile(data);
                }
            }
            finally
            {
                Close(channel);
            }
        }

        private void Pull(Func<ILegacyDeviceStreamService, Stream> open, string outputFilePath)
        {
            string directory = Path.GetDirectoryName(outputFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            ILegacyDeviceStreamService channel = mFactory.GetStreamServiceChannel();
            try
            {
                using (Stream source = open(channel))
                using (FileStream target = File.Create(outputFilePath))
                {
                    source.CopyTo(target);
                }
            }
            finally
            {
                Close(channel);
            }
        }

        private static void Close(ILegacyDeviceStreamService channel)
        {
            var client = channel as IClientChannel;
            if (client == null)
            {
                return;
            }
            try
            {
                if (client.State == CommunicationState.Faulted) { client.Abort(); } else { client.Close(); }
            }
            catch (Exception)
            {
                client.Abort();
            }
        }
    }
}
