/*
 * Xamarin.Forms resource dictionary whose constructor loads its resources from the paired XAML.
 */
namespace ProLink.DeviceUI
{
    public partial class ProLinkDeviceDictionary : Xamarin.Forms.ResourceDictionary
    {
        public ProLinkDeviceDictionary()
        {
            // Without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
