using System;

namespace ProLink.Core
{
   /// <summary>
   /// Data Item that represents a Unit as defined in the data definition xml.
   /// </summary>
   [Serializable]
   public class UnitDataItemDefinition : EnumDataItemDefinition
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="UnitDataItemDefinition"/> class.
      /// </summary>
      public UnitDataItemDefinition()
      {
         // Unit items default to updating their register on every edit. This overrides the false
         // set by DataItemDefinition, and an XML attribute can still change it.
         this.UpdateOnWrite = true;
      }
   }
}
