/*
 * Keyed by each device's Tag, so adding a second device with the same Tag throws
 * ArgumentException.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    public class LogDevieModelList : KeyedCollection<string, LogDeviceModel>
    {
        protected override string GetKeyForItem(LogDeviceModel item)
        {
            return item.Tag;
        }
    }
}
