/*
 * Type converter that reports standard values as supported yet supplies an empty list, so anything
 * asking it for standard values gets zero entries.
 */
using System;
using System.ComponentModel;

namespace ProLink.Core
{
   [Serializable]
   public class EnumUnitDataItemConverter : TypeConverter
   {
      public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
      {
         return true;
      }

      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
         return new StandardValuesCollection(new object[] { });
      }

   }
}
