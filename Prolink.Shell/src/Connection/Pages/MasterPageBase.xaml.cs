namespace Prolink.Shell.Connection.Pages
{
    using ProLink.Core;
    using Xamarin.Forms;

    public partial class MasterPageBase : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterPageBase"/> class.
        /// </summary>
        public MasterPageBase()
        {
            // Loads the paired XAML, which defines no content; Container stays null until
            // something assigns it.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets Container.
        /// </summary>
        public IProLinkContainer Container { get; set; }
    }
}
