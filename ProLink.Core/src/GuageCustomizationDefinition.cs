using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
	/// <summary>
	/// definition class for the GuageCustomization widget
	/// </summary>
	[Serializable]
	public class GuageCustomizationDefinition : WidgetDefinition
	{

	}
}
