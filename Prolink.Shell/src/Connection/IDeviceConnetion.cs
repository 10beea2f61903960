/*
 * A Prism pub-sub event whose subscribers receive one boolean payload.
 */
using Prism.Events;

namespace Prolink.Shell.Connection
{
    public class IDeviceConnetion : PubSubEvent<bool>
    {
    }
}
