/*
 * Data item definition subtype whose empty constructor keeps the base defaults.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class SpecialLabelDataItemDefinition : DataItemDefinition
   {
      public SpecialLabelDataItemDefinition() {

      }
   }
}
