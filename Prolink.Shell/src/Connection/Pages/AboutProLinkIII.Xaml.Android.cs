/*
 * Builds the About page body once the XAML has loaded. Phones get an AboutPhoneView. Every other
 * idiom, such as tablet or desktop, gets an AboutTabView.
 */
using ProLink.Extensions;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages
{
    public partial class AboutProLinkIII : ContentPage
    {
        public AboutProLinkIII()
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                mainStackLayout.Children.Add(new AboutPhoneView());
            }
            else
            {
                mainStackLayout.Children.Add(new AboutTabView());
            }
        }
    }
}
