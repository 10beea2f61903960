/*
 * A LayoutDefinition subtype with only an empty constructor, so it carries just the inherited
 * settings.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class CarouselIndicatorDefinition : LayoutDefinition
    {
        public CarouselIndicatorDefinition()
        {

        }
    }
}
