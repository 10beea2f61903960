using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Search Dependent Item Definition
    /// </summary>
    [Serializable]
    public class SearchDependentItemDefinition : ControlDefinition 
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchDependentItemDefinition"/> class.
        /// </summary>
        public SearchDependentItemDefinition()
            : base()
        {
            // Assigned after base(), so this tag replaces any TypeOf the base class sets.
            TypeOf = "SearchDependentItem";
        }
        
    }
}
