/*
 * Sets TypeOf to CurveTempConcUnitDataItem; the unit base turns UpdateOnWrite on.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class CurveTempConcUnitDefinition : UnitDataItemDefinition
   {
      public CurveTempConcUnitDefinition() {
         this.TypeOf = "CurveTempConcUnitDataItem";
      }
   }
}
