/*
 * A keyed collection of selection entries that are looked up by Name. Adding a second item with an
 * existing Name throws.
 */
using System.Collections.ObjectModel;

namespace Connection.ConnectionViews.ConnectionModels
{
    public class SelectionModelCollection : KeyedCollection<string, SelectionModel>
    {
        #region Overrides of KeyedCollection<string,SelectionModel>

        /// <summary>
        /// The Name read when an item is added becomes its lookup key.
        /// </summary>
        protected override string GetKeyForItem(SelectionModel item)
        {
            return item.Name;
        }
        #endregion
    }
}
