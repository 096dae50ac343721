using System.Linq;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// The charger's batteries (MediatorChargerStatusUpdate) and the charger power-down.
    /// </summary>
    public partial class BatteriesWindow : Window
    {
        /// <summary>
        /// Seconds the charger waits before cutting power, so the box can finish shutting down.
        /// </summary>
        private const int PowerDownDelaySeconds = 30;

        private readonly MediatorGUI mMediator;

        public BatteriesWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerStatusUpdate>().Subscribe(OnChargerStatus, ThreadOption.UIThread, true);
            Closed += (s, e) => mMediator.BoxEventAggregator.GetEvent<MediatorChargerStatusUpdate>().Unsubscribe(OnChargerStatus);
            if (mMediator.Charger != null)
            {
                BatteryList.ItemsSource = mMediator.Charger.BatteryDisplayCollectionLeft.Concat(mMediator.Charger.BatteryDisplayCollectionRight).ToList();
            }
        }

        private void OnChargerStatus(ChargerStatus status)
        {
            BatteryList.ItemsSource = status.BatteryStatuses;
        }

        private void OnPowerDownClick(object sender, RoutedEventArgs e)
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorChargerPowerDown>().Publish(PowerDownDelaySeconds);
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
