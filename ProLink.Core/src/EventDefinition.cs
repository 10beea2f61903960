/*
 * Declares an empty definition type that inherits all data item definition behavior.
 */
using System;
using ProLink.Core.Util;

namespace ProLink.Core
{
   [Serializable]
   public class EventDefinition: DataItemDefinition
   {
   }
}
