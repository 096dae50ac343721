/*
 * Binds ResourceEnumConverter to the ScheduledReportDateTypes enum and the GUIStrings resource
 * manager; its parameterless constructor is its only member.
 */
using Common;
using AlriTra.Common;

namespace DranoRio
{
    //Tools Page
    internal class ScheduledReportDateTypesLocalizedEnumConverter : ResourceEnumConverter
    {
        public ScheduledReportDateTypesLocalizedEnumConverter() : 
            base(typeof(ScheduledReportDateTypes), Common.Resources.GUIStrings.ResourceManager)
        {
        }
    }

}
