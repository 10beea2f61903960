/*
 * Holds the data item, widget and device labels of a search result.
 */
namespace ProLink
{
    public class SearchItem
    {
        public string DataItemLabel { get; set; }

        public string WidgetLabel { get; set; }

        public string DeviceLabel { get; set; }

        public SearchItem()
        {
        }
    }
}
