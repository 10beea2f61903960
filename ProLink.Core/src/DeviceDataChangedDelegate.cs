using System;

namespace ProLink.Core
{
    /// <summary>
    /// Delegate to definition of events triggered by a DeviceDataChanged events.
    /// </summary>
    /// <param name="collection"></param>
    public delegate void DeviceDataChangedDelegate(ItemValueResultCollection collection);
}
