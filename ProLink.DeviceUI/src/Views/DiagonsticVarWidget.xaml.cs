/*
 * WPF code-behind for a user control; its only work is loading the XAML-defined layout when the
 * control is created.
 */
using Microsoft.Practices.Composite.Regions;
using Unity;
using System.Windows.Controls;
using ProLink.Infrastructure;
using ProLink.Core;
namespace ProLink.DeviceUI.Views
{
    /// <summary>
    /// Interaction logic for DiagonsticVarWidget.xaml
    /// </summary>
    public partial class DiagonsticVarWidget : UserControl
    {
        public DiagonsticVarWidget()
        {
            // Builds the visual tree from the XAML, so named elements are null before this call.
            InitializeComponent();
        }
    }
}
