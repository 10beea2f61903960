/*
 * Wizard page between the meter baseline run and the report. Its btnNext leads to the report page,
 * and its btnCancel closes the wizard.
 */
namespace ProLink.DeviceUI.MeterVerification
{
    using System.Windows;
    using System.Windows.Controls;
    using Unity;
    using ProLink.Core;

    /// <summary>
    /// Interaction logic for FieldBaselineRunMeterVerification.xaml
    /// </summary>
    public partial class FieldBaselineRunMeterVerification : UserControl
    { 
        public FieldBaselineRunMeterVerification()
        {
            InitializeComponent();
        }
      
        /// <summary>
        /// The wizard builds this page with the parameterless constructor and does not assign this
        /// property.
        /// </summary>
        public IUnityContainer Container { get; set; }
    }
}
