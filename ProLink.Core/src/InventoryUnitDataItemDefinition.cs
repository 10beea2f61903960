/*
 * Unit data item definition setting TypeOf to InventoryUnitDataItem; UpdateOnWrite is inherited as
 * true.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class InventoryUnitDataItemDefinition : UnitDataItemDefinition
    {
        public InventoryUnitDataItemDefinition()
        {
            TypeOf = "InventoryUnitDataItem";
        }
    }
}
