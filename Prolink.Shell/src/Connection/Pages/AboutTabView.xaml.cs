/*
 * Xamarin.Forms content view whose layout is defined in its paired XAML markup.
 */
namespace Prolink.Shell.Connection.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AboutTabView : ContentView
    {
        public AboutTabView()
        {
            // Builds the XAML-declared content; without this call the view renders empty.
            this.InitializeComponent();
        }
    }
}
