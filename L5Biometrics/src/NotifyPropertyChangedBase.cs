using System.ComponentModel;

namespace L5_Biometrics
{
    /// <summary>
    /// Base of the biometric view models: raises PropertyChanged for the bound windows.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
