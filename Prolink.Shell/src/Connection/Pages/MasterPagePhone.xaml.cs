/*
 * A MasterPageBase subclass whose layout comes from its XAML.
 */
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Pages
{
	public partial class MasterPagePhone : MasterPageBase
	{
        public MasterPagePhone()
        {
            // Builds the XAML-declared elements before the page is used.
            InitializeComponent();
        }
	}
}
