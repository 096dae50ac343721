/*
 * Holds a local file server entry (id, path and notes) for display and editing, together with a
 * Selected flag. The path and notes setters notify only on change. Update merges incoming values
 * into any edit copy, keeping fields the user changed there, then overwrites this instance from
 * the update and refreshes. The IDataErrorInfo members report no errors.
 */
using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace DranoRio.DisplayClasses
{
    public class LocalFileServerDisplay : EditableCopy, IDataErrorInfo
    {
        #region Properties

        readonly int mId;
        public int Id { get { return mId; } }

        string mServerPath;
        public string ServerPath
        {
            get { return mServerPath; }
            set
            {
                if (mServerPath != value)
                {
                    mServerPath = value;
                    OnPropertyChanged("ServerPath");
                }
            }
        }

        string mNotes;
        public string Notes
        {
            get { return mNotes; }
            set
            {
                if (mNotes != value)
                {
                    mNotes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }
        
        /// <summary>
        /// Notifies on every set, even when the value is unchanged. MakeEditCopy does not pass it
        /// on, so a new edit copy starts unselected, and ToWcfLocalFileServer does not send it.
        /// </summary>
        bool mSelected;
        public bool Selected
        {
            get { return mSelected; }
            set
            {
                mSelected = value;
                OnPropertyChanged("Selected", true);
            }
        }

        #endregion

        public LocalFileServerDisplay(int id, string serverPath, string notes)
        {
            mId = id;
            mServerPath = serverPath;
            mNotes = notes;
        }

        #region Copy/assign/update methods

        /// <summary>
        /// Each edit-copy field is compared with this instance's value from before the update. An
        /// equal value means the user left it alone, so the update's value is written to the field
        /// directly. A differing value is kept as the user's edit.
        /// </summary>
        void PostUpdatesToEditCopy(LocalFileServerDisplay update)
        {
            var editCopy = (LocalFileServerDisplay)this.EditCopy;
            if (editCopy != null)
            {
                // Update only if not changed in the editCopy
                if (editCopy.ServerPath == ServerPath)
                    editCopy.mServerPath = update.ServerPath;
                if (editCopy.Notes == Notes)
                    editCopy.mNotes = update.Notes;

                // The merge wrote fields without going through the setters, so the copy is
                // refreshed once afterwards.
                editCopy.Refresh();
            }
        }

        #endregion


        #region Convenience-conversion routines
        public AtcDataContracts.WcfLocalFileServer ToWcfLocalFileServer()
        {
            return new AtcDataContracts.WcfLocalFileServer()
            {
                Id = mId,
                ServerPath = mServerPath,
                Notes = mNotes
            };
        }

        #endregion


        #region Interface implementations
        #region EditableCopy
        protected override object MakeEditCopy()
        {
            return new LocalFileServerDisplay(mId, mServerPath, mNotes);
        }

        /// <summary>
        /// Throws when the ids differ, so an update can never move another server's data into this
        /// entry. Unlike the constructor path, the Selected flag is copied too.
        /// </summary>
        protected override void ShallowCopyFrom(Object source)
        {
            var src = (LocalFileServerDisplay)source;
            if (this.Id != src.Id)
                throw new Exception(String.Format("Request to copy LocalFileServer with non-matched id fields: {0} to {1}", src.Id, this.Id));
            mServerPath = src.ServerPath;
            mNotes = src.Notes;
            mSelected = src.mSelected;
        }

        /// <summary>
        /// The merge has to run before ShallowCopyFrom, because it compares against this instance's
        /// old values.
        /// </summary>
        public void Update(LocalFileServerDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }
        #endregion
        #region IDataErrorInfo implementation
        /// <summary>
        /// Error is always empty and the indexer always returns null, so no property ever reports a
        /// validation error.
        /// </summary>
        public string Error { get { return String.Empty; } }

        public string this[string propertyName] { get { return null; } } 
        #endregion
        #endregion
    }
}
