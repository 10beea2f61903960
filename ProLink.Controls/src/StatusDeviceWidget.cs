namespace ProLink.Controls
{
    using ProLink.Core.UI;

    /// <summary>
    /// The device widget of a status screen (status groups rather than alert groups): AlertDetailedView shows
    /// an alert of such a widget without its action buttons. No screen of the code base creates one yet.
    /// </summary>
    public class StatusDeviceWidget : DeviceWidget
    {
        public StatusDeviceWidget(IDeviceContext context)
            : base(context)
        {
        }
    }
}
