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
    /// Interaction logic for FieldBaseLineStep3.xaml
    /// </summary>
    public partial class FieldBaseLineStep3 : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep3 class.
        /// </summary>
        public FieldBaseLineStep3()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep3 class.
        /// </summary>
        /// <param name="unityContainer">unityContainer</param>
        /// <param name="device">Client device</param>
        /// <param name="deviceData">MV Device data</param>
        /// <param name="context">Device context</param>
        public FieldBaseLineStep3(IUnityContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context)
        {
            // None of the arguments are stored. All text on this page comes from the markup's
            // localization keys.
            InitializeComponent();
        }
    }
}
