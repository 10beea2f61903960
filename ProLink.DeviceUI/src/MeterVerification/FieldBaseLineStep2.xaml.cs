namespace ProLink.DeviceUI.MeterVerification
{
    using System.Windows;
    using System.Windows.Controls;
    using Unity;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;

    /// <summary>
    /// Interaction logic for FieldBaseLineStep2.xaml
    /// </summary>
    public partial class FieldBaseLineStep2 : UserControl
    {
        IResourceProvider _stringProvider;
        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep2 class.
        /// </summary>
        public FieldBaseLineStep2()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep2 class.
        /// </summary>
        /// <param name="unityContainer">unityContainer</param>
        /// <param name="device">Client device</param>
        /// <param name="deviceData">MV Device data</param>
        /// <param name="context">Device context</param>
        public FieldBaseLineStep2(IUnityContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context)
        {
            InitializeComponent();

            // With a null container, no provider is resolved and ApplyLabel below throws on the
            // first GetString.
            if (unityContainer != null)
            {
              _stringProvider = unityContainer.Resolve<IResourceProvider>();
            }

            this.Loaded += new RoutedEventHandler(FieldBaseLineStep2_Loaded);
            ApplyLabel();
        }

        void FieldBaseLineStep2_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void ApplyLabel()
        {
          
            // Setting text does not change visibility. SMVNotSupportedInDevice stays hidden as the
            // markup declares it.
            SMVEnabledInDevice.Text = _stringProvider.GetString("SMVEnabledInDevice");
            SMVEnabledInDevice5700.Text = _stringProvider.GetString("5700SMVEnabledInDevice");
            // This overwrites the markup text, whose localization key matches the 5700 block
            // rather than this one.
            SMVNotSupportedInDevice.Text = _stringProvider.GetString("SMVNotSupportedInDevice");
        }

        private void Dumm2btnNext_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Dummy2btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
