/*
 * Unit data item definition setting TypeOf to TotalizerUnitDataItem; UpdateOnWrite is inherited as
 * true.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class TotalizerUnitDataItemDefinition : UnitDataItemDefinition
    {
        public TotalizerUnitDataItemDefinition()
        {
            TypeOf = "TotalizerUnitDataItem";
        }
    }
}
