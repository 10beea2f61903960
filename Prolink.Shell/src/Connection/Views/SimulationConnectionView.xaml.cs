/*
 * Builds in code two Xamarin.Forms data templates for the simulation connection view. One is a
 * list cell showing a bound DisplayName. The other is a tab header showing bound HeaderText, with
 * a 2-unit underline bar that is visible while IsSelected is true. Each template property returns
 * a new DataTemplate on every read, and its factory method builds a fresh visual tree for each
 * item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ProLink.Controls;

using Prolink.Shell.Connection.Controls;
namespace Prolink.Shell.Connection.Views
{
    public partial class SimulationConnectionView : ContentView
    {
        private DataTemplate DisplayNameTemplate => new DataTemplate(LoadDisplayNameCell);

        private DataTemplate TabHeaderTemplate => new DataTemplate(LoadTabHeader);

        /// <summary>
        /// Looks in the view's own Resources first, then in the application's, and returns null
        /// when neither holds the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private object LoadDisplayNameCell()
        {
            Label label = new Label();
            StackLayout stacklayout = new StackLayout();
            ViewCell viewcell = new ViewCell();
            Xamarin.Forms.Internals.NameScope namescope = new Xamarin.Forms.Internals.NameScope();
            // The cell gets its own name scope, so "lblDisplyname" resolves separately inside each
            // cell.
            Xamarin.Forms.Internals.NameScope.SetNameScope(viewcell, namescope);
            ((Xamarin.Forms.Internals.INameScope)namescope).RegisterName("lblDisplyname", label);
            if (label.StyleId == null)
                label.StyleId = "lblDisplyname";
            stacklayout.Padding = new Thickness(15.0, 0.0, 0.0, 0.0);
            label.AutomationId = "Auto_lblDisplyname";
            label.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            label.HeightRequest = 40.0;
            label.HorizontalTextAlignment = TextAlignment.Start;
            label.SetBinding(Label.TextProperty, "DisplayName");
            // The label is shifted 10 units right on top of the 15-unit left padding, so the text
            // starts 25 units in.
            label.TranslationX = 10.0;
            label.VerticalOptions = LayoutOptions.FillAndExpand;
            label.VerticalTextAlignment = TextAlignment.Center;
            stacklayout.Children.Add(label);
            viewcell.View = stacklayout;
            return viewcell;
        }

        private object LoadTabHeader()
        {
            Label label = new Label();
            BoxView boxview = new BoxView();
            StackLayout stacklayout = new StackLayout();
            StackLayout stacklayout2 = new StackLayout();
            Xamarin.Forms.Internals.NameScope.SetNameScope(stacklayout2, new Xamarin.Forms.Internals.NameScope());
            stacklayout2.HeightRequest = 50.0;
            stacklayout2.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Both lookups must resolve to the cast type, because a null or differently typed
            // value makes the unbox throw.
            label.FontSize = (double)FindStaticResource("LabelFontSize");
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            label.SetBinding(Label.TextProperty, "HeaderText");
            label.LineBreakMode = LineBreakMode.TailTruncation;
            stacklayout2.Children.Add(label);
            // This 2-unit stack holds only the underline bar, below the header text.
            stacklayout.HeightRequest = 2.0;
            boxview.HeightRequest = 2.0;
            boxview.HorizontalOptions = LayoutOptions.FillAndExpand;
            boxview.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
            boxview.Color = (Color)FindStaticResource("LabelColor");
            stacklayout.Children.Add(boxview);
            stacklayout2.Children.Add(stacklayout);
            return stacklayout2;
        }
    }
}
