/*
 * Code-behind for a CustomeListView subclass whose layout comes from its XAML markup.
 */
using ProLink.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Views
{
    public partial class FetureKeyItemListView : CustomeListView
    {
        public FetureKeyItemListView()
        {
            // Builds the XAML-declared content, so it must run first.
            InitializeComponent();
        }
    }
}
