/*
 * Wizard page shown after zero calibration. Its btnNext leads to the run-meter-verification page,
 * and its btnCancel closes the window.
 */
namespace ProLink.DeviceUI.MeterVerification
{
  
    using System.Windows;
    using System.Windows.Controls;
    using Unity;
    using ProLink.Core;
    /// <summary>
    /// Interaction logic for FieldBaselineRunMeterBaseline.xaml
    /// </summary>
    public partial class FieldBaselineRunMeterBaseline : UserControl
    { 
        public FieldBaselineRunMeterBaseline()
        {
            // Must run before the wizard wires btnNext and btnCancel, because those controls are
            // created from the XAML here.
            InitializeComponent();
        }
      
        public IUnityContainer Container { get; set; }
    }
}
