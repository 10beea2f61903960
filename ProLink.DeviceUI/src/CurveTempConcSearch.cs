/*
 * Sets the data item label shown in search results from the device's gas density feature. The
 * first enabled feature among specific gravity, relative density and molecular weight supplies the
 * measure name. That name is formatted into a pure gas label for CurveTemperature1Concentration2
 * and into a secondary gas label for any other item name.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This Class is used to search for item on the search call.
    /// It depends upon whether the widgets item is Specific Gravity  or Relative Density or Molecular weight feature is enabled
    /// </summary>
    public class CurveTempConcSearch : SearchItemBase
    {
        #region Public Members

        /// <remarks/>
        public override SearchItem GetSearchItem()
        {
            // Any error while reading features or resources is logged, and the base search item is
            // still returned with the label left as it was.
            try
            {
                // The features are checked in this order, so when several are enabled, specific
                // gravity wins, then relative density.
                if (device.IsFeatureEnabled("IsOrionSpecificGravity"))
                {
                    string label = string.Empty;
                    if (Name == "CurveTemperature1Concentration2")
                    {
                        // The DensityPureGas resource serves as a format string, with the
                        // localized measure name as its argument.
                        label = string.Format(device.Context.ResourceProvider.GetString("DensityPureGas"), device.Context.ResourceProvider.GetString("SpecificGravity"));
                    }
                    else
                    {
                        label = string.Format(device.Context.ResourceProvider.GetString("SecondaryGas"), device.Context.ResourceProvider.GetString("SpecificGravity"));
                    }
                    DataItemLabel = label;
                }
                else if (device.IsFeatureEnabled("IsOrionRelativeDensity"))
                {
                    string label = string.Empty;
                    if (Name == "CurveTemperature1Concentration2")
                    {
                        label = string.Format(device.Context.ResourceProvider.GetString("DensityPureGas"), device.Context.ResourceProvider.GetString("RelativeDensity"));
                    }
                    else
                    {
                        label = string.Format(device.Context.ResourceProvider.GetString("SecondaryGas"), device.Context.ResourceProvider.GetString("RelativeDensity"));
                    }
                    DataItemLabel = label;
                }
                else if (device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    string label = string.Empty;
                    if (Name == "CurveTemperature1Concentration2")
                    {
                        label = string.Format(device.Context.ResourceProvider.GetString("DensityPureGas"), device.Context.ResourceProvider.GetString("MolecularWeight"));
                    }
                    else
                    {
                        label = string.Format(device.Context.ResourceProvider.GetString("SecondaryGas"), device.Context.ResourceProvider.GetString("MolecularWeight"));
                    }
                    DataItemLabel = label;
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to get Searchitem for CM Screen", ex);
            }
            // When none of the three features is enabled, DataItemLabel is left unchanged.
            return base.GetSearchItem();
        }

        #endregion
    }
}
