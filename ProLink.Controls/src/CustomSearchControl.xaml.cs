/*
 * Sets its own instance as DataContext, so the markup's bindings resolve against this control's
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for CustomSearchControl.xaml
    /// </summary>
    public partial class CustomSearchControl : UserControl
    {
        public CustomSearchControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
