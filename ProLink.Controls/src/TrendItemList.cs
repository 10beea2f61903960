/*
 * Holds TrendItem objects that can be looked up by each item's Name as the key.
 */
using System.Collections.ObjectModel;


namespace ProLink.Controls
{
    /// <summary>
    /// Trend item list collection
    /// </summary>
    public class TrendItemList : KeyedCollection<string,TrendItem>
    {
        protected override string GetKeyForItem(TrendItem item)
        {
            // Adding a second item with an existing Name throws ArgumentException.
            return item.Name; 
        }
    }
}
