/*
 * Describes a status entry for display. For each of the true and false states it holds a main
 * image, a prefix image, a suffix image and a label, along with variable and status names, a
 * resolution and a related item name. Every property is bound through ConfigXMLField to the string
 * given in its attribute, and each one wraps its own private field.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   /// <summary>
   /// Differs from statusItemDefinition only in letter case; C# treats the two as separate types.
   /// </summary>
   [Serializable]
   public class StatusItemDefinition : ElementDefinition
   {
      string _trueImage;
      string _truePrefixImage;
      string _trueSufixImage;
      string _falseImage;
      string _falsePrefixImage;
      string _falseSufixImage;
      string _falseLabel;
      string _trueLabel;
      string _variableName;
      string _statusName;
      /// <summary>
      /// These two start as empty strings, so they read empty rather than null when configuration
      /// leaves them out; the other fields stay null.
      /// </summary>
      string _resolution = string.Empty;
      string _relationalItemName = string.Empty;

      [ConfigXMLField("resolution")]
      public string Resolution
      {
         get { return _resolution; }
         set { _resolution = value; }
      }

      [ConfigXMLField("relationalItemName")]
      public string RelationalItemName
      {
         get { return _relationalItemName; }
         set { _relationalItemName = value; }
      }

      /// <summary>
      /// The attribute names for the state-specific members add an on prefix that the property
      /// names lack, such as onTrueImage for TrueImage.
      /// </summary>
      [ConfigXMLField("onTrueImage")]
      public string TrueImage {
         get { return _trueImage; }
         set { _trueImage = value; }
      }

      [ConfigXMLField("onTruePrefixImage")]
      public string TruePrefixImage {
         get { return _truePrefixImage; }
         set { _truePrefixImage = value; }
      }
      
      [ConfigXMLField("onTrueSufixImage")]
      public string TrueSufixImage {
         get { return _trueSufixImage; }
         set { _trueSufixImage = value; }
      }

      [ConfigXMLField("onFalseImage")]
      public string FalseImage {
         get { return _falseImage; }
         set { _falseImage = value; }
      }

      [ConfigXMLField("onFalsePrefixImage")]
      public string FalsePrefixImage {
         get { return _falsePrefixImage; }
         set { _falsePrefixImage = value; }
      }

      [ConfigXMLField("onFalseSufixImage")]
      public string FalseSufixImage {
         get { return _falseSufixImage; }
         set { _falseSufixImage = value; }
      }

      [ConfigXMLField("onFalseLabel")]
      public string FalseLabel {
         get { return _falseLabel; }
         set { _falseLabel = value; }
      }

      [ConfigXMLField("onTrueLabel")]
      public string TrueLabel {
         get { return _trueLabel; }
         set { _trueLabel = value; }
      }

      [ConfigXMLField("variableName")]
      public string VariableName {
         get { return _variableName; }
         set { _variableName = value; }
      }

      [ConfigXMLField("statusName")]
      public string StatusName {
         get { return _statusName; }
         set { _statusName = value; }
      }
   }
}
