using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using AlriTra.Common;

namespace ATC_Admin
{
    public static class UIElementExtensions
    {
        private static readonly Action EmptyDelegate = delegate { };

        /// <summary>
        /// Lets the dispatcher render pending changes (a "please wait" message) before a long
        /// operation blocks the UI thread.
        /// </summary>
        public static void Refresh(this UIElement element)
        {
            element.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }

    /// <summary>
    /// Where a device keeps its spoken prompts: Sounds\&lt;Language&gt; under its root.
    /// </summary>
    public static class SoundHelper
    {
        public static string GetLocalizedSoundDirectory(Languages language, string root)
        {
            return Path.Combine(root, "Sounds", language.ToString());
        }
    }
}
