/*
 * Adds a bindable integer drawer width to the master-detail page, 140 unless set. Its default
 * binding mode is one-way, so values flow from a bound source to the page but not back.
 */
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Controls
{
    public class CustomMasterDetailPage : MasterDetailPage
    {
        /// <summary>
        /// Property to define the Width of the Drawer
        /// </summary>
        public static readonly BindableProperty DrawerWidthProperty =
            BindableProperty.Create(propertyName: nameof(DrawerWidth),
                returnType: typeof(int),
                declaringType: typeof(CustomMasterDetailPage),
                defaultValue: 140,
                defaultBindingMode: BindingMode.OneWay);

        public int DrawerWidth
        {
            get => (int)GetValue(DrawerWidthProperty);
            set => SetValue(DrawerWidthProperty, value);
        }
    }
}
