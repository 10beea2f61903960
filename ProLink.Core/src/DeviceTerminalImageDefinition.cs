/*
 * Declares serializable configuration element types. Only DeviceTerminalImageTabDefinition adds
 * members: four string fields bound to XML attributes through ConfigXMLField, covering the tab's
 * image paths, default terminal and margin.
 */
using System;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.Core
{
    [Serializable]
    public class DeviceReferencesDefinition : ElementDefinition
    {
    }

	[Serializable]
	public class DeviceTerminalImageDefinition: ElementDefinition
	{
	}

	[Serializable]
	public class DeviceTerminalImageTabDefinition: ElementDefinition
	{
		[ConfigXMLField("imagePath")]
		public string ImagePath { get; set; }

		[ConfigXMLField("mappedImagePath")]
		public string MappedImagePath { get; set; }

		[ConfigXMLField("defaultTerminal")]
		public string DefaultTerminal { get; set; }

		[ConfigXMLField("margin")]
		public string Margin { get; set; }
	}
}
