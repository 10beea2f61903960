/*
 * Enum data item definition subtype whose constructor adds nothing to the base defaults.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class ScreenLabelDataItem : EnumDataItemDefinition
   {
      public ScreenLabelDataItem() {

      }
   }
}
