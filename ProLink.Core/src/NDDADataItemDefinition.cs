using System;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   /// <summary>
   /// A data item for which the definition is supposed to be available in the message data definition document.
   /// </summary>
   [Serializable]
   public class NDDADataItemDefinition : DataItemDefinition
   {
      private AccessType accessType;

      /// <summary>
      /// Not read from XML here, because there is no ConfigXMLField attribute. It starts at the
      /// default value of AccessType.
      /// </summary>
      public AccessType AccessType
      {
         get
         {
            return accessType;
         }
         set
         {
            accessType = value;
         }
      }
   }
}
