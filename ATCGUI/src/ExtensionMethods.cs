/*
 * Makes a UI element repaint now by synchronously invoking an empty delegate on its dispatcher at
 * Render priority, so queued render work runs first.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace ATCGUI
{
    public static class ExtensionMethods
    {
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        private static readonly Action EmptyDelegate = delegate { };
    }
}
