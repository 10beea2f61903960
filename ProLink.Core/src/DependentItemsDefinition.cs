using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Dependent Items Control Definition
    /// </summary>
    [Serializable]
    public class DependentItemsDefinition : ControlDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependentItemsDefinition"/> class.
        /// </summary>
        public DependentItemsDefinition():base()
        {
            // Set after the base constructor runs, so it overrides any TypeOf the base assigns.
            TypeOf = "DependentItems";
        }


    }
}
