/*
 * Declares the handler signature for events carrying TimeSelectedChangedRoutedEventArgs.
 */
using System.Windows;

namespace DranoRio
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);
}
