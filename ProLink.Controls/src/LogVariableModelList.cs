/*
 * Keyed by each variable's Name, so adding a duplicate Name throws ArgumentException, and lookups
 * use that Name.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    public class LogVariableModelList : KeyedCollection<string, LogVariableModel>
    {
        protected override string GetKeyForItem(LogVariableModel item)
        {
            return item.Name;
        }
    }
}
