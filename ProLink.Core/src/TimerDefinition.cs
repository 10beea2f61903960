/*
 * A StaticTextBlockDefinition subclass with no members; it inherits all of that class's text
 * defaults and fallbacks.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class TimerDefinition : StaticTextBlockDefinition
    {

    }
}
