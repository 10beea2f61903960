using System;

namespace ProLink.Core
{
   /// <summary>
   /// Used to define a data item capable of storing an <see cref="EnumItemDefinition">enumerated</see> value.
   /// </summary>
   [Serializable]
   public class EnumDataItemDefinition : NDDADataItemDefinition
   {
      /// <summary>
      /// Adds no fields. It marks an NDDA item whose value is one of the enumeration entries.
      /// </summary>
      public EnumDataItemDefinition()
      { 

      }
   }
}
