using System.ComponentModel;
using DranoRio.DisplayClasses;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// A dashboard status button: a status (id 0: "All") and how many visible tools have it.
    /// </summary>
    public class StatusCounterDisplay : INotifyPropertyChanged
    {
        private int mCount;

        public StatusCounterDisplay(StatusTypeDisplay status)
        {
            Status = status;
        }

        public StatusTypeDisplay Status { get; private set; }

        public int Count
        {
            get { return mCount; }
            set
            {
                if (value != mCount)
                {
                    mCount = value;
                    OnPropertyChanged("Count");
                }
            }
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
}
