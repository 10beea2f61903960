/*
 * Sets TypeOf to PrimaryvariableunitDataItem; as a plain data item definition, UpdateOnWrite stays
 * false.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class PrimaryvariableunitDataItemDefinition : DataItemDefinition
   {
      #region Public constructors
      public PrimaryvariableunitDataItemDefinition()
      {
         this.TypeOf = "PrimaryvariableunitDataItem";
      }
      #endregion
   }
}
