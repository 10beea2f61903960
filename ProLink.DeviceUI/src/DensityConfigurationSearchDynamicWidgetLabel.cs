using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This Class is used to search for item on the search call.
    /// It depends upon whether the widgets item is Specific Gravity  or Relative Density or Molecular weight feature is enabled
    /// </summary>
    public class DensityConfigurationSearchDynamicWidgetLabel : SearchItemBase
    {
        #region Public Members

        /// <remarks/>
        public override SearchItem GetSearchItem()
        {
            try
            {
                // The same precedence as the item-label search applies: specific gravity, then
                // relative density, then molecular weight.
                if (device.IsFeatureEnabled("IsOrionSpecificGravity"))
                {
                    WidgetLabel = device.Context.ResourceProvider.GetString("SpecificGravity");
                }
                else if (device.IsFeatureEnabled("IsOrionRelativeDensity"))
                {
                    WidgetLabel = device.Context.ResourceProvider.GetString("RelativeDensity");
                }
                else if (device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    WidgetLabel = device.Context.ResourceProvider.GetString("MolecularWeight");
                }
            }
            catch (System.Exception ex)
            {
                // A failure is only logged; the base search item is still returned.
                log.Error("Failed to get Searchitem for CM Screen", ex);
            }
            return base.GetSearchItem();
        }

        #endregion
    }
}
