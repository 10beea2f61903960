using System.Windows.Controls;
using System.Windows.Data;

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
            Content = text;
        }

        public bool IsHot
        {
            get { return DataItem != null && DataItem.IsHot; }
        }
    }
}
