/*
 * Stores alert actions so they can be looked up by their Name.
 */
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    public class AlertActionCollection : KeyedCollection<string, AlertAction>
    {
        protected override string GetKeyForItem(AlertAction item)
        {
            return item.Name;
        }
    }
}
