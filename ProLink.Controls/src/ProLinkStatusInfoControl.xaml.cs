/*
 * A user control that exposes a connection image and a status text as dependency properties, so
 * its XAML and callers can bind to them.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkStatusInfoControl.xaml
    /// </summary>
    public partial class ProLinkStatusInfoControl : UserControl 
    {
        /// <summary>
        /// The default is null, so no image shows until one is set.
        /// </summary>
        public static readonly DependencyProperty ConnectionImagePathProperty =
            DependencyProperty.Register("ConnectionImagePath", typeof (ImageSource), typeof (ProLinkStatusInfoControl), new UIPropertyMetadata(null));

        /// <summary>
        /// The default is an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty ConnectionStatusProperty =
            DependencyProperty.Register("ConnectionStatus", typeof (string), typeof (ProLinkStatusInfoControl), new UIPropertyMetadata(""));

        public ProLinkStatusInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only call GetValue and SetValue; bindings and styles set the value on the
        /// dependency property directly, without going through these accessors.
        /// </summary>
        public ImageSource ConnectionImagePath
        {
            get { return (ImageSource) GetValue(ConnectionImagePathProperty); }
            set { SetValue(ConnectionImagePathProperty, value); }
        }

        public string ConnectionStatus
        {
            get { return (string) GetValue(ConnectionStatusProperty); }
            set { SetValue(ConnectionStatusProperty, value); }
        }
    }
}
