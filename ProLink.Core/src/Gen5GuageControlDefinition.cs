using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the GaugeControl
    /// </summary>
    [Serializable]
    public class Gen5GuageControlDefinition : ControlDefinition
    {
        /// <summary>
        /// Sets its TypeOf and shows units by default.
        /// </summary>
        public Gen5GuageControlDefinition()
        {
            ShowUnit = true;
            TypeOf = "Gen5GuageControl";
        }
    }
}
