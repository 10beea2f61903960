/*
 * Last page of the field baseline wizard, reached from the run-meter-verification page. The wizard
 * hooks only its btnCancel, which closes the window.
 */
namespace ProLink.DeviceUI.MeterVerification
{
    using System.Windows;
    using System.Windows.Controls;
    using Unity;

    using ProLink.Core;
    using ProLink.DataEntityLibrary;
    using ProLink.UI;

    /// <summary>
    /// FieldBaselineReportPage
    /// </summary>
    public partial class FieldBaselineReportPage : UserControl
    {
        public IUnityContainer Container { get; set; }

        public FieldBaselineReportPage()
        {
            // Creates btnCancel from the XAML, so this must run before the wizard attaches its
            // handler.
            InitializeComponent();
        }
    }
}
