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
    public class ProLinkStaticTextBlock : TextBlock
    {
        public ControlDefinition Definition { get; set; }

        public IDeviceContext Context { get; set; }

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
