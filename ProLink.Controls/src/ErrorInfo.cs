using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// An item that failed in a transfer: its name (the list shows its localized text), the status
    /// it ended with and its label.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(string itemName, StatusCode statusCode, string itemLabel)
        {
            ItemName = itemName;
            StatusCode = statusCode;
            ItemLabel = itemLabel;
        }

        public string ItemName { get; private set; }

        public StatusCode StatusCode { get; private set; }

        public string ItemLabel { get; private set; }
    }
}
