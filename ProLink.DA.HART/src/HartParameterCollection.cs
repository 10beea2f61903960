/*
 * A list of HartParameter objects looked up by exact, case-sensitive name. Find(string) wraps
 * List.Find with a name predicate and returns the first match or null. Contains(string) is true
 * exactly when that lookup finds something. Both reject null or empty names through Guard, and
 * duplicate names are allowed, with the earlier entry winning.
 */
using System.Collections.Generic;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartParameterCollection : List<HartParameter>
    {
        /// <summary>
        /// Finds the parameter based on the item name in the collection
        /// </summary>
        /// <param name="itemName">Name of the item to be found</param>
        /// <returns>HartParameter</returns>
        public HartParameter Find(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");
            return Find(delegate (HartParameter compareItem)
            {
                return (itemName == compareItem.Name);
            }
                        );
        }

        /// <summary>
        /// Checks whether the item is present in the list or not
        /// </summary>
        /// <param name="itemName">Name of the item</param>
        /// <returns>True if item is present in the list, else false</returns>
        public bool Contains(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");
            bool returnval = false;
            if (Find(itemName) != null)
            {
                returnval = true;
            }
            return returnval;
        }
    }
}
