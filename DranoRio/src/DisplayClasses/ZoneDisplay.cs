using System;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Screen model of a zone. Id -1 marks a zone not yet saved to the service.
    /// </summary>
    public class ZoneDisplay : EditableCopy
    {
        readonly int mId;
        public int Id { get { return mId; } }

        string mName;
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        string mDescription;
        public string Description
        {
            get { return mDescription; }
            set
            {
                if (mDescription != value)
                {
                    mDescription = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public ZoneDisplay(int id, string name, string description)
        {
            mId = id;
            mName = name;
            mDescription = description;
        }

        public ZoneDisplay(WcfZone zone)
            : this(zone.Id, zone.Name, zone.Description)
        {
        }

        /// <summary>
        /// A zone on screen is always active; the caller clears Active to ask for a delete.
        /// </summary>
        public WcfZone ToWcf()
        {
            return new WcfZone
            {
                Id = mId,
                Name = mName,
                Description = mDescription,
                Active = true
            };
        }

        void PostUpdatesToEditCopy(ZoneDisplay update)
        {
            var editCopy = (ZoneDisplay)this.EditCopy;
            if (editCopy != null)
            {
                // Update only if not changed in the editCopy
                if (editCopy.Name == Name)
                    editCopy.mName = update.Name;
                if (editCopy.Description == Description)
                    editCopy.mDescription = update.Description;

                editCopy.Refresh();
            }
        }

        protected override object MakeEditCopy()
        {
            return new ZoneDisplay(mId, mName, mDescription);
        }

        protected override void ShallowCopyFrom(object copy)
        {
            var src = (ZoneDisplay)copy;
            if (this.Id != src.Id)
                throw new Exception(String.Format("Request to copy Zone with non-matched id fields: {0} to {1}", src.Id, this.Id));
            mName = src.Name;
            mDescription = src.Description;
        }

        public void Update(ZoneDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }
    }
}
