using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the GaugeBottom
    /// </summary>
    [Serializable]
    public class GaugeBottomControlDefinition : ControlDefinition
    {
        /// <summary>
        /// Sets its TypeOf; units keep the base default.
        /// </summary>
        public GaugeBottomControlDefinition()
            : base()
        {
            TypeOf = "GaugeBottomControl";
        }
    }
}
