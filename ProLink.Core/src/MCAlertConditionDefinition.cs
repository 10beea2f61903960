using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Configuration definition for Alert widget on meter status screen.
    /// Alerts on devcie like Void/ Slug/ ZeroCut
    /// </summary>
    [Serializable]
    public class MCAlertConditionsDefinition : ElementDefinition
    {
    }

    [Serializable]
    public class MCAlertConditionDefinition : AlertDefinition
    {
        /// <summary>
        /// No initializer, so IgnoreItem stays null until the ignoreItem attribute or a caller sets
        /// it.
        /// </summary>
        private string _IgnoreItem;
        [ConfigXMLField("ignoreItem")]
        public string IgnoreItem
        {
            get { return this._IgnoreItem; }
            set { this._IgnoreItem = value; }
        }
    }

}
