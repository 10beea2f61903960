/*
 * Sets up a popup page from its compiled XAML with the title "License", and dismisses the popup
 * when the close handler runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensePage : ProLink.Controls.ProLinkPopupPage
    {
        public LicensePage()
        {
            // Builds the controls declared in the page's XAML, so it must run before any code uses
            // them.
            InitializeComponent();
            Title = "License";
        }

        public void OnCloseBtnClicked(object sender, EventArgs e)
        {
            ClosePopUp();
        }
    }
}
