using System;
using System.Linq;

namespace ProLink.Core
{
	/// <summary>
	/// This widget is to present measurement confidence variable from ProLinkII to the user.
	/// </summary>
	[Serializable]
	public class MeasurementConfidenceWidgetDefinition : WidgetDefinition
	{

	}
}
