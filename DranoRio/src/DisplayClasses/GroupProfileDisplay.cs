/*
 * Pairs one group with the profile it uses, and notifies listeners when either side is swapped.
 * The setters raise PropertyChanged only when the new value differs under !=, and the constructor
 * assigns the fields without any notification. Equals compares both references with ==, while
 * GetHashCode combines the group Id and the profile Id and returns zero when either half is null.
 */
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Combines a group with the profile that group is using.
    /// </summary>
    public class GroupProfileDisplay : INotifyPropertyChanged
    {
        private GroupDisplay mGroup;
        private ProfileDisplay mProfile;

        /**************************************************************************************************************
         *  PUBLIC VARIABLES
         **************************************************************************************************************/
        #region Public Variables

        /// <summary>
        /// The group
        /// </summary>
        public GroupDisplay Group
        {
            get { return mGroup; }
            set
            {
                // Assigning the group already held raises no event, so listeners hear only of real
                // changes.
                if (value != mGroup)
                {
                    mGroup = value;
                    OnPropertyChanged("Group");
                }
            }
        }

        /// <summary>
        /// The profile
        /// </summary>
        public ProfileDisplay Profile
        {
            get { return mProfile; }
            set
            {
                // Same rule for Profile: no event unless the value differs under !=.
                if (value != mProfile)
                {
                    mProfile = value;
                    OnPropertyChanged("Profile");
                }
            }
        }
        #endregion

        /**************************************************************************************************************
        *  PUBLIC FUNCTIONS
        **************************************************************************************************************/
        #region Public Functions
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="group">The Group containing the specific settings for that Group.</param>
        /// <param name="profile">The profile that this Group is using.</param>
        public GroupProfileDisplay(GroupDisplay group, ProfileDisplay profile)
        {
            // Direct field assignment, so construction raises no PropertyChanged.
            mGroup = group;
            mProfile = profile;
        }

        public override int GetHashCode()
        {
            // Any pair with a missing half hashes to 0, so all incomplete pairs collide.
            if (Group == null || Profile == null)
                return 0;
            // Computed as groupIdHash * 23 + profileIdHash; hashes 3 and 5 give 3 * 23 + 5 = 74.
            // The value changes whenever Group or Profile is reassigned.
            return Group.Id.GetHashCode() * 23 + Profile.Id.GetHashCode();
        }
        #endregion

        public override bool Equals(object obj)
        {
            var displayObject = obj as GroupProfileDisplay;

            // Null or an object of another type is never equal.
            if (displayObject == null)
                return false;

            // Both halves must match under ==; pairs with null in the same place count as equal.
            return Group == displayObject.Group && Profile == displayObject.Profile;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised while no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
