using System;
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Base for objects edited through a separate copy. GetEditCopy makes the copy, the subclass
    /// copies it back with ShallowCopyFrom, and DoneWithEdits drops it. IsChanged records unsaved
    /// edits.
    /// </summary>
    public abstract class EditableCopy : INotifyPropertyChanged
    {
        /// <summary>
        /// Create an copy of this object that can be edited and then saved back to this object when finished.
        /// </summary>
        /// <returns>The copy of this object that should be edited.</returns>
        protected abstract object MakeEditCopy();

        /// <summary>
        /// Copy the relevant attributes of the copy to this object.
        /// </summary>
        /// <param name="copy">The copy to copy properties from.</param>
        protected abstract void ShallowCopyFrom(object copy);

        /// <summary>
        /// Occurs when an edit is made to this object.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Subclasses may set this, but this class only clears it, in DoneWithEdits.
        /// </summary>
        protected bool mIsEditing = false;
        private bool mIsChanged = false;
        /// <summary>
        /// A flag to indicate that something has changed in this object.  Useful for determining if the user should be
        /// prompted to save these changes when, for example, the user is trying to close the envelope in which the change is made.
        /// </summary>
        public bool IsChanged
        {
            get { return mIsChanged; }
            set
            {
                if (mIsChanged != value)
                {
                    mIsChanged = value;
                    // Changed fires only when IsChanged goes from false to true. A run of edits
                    // raises it once until the flag is cleared, and it passes null sender and
                    // args.
                    if (value)
                    {
                        // The delegate is copied first so that an unsubscribe between the check
                        // and the call cannot leave a null to invoke.
                        var c = Changed;
                        if (c != null)
                            c(null, null);
                    }
                    // Suppression is needed here. Without it, clearing IsChanged would notify,
                    // which would set IsChanged back to true.
                    OnPropertyChanged("IsChanged", true);
                }
            }
        }

        protected object EditCopy;
        /// <summary>
        /// Creates the object that should be edited and then used to set the attributes of this object
        /// back to make the edits happen.
        /// </summary>
        /// <returns>The object that should be edited.</returns>
        public object GetEditCopy()
        {
            // Each call replaces the stored copy, so an earlier copy is no longer held here.
            EditCopy = MakeEditCopy();
            return EditCopy;
        }

        /// <summary>
        /// Called when editing must be ended.
        /// </summary>
        public virtual void DoneWithEdits()
        {
            // IsChanged is left as it is; clearing it is up to the caller.
            EditCopy = null;
            mIsEditing = false;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Mark that this object has been changed, and raise the event saying that a property has been set.
        /// </summary>
        /// <param name="propertyName">The changed property.</param>
        /// <param name="suppressIsChanged">For indicating that something has changed without forcing the IsChanged property to be set.</param>
        protected void OnPropertyChanged(string propertyName, bool suppressIsChanged)
        {
            // Every notification marks the object dirty unless suppressed, so setters going
            // through the one-argument overload always set IsChanged.
            if (!suppressIsChanged)
                IsChanged = true;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Mark that this object has been changed, and raise the event saying that a property has been set.
        /// </summary>
        /// <param name="propertyName">The changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName, false);
        }

        /// <summary>
        /// For the UI to force a refresh to occur.
        /// NOTE: This does not mark this object as changed or anything - only provides a way to refresh the UI.
        /// </summary>
        public void Refresh()
        {
            // An empty property name tells WPF bindings that every property changed. Passing true
            // keeps a refresh from marking the object dirty.
            OnPropertyChanged(string.Empty, true);
        }
        #endregion
    }
}
