/*
 * A ControlDefinition whose constructor sets the inherited TypeOf to "Time".
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    [Serializable]
    public class TimeDefinition : ControlDefinition
    {
        public TimeDefinition()
        {
            this.TypeOf = "Time";
        }
    }
}
