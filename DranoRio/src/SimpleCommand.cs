using System;
using System.Windows.Input;

namespace DranoRio
{
    /// <summary>
    /// Utility Class to simplify writing commands
    /// </summary>
    public class SimpleCommand : ICommand
    {
        /// <summary>
        /// When this is null, CanExecute always returns true.
        /// </summary>
        public Predicate<Object> CanExecuteDelegate { get; set; }
        public Action<Object> ExecuteDelegate { get; set; }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            if (CanExecuteDelegate != null)
                return CanExecuteDelegate(parameter);
            return true;
        }

        /// <summary>
        /// Handlers are forwarded to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own without any explicit raise.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            /// <summary>
            /// Have the Command Manager subscribe/unsubscribe our  delegate to its' CanExecuteChanged event
            /// since our whole purpose is to require minimal code for our Commands.
            /// </summary>
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// When no delegate is set, this does nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (ExecuteDelegate != null)
                ExecuteDelegate(parameter);
        }

        #endregion
    }
}
