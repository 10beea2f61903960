using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the GaugeControl
    /// </summary>
    public class ProLinkGuageControlDefinition : ControlDefinition
    {
        /// <summary>
        /// Sets its TypeOf and shows units by default.
        /// </summary>
        public ProLinkGuageControlDefinition()
        {
            ShowUnit = true;
            TypeOf = "ProLinkGuageControl";
        }
    }
}
