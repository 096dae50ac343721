/*
 * Resolves an export format's implementation by late binding: the constructor builds an
 * assembly-qualified name from the derived class's type and assembly names, using the loaded
 * SectionDocument assembly's version by default and always its public key token. IsAvailable tests
 * whether that name resolves; GetExporter instantiates it.
 */
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;
using System;
using System.Collections.Specialized;

namespace ElnoNia.Exporters
{
    public abstract class SectionReportExporter : ISectionReportExporter
    {
        private readonly string mFullTypeName;

        public abstract void Export(SectionDocument document, string filename, NameValueCollection settings);
        public abstract string DefaultExtension { get; }
        public abstract string FileDialogFilter { get; }

        private static string GetAssemblyVersion()
        {
            return typeof(SectionDocument).Assembly.GetName().Version.ToString();
        }

        private static string GetPublicKeyToken()
        {
            byte[] token = typeof(SectionDocument).Assembly.GetName().GetPublicKeyToken();
            // Formats the token as lowercase hex without dashes, e.g. bytes AB 01 give "ab01"; an
            // unsigned assembly yields "null", as the type-name syntax expects.
            return token == null || token.Length == 0 ? "null" : BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Pins the exporter assembly to the version and public key token of the loaded report document
        /// assembly.
        /// </summary>
        protected SectionReportExporter(string type, string assembly)
            : this(type, assembly, GetAssemblyVersion())
        { }

        protected SectionReportExporter(string type, string assembly, string version)
        {
            mFullTypeName = string.Format("{0}, {1}, Version={2}, Culture=neutral, PublicKeyToken={3}",
                type, assembly, version, GetPublicKeyToken());
        }

        protected Type CreateType()
        {
            // Returns null instead of throwing when the type can't be loaded, and matches the name
            // case-insensitively.
            return Type.GetType(mFullTypeName, false, true);
        }

        public bool IsAvailable()
        {
            return (CreateType() != null);
        }
        public virtual IDocumentExportEx GetExporter()
        {
            // Activator throws when the type doesn't resolve, so call IsAvailable first.
            return (Activator.CreateInstance(CreateType()) as IDocumentExportEx);
        }
    }
}
