/*
 * Sets UpdateOnWrite to true for this NDDADataItemDefinition subtype at construction.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class UnitDataItem : NDDADataItemDefinition
    {
        public UnitDataItem(){
            UpdateOnWrite = true;
        }
    }
}
