/*
 * Popup view for connecting to a simulated device. The constructor sets localized labels, then
 * creates a SimulationViewModel and makes it the DataContext. The Connect button converts the
 * chosen version, tag, feature keys and flow type into view-model values before calling Connect.
 * Cancel calls StopConnection, and Close raises CloseInLinePopupView when a handler is attached.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Infrastructure;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for SimulationView.xaml
    /// </summary>
    public partial class SimulationView : UserControl, ILocalizable, IInLinePopupView
    {
        #region Properties, Events,Fields

        /// <summary>
        /// Raised by Close_Click so the host can remove this popup; with no subscriber, Close does
        /// nothing.
        /// </summary>
        public event CloseInLinePopupViewDelegate CloseInLinePopupView;

        public SimulationViewModel SimulationViewModel { get; set; }

        private IResourceProvider _ResourceProvider;
        private IEventAggregator _eventAggregator;
        private IUnityContainer _container;
        #endregion

        #region Constructor

        /// <summary>
        /// Represents Simulation View class.
        /// </summary>
        /// <param name="unityContainer"></param>
        /// <param name="eventAggregator"></param>
        public SimulationView(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
            _container = unityContainer;
            _ResourceProvider = unityContainer.Resolve<IResourceProvider>();
            // Labels are set from resource keys before the view model exists, so they do not
            // depend on its data.
            ApplyLabels();

            SimulationViewModel = new SimulationViewModel(_container);
            this.DataContext = SimulationViewModel;

        }
        #endregion

        #region Methods

        /// <summary>
        /// To apply the lables from the resx file.
        /// </summary>
        private void ApplyLabels()
        {

            txtblkSimulate.Text = _ResourceProvider.GetString("SimulateDevice");
            txtblkDeviceType.Text = _ResourceProvider.GetString("DeviceType");
            txtblkAdvancedSetting.Text = _ResourceProvider.GetString("AdvancedSettings");
            txtblkFirmware.Text = _ResourceProvider.GetString("FirmwareRevision");
            txtTimeRemaining.Text = _ResourceProvider.GetString("TimeRemaining");
            txtblkDeviceTag.Text = _ResourceProvider.GetString("DeviceTag");
            txtblkFeatureKey.Text = _ResourceProvider.GetString("FeatureKey");
            txtblkFlowType.Text = _ResourceProvider.GetString("FlowType");
            btnConnect.Content = _ResourceProvider.GetString("Connect");
        }

        private void Connect_Click(object sender, EventArgs e)
        {
            // The version text becomes tenths: "2.5" gives 25. Convert.ToInt32 rounds half to
            // even, so "1.25" gives 12.5 and then 12. No selection gives 0, and parsing follows
            // the current culture.
            SimulationViewModel.SelectedDeviceVersion = Convert.ToInt32(Convert.ToDouble(uceVersion.SelectedItem) * 10);
            SimulationViewModel.DeviceTag = txtDeviceTag.Text;
            int intFetureCode = 0;
            // Feature codes are combined with bitwise OR: codes 1 and 4 give 5, the same code
            // twice still gives 1, and no selection gives 0.
            foreach (FeatureKeyItem item in ulvFeatureKey.SelectedItems)
            {
                intFetureCode = intFetureCode | item.Code;
            }
            SimulationViewModel.FeatureKey = intFetureCode;
            // A missing flow-type selection converts to 0.
            SimulationViewModel.SelectedFlowType = Convert.ToInt32(flowType.SelectedValue);
            SimulationViewModel.Connect();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {

            if (this.CloseInLinePopupView != null)
            {
                CloseInLinePopupView();
            }
        }

        /// <summary>
        /// ILocalizable member with an empty body; the labels are set only once, in ApplyLabels.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Stops the view model's connection without closing the popup.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SimulationViewModel.StopConnection();
        }
        #endregion
    }
}
