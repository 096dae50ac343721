/*
 * Binds ResourceEnumConverter to the BoxProfileTasks enum, using the GUIStrings resource manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class BoxProfileTasksEnumConverter : ResourceEnumConverter
    {
        public BoxProfileTasksEnumConverter() : base(typeof(BoxProfileTasks), GUIStrings.ResourceManager)
        { }
    }
}
