using System;
using ProLink.Core;

namespace ProLink.Core
{
    /// <summary>
    /// alert widget defintion. this file defines 
    /// alert onfiguration.
    /// </summary>
    [Serializable]
    public class MCAlertWidgetDefinition : WidgetDefinition
    {
    }
	
}
