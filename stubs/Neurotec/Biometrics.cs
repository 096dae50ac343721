// Stands in for Neurotec.Biometrics: subjects, faces and templates as the face windows (013) use
// them. Nothing is captured here (no camera, no licence), so a subject only holds a template when
// it was loaded from a file.
using System;
using System.IO;
using Neurotec.Collections.ObjectModel;
using Neurotec.Images;

namespace Neurotec.Biometrics
{
    [Flags]
    public enum NBiometricType
    {
        Face = 1
    }

    public enum NBiometricStatus
    {
        /// <summary>The operation could not run: no capture device.</summary>
        SourceMissing,
        Ok,
        Canceled
    }

    [Flags]
    public enum NBiometricCaptureOptions
    {
        Manual = 1,
        Stream = 2
    }

    public class NFace : IDisposable
    {
        public NBiometricCaptureOptions CaptureOptions { get; set; }

        public NImage Image { get; set; }

        public void Dispose()
        {
            Image = null;
        }
    }

    public class NSubject : IDisposable
    {
        private byte[] mTemplateBuffer;

        public NCollection<NFace> Faces { get; } = new NCollection<NFace>();

        /// <summary>
        /// A subject whose template is the file's contents.
        /// </summary>
        public static NSubject FromFile(string fileName)
        {
            return new NSubject { mTemplateBuffer = File.ReadAllBytes(fileName) };
        }

        public byte[] GetTemplateBuffer()
        {
            if (mTemplateBuffer == null)
            {
                throw new InvalidOperationException("The subject holds no template");
            }
            return (byte[])mTemplateBuffer.Clone();
        }

        /// <summary>
        /// The subject's template; the stand-in extracts no face records from it.
        /// </summary>
        public NTemplate GetTemplate()
        {
            if (mTemplateBuffer == null)
            {
                throw new InvalidOperationException("The subject holds no template");
            }
            return new NTemplate();
        }

        public void Dispose()
        {
            Faces.Clear();
        }
    }

    public sealed class NTemplate
    {
        internal NTemplate()
        {
        }

        public NFaceTemplate Faces { get; } = new NFaceTemplate();
    }

    public sealed class NFaceTemplate
    {
        internal NFaceTemplate()
        {
        }

        public NCollection<NFaceRecord> Records { get; } = new NCollection<NFaceRecord>();
    }

    public sealed class NFaceRecord
    {
        internal NFaceRecord(int quality)
        {
            Quality = quality;
        }

        public int Quality { get; }
    }
}
