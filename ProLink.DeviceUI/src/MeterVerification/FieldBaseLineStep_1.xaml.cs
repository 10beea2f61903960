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
    /// Interaction logic for FieldBaseLineStep_1.xaml
    /// </summary>
    public partial class FieldBaseLineStep_1 : UserControl
    {
        IResourceProvider _stringProvider;

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep_1 class.
        /// </summary>
        public FieldBaseLineStep_1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep_1 class.
        /// </summary>
        /// <param name="unityContainer">unityContainer</param>
        /// <param name="device">Client device</param>
        /// <param name="deviceData">MV Device data</param>
        /// <param name="context">Device context</param>
        public FieldBaseLineStep_1(IUnityContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context)
        {
            InitializeComponent();

            // ApplyLabel reads the provider without a check, so a null container throws there.
            if (unityContainer != null)
            {
                _stringProvider = unityContainer.Resolve<IResourceProvider>();
            }

            ApplyLabel();
        }

        /// <summary>
        /// Applies label to the controls.
        /// </summary>
        private void ApplyLabel()
        {
            // The wizard collapses and shows the requirements and orientation blocks by name.
            // Renaming either control breaks NextStep1_Click.
            orientation.Text = _stringProvider.GetString("OrientationSmartMeterVerificationFieldBaseline");
            requirements.Text = _stringProvider.GetString("RequirementsSmartMeterVerificationFieldBaseline");

     
        }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public IUnityContainer Container { get; set; }
    }
}
