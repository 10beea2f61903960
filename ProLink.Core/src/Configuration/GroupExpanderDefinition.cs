/*
 * A layout definition adding one flag, IsExpand, tagged with the isExpand key and set false by the
 * constructor.
 */
using System;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class GroupExpanderDefinition : LayoutDefinition
    {
        public GroupExpanderDefinition()
        {
            this.IsExpand = false;
        }

        #region Public Properties
        [ConfigXMLField("isExpand")]
        public bool IsExpand { get; set; }
        #endregion
    }
}
