using System;

namespace ProLink.Core
{
   /// <summary>
   /// Used to define a data item capable of storing special <see cref="EnumItemDefinition">enumerated</see> value.
   /// </summary>
   [Serializable]
   public class SpecialEnumDataItemDefinition : NDDADataItemDefinition
   {
      /// <summary>
      /// Adds no members, so behaviour is that of NDDADataItemDefinition. Only the type
      /// distinguishes it.
      /// </summary>
      public SpecialEnumDataItemDefinition() {

      }
   }
}
