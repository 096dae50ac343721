using System;
using System.Windows;

namespace DranoRio
{
    /// <summary>
    /// Routed event data for a change of the selected time (see TimeSelectedChangedEventHandler).
    /// </summary>
    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSpan TimeSelected { get; private set; }

        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan timeSelected)
            : base(routedEvent)
        {
            TimeSelected = timeSelected;
        }
    }
}
