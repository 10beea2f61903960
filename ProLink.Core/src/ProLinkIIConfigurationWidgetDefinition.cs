using System;
using System.Linq;

namespace ProLink.Core
{
	/// <summary>
	/// This widget is to select from ProLinkII mode.
	/// </summary>
	[Serializable]
	public class ProLinkIIConfigurationWidgetDefinition : WidgetDefinition
	{

	}
}
