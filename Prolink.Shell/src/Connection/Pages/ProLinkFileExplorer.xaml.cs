/*
 * Keeps the page's toolbar in step with the file explorer view model's home-icon flag. On
 * appearing, the page takes the view model from its binding context, subscribes to its property
 * changes and syncs the toolbar once. Each later change of IsHomeIconVisible runs that sync again.
 * Back presses go first to the embedded explorer view.
 */
using System;
using System.ComponentModel;
using AlertPopup.Contracts;
using ProLink.Controls.Pages;
using ProLink.FileExplorer.VM;
using ProLink.FileExplorer.Views;
using Prolink.Shell.Connection.Controls;
using Prolink.Shell.Connection.VM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProLinkFileExplorer : CustomPage
    {
        FileExplorerViewModel FVM;
        public ProLinkFileExplorer()
        {
            InitializeComponent();
            ProlinkFileExplorerView.BindingContextChanged += ProlinkFileExplorerView_BindingContextChanged;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The binding context must already be a FileExplorerViewModel here; otherwise FVM is
            // null when it is used on the next line.
            FVM = BindingContext as FileExplorerViewModel;
            // Detaching before attaching leaves exactly one handler when the page appears more
            // than once, so each flag change triggers a single toolbar sync.
            FVM.PropertyChanged -= FVM_PropertyChanged;
            FVM.PropertyChanged += FVM_PropertyChanged;
            AddClearToolbarItem();
        }

        private void ProlinkFileExplorerView_BindingContextChanged(object sender, EventArgs e)
        {

        }

        protected override bool OnBackButtonPressed()
        {
            // The explorer view gets the first chance; when it reports the press as handled, the
            // page stops here.
            if (ProlinkFileExplorerView.OnBackButtonPressed())
                return true;
            
            return base.OnBackButtonPressed();
        }

        private void AddClearToolbarItem()
        {
            // The count checks make repeated calls harmless: the toolbar is cleared only when it
            // holds items, and the home item is added only when the toolbar is empty, so it is
            // never duplicated.
            if (!FVM.IsHomeIconVisible && ToolbarItems.Count > 0)
            {
                ToolbarItems.Clear();
                var parentPage = this.Parent as ExtendedTabbedPage;
                if (parentPage != null)
                    parentPage.UseOriginalImage = false;
                else
                    this.UseOriginalImage = false;
            }
            else if (FVM.IsHomeIconVisible && ToolbarItems.Count == 0)
            {
                var HomeItem = new ToolbarItem()
                {
                    IconImageSource = "HomeImageBottomSide.png",
                    Command = FVM.HomeClickCommand
                };
                ToolbarItems.Add(HomeItem);
                // When the page is hosted in an ExtendedTabbedPage, the image flag is set on that
                // host; otherwise it is set on this page.
                var parentPage = this.Parent as ExtendedTabbedPage;
                if (parentPage != null)
                    parentPage.UseOriginalImage = true;
                else
                    this.UseOriginalImage = true;
            }
        }
        private void FVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property affects the toolbar, so other changes are ignored.
            if (e.PropertyName == "IsHomeIconVisible")
            {
                AddClearToolbarItem();
            }
        }
    }
}
