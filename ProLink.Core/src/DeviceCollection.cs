/*
 * Holds devices in a keyed collection that looks each one up by its DeviceID.
 */
#region Using
using System.Collections.ObjectModel;
#endregion

namespace ProLink.Core
{
    public class DeviceCollection : KeyedCollection<string, IDevice>
    {
        protected override string GetKeyForItem(IDevice device)
        {
            return device.DeviceID;
        }
    }
}
