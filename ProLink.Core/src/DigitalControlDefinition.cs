/*
 * A control definition whose constructor, after the base constructor runs, sets TypeOf to
 * "DigitalControl" and turns ShowUnit on.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the DigitalControl
    /// </summary>
    [Serializable]
    public class DigitalControlDefinition : ControlDefinition
    {
        public DigitalControlDefinition()
            : base()
        {
            TypeOf = "DigitalControl";
            ShowUnit = true;
        }
    }
}
