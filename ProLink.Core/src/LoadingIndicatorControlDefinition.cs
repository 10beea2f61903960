/*
 * A ControlDefinition subtype with only an empty constructor, so it carries just the inherited
 * settings.
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    [Serializable]
    public class LoadingIndicatorControlDefinition : ControlDefinition
    {
        public LoadingIndicatorControlDefinition()
        {
        }


    }
}
