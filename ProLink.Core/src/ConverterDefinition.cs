/*
 * Declares serializable configuration element types that derive from ElementDefinition.
 * ConverterDefinition and PortDefinition add fields bound to XML attributes through
 * ConfigXMLField, and the other four types add no members of their own.
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
	[Serializable]
	public class ConverterDefinition: ElementDefinition
	{
		[ConfigXMLField("imagePath")]
		public string ImagePath { get; set; }

		[ConfigXMLField("category")]
		public string Category { get; set; }

		/// <summary>
		/// Held as an int, unlike the string fields above.
		/// </summary>
		[ConfigXMLField("optionBoard")]
		public int OptionBoardType { get; set; }
	}

	[Serializable]
	public class PortDefinition : ElementDefinition
	{
		[ConfigXMLField("imagePath")]
		public string ImagePath { get; set; }
	}

	[Serializable]
	public class ItemDefinition : ElementDefinition
	{

	}

	[Serializable]
	public class ReferenceDefinition : ElementDefinition
	{

	}

    [Serializable]
    public class ConverterMapDefinition : ElementDefinition
    {
    }

	[Serializable]
	public class ProtocolDeviceMapDefinition : ElementDefinition
	{
	}
}
