using System;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   /// <summary>
   /// The class encapsulates the definition of an enumeration that has no lookup value in message structure definition.
   /// These are intended to be used as constants.
   /// </summary>
   [Serializable]
   public class EnumItemDefinition : NDDADataItemDefinition
   {
      private string _specialEnumName;

      #region Public constructors

      public EnumItemDefinition()
      {
         // Blank prefix and delimiter by default. Entries are visible and alert-category-available
         // unless the XML says otherwise.
         this.PrefixLabel = string.Empty;
         this.Delimiter = string.Empty;
         this.Visible = true;
         this.AlertCatagoryAvailable = true;
         this.AlteredValue = false;
      }
      #endregion
      /// <summary>
      /// Static prefix label to represent this data item. For example, 0 |u- Zero.
      /// In this case, the static part 0 |u- is the prefix label.
      /// </summary>
      [ConfigXMLField("prefixLabel")]
      public string PrefixLabel
      {
         get;
         set;
      }

      /// <summary>
      /// To determine whether or not data item to be visible in the UI.
      /// </summary>
      [ConfigXMLField("visible")]
      public bool Visible
      {
         get;
         set;
      }

      /// <summary>
      /// Gets the  or sets the delimiter.
      /// </summary>
      /// <value>The delimiter.</value>
      [ConfigXMLField("Delimiter")]
      public string Delimiter
      {
         get;
         set;
      }

      [ConfigXMLField("sensorId")]
      public string SensorId
      {
         get; set;
      }

      /// <summary>
      /// Gets the  or sets the density SI.
      /// </summary>
      /// <value>The density SI.</value>
      [ConfigXMLField("densitySI")]
      public string DensitySI
      {
         // Read by EnumerationDefinition.GetItemValue when the property name is "DensitySI".
         get;
         set;
      }

      /// <summary>
      /// Gets the  or sets the density english.
      /// </summary>
      /// <value>The density english.</value>
      [ConfigXMLField("densityEnglish")]
      public string DensityEnglish
      {
         get;
         set;
      }

      /// <summary>
      /// Gets the  or sets the temperature.
      /// </summary>
      /// <value>The temperature.</value>
      [ConfigXMLField("temperature")]
      public string Temperature
      {
         get;
         set;
      }

      /// <summary>
      /// Name of generic enum to be used to get density and temperature values for Liquid gas Curves.
      /// </summary>
      [ConfigXMLField("specialEnumName")]
      public string SpecialEnumName
      {
         get { return _specialEnumName; }
         set { _specialEnumName = value; }
      }
      /// <summary>
      /// Gets the  or sets the image path.
      /// </summary>
      /// <value>The image path.</value>
      [ConfigXMLField("imagePath")]
      public string ImagePath
      {
         get; set;
      }

      [ConfigXMLField("alternateName")]
      public string AlternateName {
         get; set;
      }

      /// <summary>
      /// Dynamic label to represent this enum.
      /// </summary>
      [ConfigXMLField("dynamicLabel")]
      public string DynamicLabel
      {
         get; set;
      }

      [ConfigXMLField("alertCatagoryAvailable")]
      public bool AlertCatagoryAvailable
      {
         get; set;
      }

      /// <summary>
      /// Hostflag to check whether the data changed by command 32.
      /// </summary>
      [ConfigXMLField("alteredValue")]
      public bool AlteredValue {
         get; set;
      }
   }
}
