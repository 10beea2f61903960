namespace ProLink.DeviceUI.MeterVerification
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FieldBaseLineStep4.xaml
    /// </summary>
    public partial class FieldBaseLineStep4 : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the FieldBaseLineStep4 class.
        /// </summary>
        public FieldBaseLineStep4()
        {
            // Only the markup is loaded, and its grid has no children.
            InitializeComponent();
        }
    }
}
