/*
 * Cell settings for a data grid: a ControlDefinition plus the IsStaticLabel, IsUnitLabel and
 * IsCellEmpty flags, each false unless assigned.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    public class DataGridCellDefinition : ControlDefinition
    {

        #region Gettor
        [ConfigXMLField("isStaticLabel")]
        public bool IsStaticLabel { get; set; }

        [ConfigXMLField("isUnitLabel")]
        public bool IsUnitLabel { get; set; }

        [ConfigXMLField("isCellEmpty")]
        public bool IsCellEmpty { get; set; }
        #endregion
    }

}
