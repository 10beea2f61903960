/*
 * Code-behind for a XAML page derived from MasterPageBase; its markup is compiled at build time
 * and loaded in the constructor.
 */
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterPage : MasterPageBase {
		public MasterPage ()
		{
			InitializeComponent ();
		}
	}
}
