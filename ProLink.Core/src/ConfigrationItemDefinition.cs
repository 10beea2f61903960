/*
 * Extends NDDADataItemDefinition with one dataItemName attribute, which defaults to an empty
 * string.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class ConfigrationItemDefinition : NDDADataItemDefinition
    {
        #region Attributes

        private string _dataItemName = string.Empty;

        [ConfigXMLField("dataItemName")]
        public string DataItemName
        {
            get { return _dataItemName; }
            set { _dataItemName = value; }
        }

        #endregion
    }
}
