using ProLink.Core.Client;

namespace ProLink.Core
{
    /// <summary>
    /// Whether a search covers only the active device or all devices.
    /// </summary>
    public enum SearchType
    {
        SearchActiveDevice = 0,
        SearchAllDevices = 1,
        // The names of the search options menu: the device focused last, or every connected device.
        RecentFocusedDevice = SearchActiveDevice,
        ConnectedDevice = SearchAllDevices
    }

    /// <summary>
    /// Defines an item that can be found by a search over device data items.
    /// </summary>
    public interface ISearchDynamicItem
    {
        string Name
        {
            get;
            set;
        }

        string DataItemLabel
        {
            get;
            set;
        }

        string WidgetLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Lower case member name; implementers must match it as written.
        /// </summary>
        ClientNDDADevice device
        {
            get;
            set;
        }

        SearchItem GetSearchItem();
    }
}
