/*
 * Bundles a UI control with its definition and the device widget it belongs to. The constructor
 * stores the three references as given, and all of them stay settable.
 */
using ProLink.Core.UI;

namespace ProLink.Core.Client
{
    public class IncludeIfControlDefinition
    {
        public IProLinkControl ProLinkControl { get; set; }

        public ControlDefinition ControlDefinition { get; set; }

        public IDeviceWidget _DeviceWidget { get; set; }

        public IncludeIfControlDefinition(IProLinkControl PControl, ControlDefinition Definition, IDeviceWidget DeviceWidget)
        {
            this.ProLinkControl = PControl;
            this.ControlDefinition = Definition;
            this._DeviceWidget = DeviceWidget;
        }
    }
}
