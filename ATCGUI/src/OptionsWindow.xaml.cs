/*
 * Lets the user adjust the system wave-out volume, play a test sound and, on Locker hardware,
 * change the locker RFID read time in whole seconds. Volume is read and written through winmm with
 * a null device handle, scaling the 16-bit channel level to slider units. The RFID time is stored
 * on the mediator in milliseconds and shown through RfidTimeSecs. Each RFID button handler
 * refreshes that display by raising a change notification after changing the stored value.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using ATCGUI.BusinessClasses;
using AlriTra.Common;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : INotifyPropertyChanged
    {
        [DllImport("winmm.dll")]
        public static extern int waveOutGetVolume(System.IntPtr hwo, out uint dwVolume);

        [DllImport("winmm.dll")]
        public static extern int waveOutSetVolume(System.IntPtr hwo, uint dwVolume);

        private readonly MediatorGUI mMediator;

        public bool ShowLockerTimeSetting { get; private set; }

        private uint mCurrentVolume;

        public OptionsWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            // Set before DataContext and never changed afterwards, because this property raises no
            // change notification. The RFID time row appears only on Locker hardware.
            ShowLockerTimeSetting = mMediator.HardwareType == DeviceHardwareTypes.Locker;

            InitializeComponent();
            DataContext = this;

            waveOutGetVolume(System.IntPtr.Zero, out mCurrentVolume);
            // The low 16 bits hold the left channel and the high 16 bits the right, and only the
            // left is read. For example, 0x8000 (32768) divided by 6553.5 gives a slider value of
            // 5.0, and 65535 gives 10.
            ushort CalcVol = (ushort)(mCurrentVolume & 0x0000ffff);
            VolumeSlider.Value = CalcVol / (6553.5);
        }

        public int RfidTimeSecs {
            // Integer division truncates, so 6500 ms shows as 6.
            get { return mMediator.LockerReadTimeMSecs/1000; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnRfidTimeMinusButtonClick(object sender, RoutedEventArgs e)
        {
            // A 1000 ms step moves the displayed seconds by exactly one. The notification
            // refreshes the binding because the getter reads the mediator each time.
            mMediator.LockerReadTimeMSecs -= 1000;
            OnPropertyChanged("RfidTimeSecs");
        }

        private void OnRfidTimePlusButtonClick(object sender, RoutedEventArgs e)
        {
            mMediator.LockerReadTimeMSecs += 1000;
            OnPropertyChanged("RfidTimeSecs");
        }

        private void OnRfidRestoreDefaultsClick(object sender, RoutedEventArgs e)
        {
            // 6000 ms displays as 6 seconds.
            mMediator.LockerReadTimeMSecs = 6000;
            OnPropertyChanged("RfidTimeSecs");
        }

        private void OnPlaySoundClick(object sender, RoutedEventArgs e)
        {
            mMediator.PlaySound(SoundFiles.UsbConnected);
        }

        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            // Hidden rather than closed, so the same instance can be shown again.
            Visibility = Visibility.Hidden;
        }

        private void OnVolumeSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The reverse scaling uses 6553 rather than 6553.5, so slider 5 gives 32765 (0x7FFD)
            // and slider 10 gives 65530.
            double CalcVol = (6553 * VolumeSlider.Value);
            // Copies the same level into both channels: for example, 0x7FFD becomes 0x7FFD7FFD.
            uint NewVolumeAllChannels = ((uint)CalcVol & 0x0000ffff) | ((uint)CalcVol << 16);
            waveOutSetVolume(System.IntPtr.Zero, NewVolumeAllChannels);
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press on the window counts as activity and postpones automatic logoff.
            LogoutMonitor.ResetAutoLogoffTimer();
        }
    }
}
