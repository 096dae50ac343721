/*
 * Pairs an employee with a profile as a bindable value and converts the pair to a
 * WcfEmployeeProfiles built from their two Ids. Its setters raise PropertyChanged only on a real
 * change. Equality and hashing are based on the pair, so pairs can be matched in hashed
 * collections.
 */
using System.ComponentModel;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    public class EmployeeProfileDisplay : INotifyPropertyChanged
    {
        private EmployeeDisplay mEmployee;
        private ProfileDisplay mProfile;

        public EmployeeProfileDisplay(EmployeeDisplay employee, ProfileDisplay profile)
        {
            mEmployee = employee;
            mProfile = profile;
        }

        public EmployeeDisplay Employee
        {
            get { return mEmployee; }
            set
            {
                if (mEmployee != value)
                {
                    mEmployee = value;
                    OnPropertyChanged("Employee");
                }
            }
        }
        public ProfileDisplay Profile
        {
            get { return mProfile; }
            set
            {
                if (value != mProfile)
                {
                    mProfile = value;
                    OnPropertyChanged("Profile");
                }
            }
        }

        public WcfEmployeeProfiles ToWcf()
        {
            // Both Employee and Profile must be non-null here, because their Id values are read
            // directly.
            return new WcfEmployeeProfiles(Employee.Id, Profile.Id);
        }

        public override int GetHashCode()
        {
            // Any pair missing either side hashes to 0, so such pairs share one bucket.
            if (Employee == null || Profile == null)
                return 0;
            // The multiplier keeps the two Ids from contributing symmetrically, so swapping an
            // employee Id with a profile Id generally changes the hash.
            return Employee.Id.GetHashCode() * 23 + Profile.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var edp = obj as EmployeeProfileDisplay;
            if (edp == null)
                return false;
            // Two pairs are equal when both members compare equal with the == operator. A null
            // argument, or one of another type, is never equal.
            return Employee == edp.Employee && Profile == edp.Profile;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
