/*
 * Exposes the data item's user value as the text property IPText, which raises a change
 * notification each time it is set.
 */
using ProLink.Core.Client;

namespace ProLink.Controls
{
    public class IPAddressViewmodel: ProLinkDataControl
    {
        private string _IPText;
        public string IPText
        {
            get { return _IPText; }
            set
            {
                _IPText = value;
                OnPropertyChanged("IPText");
            }
        }

        public IPAddressViewmodel()
        {
            IPText=this.DataItem.UserValue.ToString();

        }
    }
}
