using System.ComponentModel;

namespace ATC_Admin
{
    /// <summary>
    /// One bar of the dashboard's "tools out" charts (per employee, per device): its label, the
    /// count it shows and its length (Level, the largest bar being 150).
    /// </summary>
    public class Bar : INotifyPropertyChanged
    {
        private string mName;
        private string mValue;
        private int mLevel;
        private bool mIsPresent;

        public string Name
        {
            get { return mName; }
            set { mName = value; OnPropertyChanged("Name"); }
        }

        public string Value
        {
            get { return mValue; }
            set { mValue = value; OnPropertyChanged("Value"); }
        }

        public int Level
        {
            get { return mLevel; }
            set { mLevel = value; OnPropertyChanged("Level"); }
        }

        public bool IsPresent
        {
            get { return mIsPresent; }
            set { mIsPresent = value; OnPropertyChanged("IsPresent"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// One entry of the reports' log action filter: the LogActions value (-1: all) and its localized name.
    /// </summary>
    public class ActionItem
    {
        public ActionItem(int index, string localized)
        {
            Index = index;
            Localized = localized;
        }

        public int Index { get; private set; }

        public string Localized { get; private set; }

        public override string ToString()
        {
            return Localized;
        }
    }

    /// <summary>
    /// Status type ids the reports' tool status filter leaves out. ALL is the id of the "All"
    /// entry (a StatusTypeDisplay built from a name only); this system's status types take ids
    /// StatusTypeConsts.IdMin..IdMax and none of them is CODE50 or DIPSWITCH, so those two sit
    /// outside that range and leave out no real status type.
    /// </summary>
    public enum StatusType
    {
        ALL = 0,
        CODE50 = 101,
        DIPSWITCH = 102
    }
}
