using ProLink.Controls;
using ProLink.Controls.Messages;
using ProLink.Controls.ViewModel;
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Views
{
    [PropertyChanged.AddINotifyPropertyChangedInterface]

    public partial class DeviceTreeView : ContentView
    {
        public DeviceTreeView()
        {
            // Loads the XAML; no BindingContext is set here, so bindings use the parent's.
            InitializeComponent();
        }

    }
}
