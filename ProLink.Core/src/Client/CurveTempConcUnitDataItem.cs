namespace ProLink.Core.Client
{
    /// <summary>
    /// This data item returns the unit for the curve concentration.
    /// For devices with the Orion specific gravity or relative density feature no unit is returned,
    /// otherwise the "gPermol" unit text is returned.
    /// </summary>
    public class CurveTempConcUnitDataItem : DataItem
    {
        #region Constructor
        /// <summary>
        ///  CurveTempConcUnitDataItem Constructor. Stores the device and resource provider 
        ///  as member objects.
        ///  Uses the super class to complete the rest of the initialization.
        /// </summary>
        public CurveTempConcUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider) { }
        #endregion

        #region Public Overridden Methods
        /// <summary>
        /// Get the formatted Text of the CurveTempConcUnitDataItem.
        /// Please refer to the summary header of this class file for details.
        ///  </summary>
        /// <returns>The formatted text of the CurveTempConcUnitDataItem</returns>
        public override string GetFormatedText()
        {
            if (_Device.IsFeatureEnabled("IsOrionSpecificGravity") || _Device.IsFeatureEnabled("IsOrionRelativeDensity"))
            {
                // Either feature flag suppresses the unit entirely, so callers get an empty string
                // rather than the "gPermol" text.
                return string.Empty;
            }
            // The text is looked up through the device's resource provider, not the one passed to
            // the constructor, so it follows that provider's language.
            return _Device.ResourceProvider.GetString("gPermol");
        }
        #endregion
    }
}
