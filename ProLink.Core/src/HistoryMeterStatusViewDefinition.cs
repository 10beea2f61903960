using System;
using ProLink.Core;

namespace ProLink.Core
{
	/// <summary>
	/// History meter status widget definition extension.
	/// </summary>
	[Serializable]
	public class HistoryMeterStatusViewDefinition : WidgetDefinition
	{

	}

}
