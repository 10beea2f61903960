using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ProLink.Controls
{
    /// <summary>
    /// The entry of its data item's value, after its label (LabelText): it shows the item's formatted text (DataItem.Text) and
    /// gives the item what the user enters (DataItem.Text's setter, SetUserValue), which makes it
    /// hot. IsHot tells whether the item holds a value not yet written to the device.
    /// </summary>
    public class TextControl : ProLinkDataControl
    {
        private readonly TextBox text;

        public TextControl()
        {
            text = new TextBox();
            text.SetBinding(TextBox.TextProperty, new Binding("DataItem.Text") { Source = this });
            _Unit = new TextBlock();
            _Unit.SetBinding(TextBlock.TextProperty, new Binding("UnitText") { Source = this });
            TextBlock label = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            label.SetBinding(TextBlock.TextProperty, new Binding("LabelText") { Source = this });
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(label);
            panel.Children.Add(text);
            panel.Children.Add(_Unit);
            Content = panel;
        }

        private readonly TextBlock _Unit;

        /// <summary>
        /// Shows the unit beside the value on the given background colour ("#FFFFFF" and the like): the
        /// Pelvato pressure and density mediators mark the unit of a value not yet written this way.
        /// </summary>
        public void SetUnitBackGround(string unit, string color)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => SetUnitBackGround(unit, color));
                return;
            }
            UnitText = unit;
            _Unit.Background = (Brush)new BrushConverter().ConvertFromString(color);
        }

        public bool IsHot
        {
            get { return DataItem != null && DataItem.IsHot; }
        }

        /// <summary>Width of the value's text (the DDC screen lines its values up with it).</summary>
        public void SetTextBoxWidth(double width)
        {
            text.Width = width;
        }

        /// <summary>Margin the screens give the unit beside the value ("left,top,right,bottom").</summary>
        public Thickness UnitMargin { get; private set; }

        public void SetunitMargin(string margin)
        {
            UnitMargin = (Thickness)new ThicknessConverter().ConvertFromInvariantString(margin);
        }

        /// <summary>Whether the value's status is shown; the screens collapse it where a value has none.</summary>
        public Visibility StatusVisibility { get; private set; }

        public void SetStatusVisibility(Visibility visibility)
        {
            StatusVisibility = visibility;
        }

        /// <summary>The most characters an entry may hold (the screens limit names and codes with it).</summary>
        public int MaxLength
        {
            get { return text.MaxLength; }
            set { text.MaxLength = value; }
        }
    }
}
