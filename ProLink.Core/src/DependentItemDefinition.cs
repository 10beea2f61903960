using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Dependent Item Page Controls
    /// </summary>
    [Serializable]
    public class DependentItemDefinition : ControlDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependentItemDefinition"/> class.
        /// </summary>
        public DependentItemDefinition():base()
        {
            // Assigned after base(), so this tag replaces any TypeOf set by the base class.
            TypeOf = "DependentItem";
        }

       


    }
}
