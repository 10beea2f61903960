using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   /// <summary>
   /// Encapsulates the definition of a feature.
   /// </summary>
   [Serializable]
   public class FeatureDefinition : ElementDefinition
   {
      /// <summary>
      /// A property that stores the type of feature which could be a <see cref="DataItem"/>, 
      /// a <see cref="MessageTransaction">Transaction</see> or a <see cref="Event"/>.
      /// </summary>
      [ConfigXMLField("instanceType")]
      public string InstanceType { get; set; }
   }
}
