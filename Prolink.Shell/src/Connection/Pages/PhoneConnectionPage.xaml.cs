/*
 * Builds the tab header template for the phone connection page in code. Each header is a stack
 * holding a label bound to HeaderText and a 2-unit white line that is visible only when IsSelected
 * is true. Colors come from FindStaticResource, which looks in the page's resources and then in
 * the application's.
 */
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Pages
{
    public partial class PhoneConnectionPage : ConnectionPageBase
    {
        private DataTemplate CreateTabHeaderTemplate()
        {
            // The factory runs once per tab, so its bindings resolve against that tab's own item.
            return new DataTemplate(() =>
            {
                var tabStackLayout = new StackLayout
                {
                    StyleId = "TabStackLayout",
                    BackgroundColor = (Color)FindStaticResource("LabelColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var tabItemName = new Label
                {
                    StyleId = "tabItemName",
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                // Set as a dynamic resource, so the font size follows later changes to the
                // "LabelFontSize" resource.
                tabItemName.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
                tabItemName.SetBinding(Label.TextProperty, "HeaderText");
                tabStackLayout.Children.Add(tabItemName);

                var selectionIndicator = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 1),
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // The whole indicator stack is hidden when the tab is not selected, so only the
                // selected tab shows the underline.
                selectionIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

                var selectionLine = new BoxView
                {
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Color = (Color)FindStaticResource("WhiteColor")
                };
                selectionIndicator.Children.Add(selectionLine);
                tabStackLayout.Children.Add(selectionIndicator);

                return tabStackLayout;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page-level resources take priority; a key found in neither dictionary fails in the
            // application-level indexer.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
