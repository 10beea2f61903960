using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the ZeroCheckVerification widget
    /// </summary>
    [Serializable]
    public class ZeroCheckVerificationDefinition : WidgetDefinition
    {

    }
}
