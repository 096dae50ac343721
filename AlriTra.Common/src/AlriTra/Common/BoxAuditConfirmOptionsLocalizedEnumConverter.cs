/*
 * Binds ResourceEnumConverter to the BoxAuditConfirmOptions enum, using the GUIStrings resource
 * manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class BoxAuditConfirmOptionsLocalizedEnumConverter : ResourceEnumConverter
    {
        public BoxAuditConfirmOptionsLocalizedEnumConverter() : base(typeof(BoxAuditConfirmOptions), GUIStrings.ResourceManager)
        { }
    }
}
