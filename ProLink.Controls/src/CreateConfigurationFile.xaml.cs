/*
 * Builds a small window whose name label and OK button text come from the shared string provider;
 * the OK button only closes the window.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for CreateConfigurationFile.xaml
    /// </summary>
    public partial class CreateConfigurationFile : Window
    {
        public CreateConfigurationFile()
        {
            InitializeComponent();

            // Labels are set after InitializeComponent because TblkName and BtnOk exist only once
            // the XAML has loaded.
            ApplyLabels();
        }
        private void ApplyLabels()
        {
            TblkName.Text = DeviceIdentity.stringProvider.GetString("Name");
            BtnOk.Content = DeviceIdentity.stringProvider.GetString("ok");            
        }

                
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();         
        }
    }
}
