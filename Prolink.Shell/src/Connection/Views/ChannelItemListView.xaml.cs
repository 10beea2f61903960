/*
 * Code-behind for a list view deriving from CustomeListView, its XAML compiled at build time.
 */
using ProLink.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChannelItemListView : CustomeListView
	{
		public ChannelItemListView()
		{
			// Builds the elements declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
