/*
 * Wizard page reached after step 3. The wizard wires its btnNext to open the meter baseline run
 * and its btnCancel to close the window.
 */
namespace ProLink.DeviceUI.MeterVerification
{
    using System.Windows;
    using System.Windows.Controls;
   
    using Unity;
    using ProLink.Core;

    /// <summary>
    /// Interaction logic for FieldBaselineZeroCalibration.xaml
    /// </summary>
    public partial class FieldBaselineZeroCalibration : UserControl
    {
        public FieldBaselineZeroCalibration()
        {
            // Creates btnNext and btnCancel from the XAML, which the wizard needs before it
            // attaches handlers.
            InitializeComponent();
        }
      
        public IUnityContainer Container { get; set; }
    }
}
