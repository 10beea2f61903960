using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ProLink.Controls
{
    /// <summary>
    /// Shows the formatted value of its data item (ProLinkDataControl.Text). IsHot tells whether the
    /// item holds a value not yet written to the device.
    /// </summary>
    public class TextControl : ProLinkDataControl
    {
        public TextControl()
        {
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            _Unit = new TextBlock();
            _Unit.SetBinding(TextBlock.TextProperty, new Binding("UnitText") { Source = this });
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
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
    }
}
