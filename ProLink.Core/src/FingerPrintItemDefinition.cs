using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// This class carries no Serializable attribute, unlike its sibling definitions.
    /// </summary>
    public class FingerPrintItemDefinition : ElementDefinition
    {
        /// <summary>
        /// pvcode
        /// </summary>
        [ConfigXMLField("pvcode")]
        public string PVCode { get; set; }
        /// <summary>
        /// SI Unit
        /// </summary>
        [ConfigXMLField("SI")]
        public string SIUnit { get; set; }
        /// <summary>
        /// Imperial Unit
        /// </summary>
        [ConfigXMLField("Imperial")]
        public string ImperialUnit { get; set; }
    }
}
