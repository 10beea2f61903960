using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    /// <summary>
    /// A text block whose text is the localized string of Definition.Label (a label already
    /// localized, or one the resource provider does not know, shows as it is).
    /// </summary>
    public class ProLinkStaticTextBlock : TextBlock, IProLinkControl
    {
        public ControlDefinition Definition { get; set; }

        public IDeviceContext Context { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public bool HideorShowVisibility { get; set; }

        public bool Enabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            if (Definition == null)
                return;
            SetLabelText(Context != null && Context.ResourceProvider != null
                ? Context.ResourceProvider.GetString(Definition.Label)
                : Definition.Label);
        }

        public void SetLabelText(string text)
        {
            Text = text;
        }
    }
}
