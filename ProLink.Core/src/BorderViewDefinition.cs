/*
 * A LayoutDefinition subtype that adds no settings of its own, so it carries only the inherited
 * ones.
 */
using System;
using ProLink.Core.Configuration; 

namespace ProLink.Core
{
	[Serializable]
    public class BorderViewDefinition : LayoutDefinition
	{
        public BorderViewDefinition()
		{
		}

    }
}
