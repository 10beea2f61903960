using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// StatusControlDefinition
    /// </summary>
    [Serializable]
    public class StatusControlDefinition : ControlDefinition

    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusControlDefinition"/> class.
        /// </summary>
        public StatusControlDefinition():base()
        {
            // Set after the base constructor, so it overrides any TypeOf the base assigns.
            TypeOf = "StatusControl";
        }

        
    }
}
