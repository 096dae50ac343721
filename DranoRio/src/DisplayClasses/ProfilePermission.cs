/*
 * Wraps a fixed profile with a bindable CurrentUserCanSet flag. The flag starts false and raises
 * PropertyChanged only when its value actually changes.
 */
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    public class ProfilePermission : INotifyPropertyChanged
    {
        public ProfilePermission(ProfileDisplay profile)
        {
            this.Profile = profile;
            // Assigning false here raises nothing, because the field already defaults to false.
            this.CurrentUserCanSet = false;
        }

        public ProfileDisplay Profile { get; private set; }

        private bool mCurrentUserCanSet;
        public bool CurrentUserCanSet
        {
            get { return mCurrentUserCanSet; }
            set
            {
                if (value != mCurrentUserCanSet)
                {
                    mCurrentUserCanSet = value;
                    OnPropertyChanged("CurrentUserCanSet");
                }
            }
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
