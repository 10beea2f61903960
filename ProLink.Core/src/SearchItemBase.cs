/*
 * Base type for dynamic search items: holds a name, two labels and a device, and builds a
 * SearchItem from them.
 */
using NLog;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// Dynamic search item must be derived from this base class
    /// </summary>
    public class SearchItemBase:ISearchDynamicItem 

    {
        #region Variable Definition

        public readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        public string Name { get; set; }
        public string DataItemLabel { get; set; }
        public string WidgetLabel { get; set; }
        public ClientNDDADevice device {get;set;}

        /// <summary>
        /// Copies only the two labels; Name and device are not carried into the result, so a
        /// derived class that needs them must override this.
        /// </summary>
        public virtual SearchItem GetSearchItem()
        {

            SearchItem item = new SearchItem
            {
                DataItemLabel = DataItemLabel,
                WidgetLabel = WidgetLabel,
            };

            return item;
        }
    }
}
