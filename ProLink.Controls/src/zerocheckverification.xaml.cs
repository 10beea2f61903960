/*
 * Hosts the zero-check view as an IProLinkControl. The host sets Definition and Context first,
 * then calls Initialize, which builds a DeviceWidget bound to that context and its device. The
 * calibrate button then passes control to the zero calibration use case through that widget and
 * closes the view.
 */
using ProLink.Core;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ZeroCheckVerification.xaml
    /// </summary>
    public partial class ZeroCheckVerification : UserControl, IProLinkControl
    {
        public ZeroCheckVerification()
        {
            InitializeComponent();
        }

        private void btnCheckZero_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCalibrateZero_Click(object sender, RoutedEventArgs e)
        {
            var usecase = Context.Device.DeviceConfiguration.GetWidgetDefinition("ZeroCalibrationPropertyGridWidget");
            // DeviceWidget is assigned only in Initialize, so that call must come before this
            // button is clicked.
            DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCalibrationPropertyGridWidget");
            Close();
        }

        private void btno_Click(object sender, RoutedEventArgs e)
        {

        }

        #region IProLinkControl Members

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// The view holds no data items or handlers of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public void Initialize()
        {
            // Context must already be set, because both the DeviceWidget constructor and
            // Context.Device below read it.
            DeviceWidget = new DeviceWidget(this.Context);
            // The "as" cast leaves the widget's Definition null when the control definition is not
            // a WidgetDefinition.
            DeviceWidget.Definition = Definition as WidgetDefinition;
            DeviceWidget.Device = Context.Device;
        }

        #endregion

        #region IProLinkControl Members

        public void Close()
        {

        }

        #endregion
    }
}
