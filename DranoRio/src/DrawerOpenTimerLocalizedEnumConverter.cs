/*
 * Binds ResourceEnumConverter to the DrawerOpenTimeoutBehavior enum and the GUIStrings resource
 * manager, adding no logic of its own.
 */
using Common;
using AlriTra.Common;

namespace DranoRio
{
    internal class DrawerOpenTimerLocalizedEnumConverter : ResourceEnumConverter
    {
        public DrawerOpenTimerLocalizedEnumConverter() :
            base(typeof(DrawerOpenTimeoutBehavior), Common.Resources.GUIStrings.ResourceManager)
        {
        }
    }
}
