using System;
using System.Linq;

namespace ProLink.Core
{
	/// <summary>
	/// This widget is to select from ProLinkI mode.
	/// </summary>
	[Serializable]
	public class ProLinkIConfigurationWidgetDefinition : WidgetDefinition
	{

	}
}
