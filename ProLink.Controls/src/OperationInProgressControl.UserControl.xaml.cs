/*
 * Shows an operation-in-progress view whose whole content is defined in its XAML; the code only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for OperationInProgressControl.xaml
    /// </summary>
    public partial class OperationInProgressControl : UserControl
    {
        public OperationInProgressControl()
        {
            InitializeComponent();
        }
    }
}
