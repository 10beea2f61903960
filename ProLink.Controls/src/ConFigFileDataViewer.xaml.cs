/*
 * Code-behind for a XAML dialog whose only handled action is its cancel button, which closes the
 * dialog without further processing.
 */
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    ///  ConFigFileDataViewer.xaml 的交互逻辑
    /// </summary>
    public partial class ConFigFileDataViewer
    {
        public ConFigFileDataViewer()
        {
           InitializeComponent();
        }

        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
