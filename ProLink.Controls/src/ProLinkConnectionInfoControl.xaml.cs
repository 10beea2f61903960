/*
 * User control that exposes one bindable string, ConnectionStatus, so XAML can bind a connection
 * status to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkConnectioInfoControl.xaml
    /// </summary>
    public partial class ProLinkConnectionInfoControl : UserControl
    {
        /// <summary>
        /// Registered once per type, with a default of "" rather than null.
        /// </summary>
        public static readonly DependencyProperty ConnectionStatusProperty = DependencyProperty.Register("ConnectionStatus", typeof(string), typeof(ProLinkConnectionInfoControl), new UIPropertyMetadata(""));

        public ProLinkConnectionInfoControl()
        {
            InitializeComponent();
        }

        public string ConnectionStatus
        {
            // The wrapper only calls GetValue and SetValue, because bindings and styles set the
            // value without going through this property.
            get { return (string)GetValue(ConnectionStatusProperty); }
            set { SetValue(ConnectionStatusProperty, value); }
        }
    }
}
