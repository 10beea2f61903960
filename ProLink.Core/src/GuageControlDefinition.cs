/*
 * A control definition whose constructor, after the base one, turns ShowUnit on and sets TypeOf to
 * "GuageControl".
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the GaugeControl
    /// </summary>
    [Serializable]
    public class GuageControlDefinition : ControlDefinition
    {
        public GuageControlDefinition()
            : base()
        {
            ShowUnit = true;
            TypeOf = "GuageControl";
        }
    }
}
