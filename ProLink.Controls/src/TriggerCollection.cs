/*
 * Holds triggers keyed by Name. Adding a second trigger with an existing name throws
 * ArgumentException.
 */
using System.Collections.ObjectModel;
using NLog;

namespace ProLink.Controls
{
    public class TriggerCollection : KeyedCollection<string, Trigger>
    {

        protected override string GetKeyForItem(Trigger item)
        {
            return item.Name;
        }

    }
}
