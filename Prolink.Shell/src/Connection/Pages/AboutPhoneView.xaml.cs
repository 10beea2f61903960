/*
 * Code-behind for a XAML view, compiled at build time, that only builds its markup-defined UI.
 */
using ProLink.Infrastructure.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPhoneView
    {
        public AboutPhoneView()
        {
            // Builds the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }

    }
}
