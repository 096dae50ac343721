using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlriTra.Common;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// One drawer as the toolbox indicator shows it.
    /// </summary>
    public class DrawerDisplay : INotifyPropertyChanged
    {
        private bool mIsOpen;
        private int mWrongToolCount;

        public int Drawer { get; set; }

        public bool IsOpen
        {
            get { return mIsOpen; }
            set { mIsOpen = value; OnPropertyChanged("IsOpen"); }
        }

        public int WrongToolCount
        {
            get { return mWrongToolCount; }
            set { mWrongToolCount = value; OnPropertyChanged("WrongToolCount"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
    }

    /// <summary>
    /// The box as the screen shows it: its drawers (open or closed, from the middleware's box
    /// state) or, for a locker, its door.
    /// </summary>
    public class BoxDisplay
    {
        public ObservableCollection<DrawerDisplay> DrawerDisplayCollection { get; private set; }

        public int NumDrawers { get { return DrawerDisplayCollection.Count; } }

        /// <summary>
        /// A locker's door; set by the mediator from the locker's door state.
        /// </summary>
        public bool DoorOpen { get; set; }

        public bool AllDrawersClosed
        {
            get { return !DoorOpen && DrawerDisplayCollection.All(d => !d.IsOpen); }
        }

        public BoxDisplay(MediatorGUI mediator, int numDrawers)
        {
            DrawerDisplayCollection = new ObservableCollection<DrawerDisplay>();
            for (int i = 1; i <= numDrawers; i++)
            {
                DrawerDisplayCollection.Add(new DrawerDisplay { Drawer = i });
            }
            mediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// Drawer1..Drawer14 mean that drawer is open; a closed state closes them all.
        /// </summary>
        public void OnBoxStateChanged(BoxStateMsg msg)
        {
            int drawer = (int)msg.State;
            if (msg.State == BoxState.DrawersClosed || msg.State == BoxState.BoxErrorDrawerClosed || msg.State == BoxState.InterfaceClosed)
            {
                foreach (DrawerDisplay d in DrawerDisplayCollection) { d.IsOpen = false; }
            }
            else if (drawer >= 1 && drawer <= NumDrawers)
            {
                foreach (DrawerDisplay d in DrawerDisplayCollection) { d.IsOpen = d.Drawer == drawer; }
            }
        }

        /// <summary>
        /// One wrong tool of the drawer (0-based) was resolved.
        /// </summary>
        public void DecrementWrongToolCount(int drawerZeroIndexed)
        {
            if (drawerZeroIndexed >= 0 && drawerZeroIndexed < NumDrawers && DrawerDisplayCollection[drawerZeroIndexed].WrongToolCount > 0)
            {
                DrawerDisplayCollection[drawerZeroIndexed].WrongToolCount--;
            }
        }
    }

    /// <summary>
    /// Batteries of the external bays, left and right, from the charger status updates.
    /// </summary>
    public class ChargerDisplay
    {
        public ObservableCollection<BatteryStatus> BatteryDisplayCollectionLeft { get; private set; }
        public ObservableCollection<BatteryStatus> BatteryDisplayCollectionRight { get; private set; }

        public ChargerDisplay(MediatorGUI mediator)
        {
            BatteryDisplayCollectionLeft = new ObservableCollection<BatteryStatus>();
            BatteryDisplayCollectionRight = new ObservableCollection<BatteryStatus>();
            mediator.BoxEventAggregator.GetEvent<MediatorChargerStatusUpdate>().Subscribe(OnChargerStatus, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// The first half of the reported batteries are the left bay, the rest the right.
        /// </summary>
        public void OnChargerStatus(ChargerStatus status)
        {
            if (status == null || status.BatteryStatuses == null)
            {
                return;
            }
            int half = (status.BatteryStatuses.Count + 1) / 2;
            BatteryDisplayCollectionLeft.Clear();
            BatteryDisplayCollectionRight.Clear();
            for (int i = 0; i < status.BatteryStatuses.Count; i++)
            {
                (i < half ? BatteryDisplayCollectionLeft : BatteryDisplayCollectionRight).Add(status.BatteryStatuses[i]);
            }
        }
    }
}
