/*
 * Looks up entries among this definition's Children, keeping only EnumItemDefinition children and
 * scanning them in order so the first match wins. Items are found by value or alternate value, by
 * name, or by value with one chosen property read back. A miss gives null, -1 or an empty string,
 * depending on the method.
 */
using System;
using ProLink.Core.Configuration;
using System.Linq;
using ProLink.Core.Util;

namespace ProLink.Core {   
   /// <summary>
   /// The class encapsulates the definition of an enumeration that has no lookup value in message structure definition.
   /// These are intended to be used as constants.
   /// </summary>
   [Serializable]
   public class EnumerationDefinition  : DataItemDefinition
   {
      private string _rememberableItem;
      /// <summary>
      /// Returns the first enumeration item value that matches the specified value.
      /// </summary>
      public EnumItemDefinition GetItemMatchingValue(object value) {
         if(value == null) {
            return null;
         }
         foreach(var item in Children.OfType<EnumItemDefinition>()) {
            // Both sides are compared as strings, ordinally and case-sensitively, so an int 3
            // matches an item whose Value is "3"; a blank AlternateValue never counts as a match.
            if(item.Value.ToString() == value.ToString()) {
               return item;
            }
            if(!string.IsNullOrWhiteSpace(item.AlternateValue) && item.AlternateValue.ToString() == value.ToString()) {
               return item;
            }
         }
         return null;
      }

      
      public int GetItemValue(string name)
      {
         if(string.IsNullOrWhiteSpace(name))
         {
            return -1;
         }

         foreach (var item in Children.OfType<EnumItemDefinition>())
         {
            if (item.Name == name)
            {
               // Only the exact strings True and False are mapped, to 1 and 0; any other Value
               // goes through Convert.ToInt32, which throws FormatException when it is not an
               // integer.
               if (item.Value == "False" || item.Value == "True") {
                  return Convert.ToInt32(Convert.ToBoolean(item.Value));
               }
               return Convert.ToInt32(item.Value);
            }
         }

         return -1;
      }

      public object GetItemValue(string name, string property)
      {
         string outval = string.Empty;
         foreach (var item in Children.OfType<EnumItemDefinition>())
         {
            // The name argument is matched against each item's Value, not its Name; an
            // unrecognised property name gives an empty string for the matched item.
            if (item.Value == name)
            {
               switch (property) {
                  case "DensitySI":
                  outval =  item.DensitySI; break;
                  case "DensityEnglish":
                  outval = item.DensityEnglish;
                  break;
                  case "Temperature":
                  outval = item.Temperature;
                  break;
                  // The key here is lowercase value, unlike the capitalised property names above.
                  case "value":
                  outval = item.Value;
                  break;
               }
               return outval;
            }
         }

         return outval;
      }
      /// <summary>
      /// Returns the first enumeration item value that matches the specified name.
      /// </summary>
      public EnumItemDefinition GetItemMatchingName(object value) {
         Guard.ArgumentNotNull(value, "value");
         foreach(var item in Children.OfType<EnumItemDefinition>()) {
            if(item.Name == value.ToString()) {
               return item;
            }
         }
         return null;
      }

      [ConfigXMLField("rememberableItem")]
      public string RememberableItem {
         get { return _rememberableItem; }
         set { _rememberableItem = value; }
      }

      public EnumerationDefinition() { }
   }
}
