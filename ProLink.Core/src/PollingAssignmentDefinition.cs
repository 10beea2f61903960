/*
 * A control definition that names a polling slot, a constant item and a coil. Each is a string
 * that stays null when its key is absent.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition class for Polling Control
    /// </summary>
    [Serializable]
    public class PollingAssignmentDefinition : ControlDefinition
    {
        [ConfigXMLField("pollingSlotName")]
        public string PollingSlotName { get; set; }

        [ConfigXMLField("constantItemName")]
        public string ConstantItemName { get; set; }

        [ConfigXMLField("coilName")]
        public string CoilName { get; set; }
    }
}
