using System;
using ProLink.Core.Util;

namespace ProLink.Core
{
   /// <summary>
   /// Encapsulates the definition of an instance of event subscription.
   /// </summary>
   [Serializable]
   public class EventSubscriptionDefinition : DataItemDefinition
   {}
}
