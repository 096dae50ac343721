/*
 * Binds ResourceEnumConverter to the AdminProfileTasks enum, using the GUIStrings resource
 * manager.
 */
using Common.Resources;

namespace AlriTra.Common
{
    internal class AdminProfileTasksEnumConverter : ResourceEnumConverter
    {
        public AdminProfileTasksEnumConverter() : base(typeof(AdminProfileTasks), GUIStrings.ResourceManager)
        { }
    }
}
