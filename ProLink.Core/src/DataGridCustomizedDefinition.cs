/*
 * Adds an IsSortable flag and redeclares Margin as an auto-property, hiding
 * ControlDefinition.Margin. Code holding a ControlDefinition reference still reads the base
 * _Margin.
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    [Serializable]
    public class DataGridCustomizedDefinition : ControlDefinition
    {
        #region Public Variables

        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        [ConfigXMLField("isSortable")]
        public bool IsSortable { get; set; }

        #endregion
    }

}
