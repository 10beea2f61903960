namespace ProLink.DeviceUI
{
    using ProLink.Core.Client;

    /// <summary>
    /// Interface contains methods to create bindable data item.
    /// </summary>
    public interface IMVBindableWidget
    {
        /// <summary>
        /// Create bindable data item
        /// </summary>
        /// <param name="ItemName">Name of the item.</param>
        /// <returns>Returns the bindable data</returns>
        DataItem CreateBindableDataItem(string ItemName);      
    }
}
