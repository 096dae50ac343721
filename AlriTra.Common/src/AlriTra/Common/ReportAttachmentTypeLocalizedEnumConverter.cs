/*
 * Binds ResourceEnumConverter to the ReportAttachmentType enum, using the GUIStrings resource
 * manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class ReportAttachmentTypeLocalizedEnumConverter : ResourceEnumConverter
    {
        public ReportAttachmentTypeLocalizedEnumConverter() : base(typeof(ReportAttachmentType), GUIStrings.ResourceManager)
        { }
    }
}
