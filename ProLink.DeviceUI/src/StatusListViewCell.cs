/*
 * Builds a horizontal list row with a 20 by 20 image and 12-point text, bound one-way to the bound
 * item's ImageSource and ErrorLabel properties.
 */
using ProLink.Controls.Converter;
using Xamarin.Forms;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Represents the an alert or alarm item for the user.
    /// </summary>
    public class StatusListViewCell : ViewCell
    {
        public StatusListViewCell()
        {
            Image image = new Image() { WidthRequest = 20, HeightRequest = 20 };
            Label label = new Label() { FontSize = 12 };

            // ImageSource goes through ImageConverter before it reaches Image.Source.
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource", BindingMode.OneWay, new ImageConverter()));
            label.SetBinding(Label.TextProperty, new Binding("ErrorLabel", BindingMode.OneWay));

            View = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { image, label } };
        }
    }
}
