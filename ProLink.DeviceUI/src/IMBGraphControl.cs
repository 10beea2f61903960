using System.Runtime.InteropServices;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Exposed to COM so that a graph control hosted outside .NET can receive the item values.
    /// </summary>
    [ComVisible(true)]
    public interface IMBGraphControl
    {
        /// <summary>
        /// Data model for graph
        /// </summary>
        void Update(ItemValueResultCollection nddaDataItemCollection);
    }
}
