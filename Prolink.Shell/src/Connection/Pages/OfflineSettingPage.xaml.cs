/*
 * A popup page whose layout comes entirely from its XAML markup, built when the page is
 * constructed.
 */
using AlertPopup;
using Xamarin.Forms.Xaml;
using ProLink.Controls;
using ProLink.Core;

namespace Prolink.Shell.Connection.Pages
{
    public partial class OfflineSettingPage : ProLinkPopupPage
    {
        public OfflineSettingPage(IProLinkContainer container) 
        {
            // Builds the controls declared in XAML, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
