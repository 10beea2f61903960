/*
 * Keeps SelectionModel items in order and lets callers look each one up by its Name.
 */
using System.Collections.ObjectModel;

namespace Prolink.Shell.Connection.Model
{
    public class SelectionModelCollection : KeyedCollection<string,SelectionModel>
    {
        protected override string GetKeyForItem(SelectionModel item)
        {
            return item.Name;
        }
    }
}
