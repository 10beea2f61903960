/*
 * Prints the integer reading named by the item's Name. When one of three gas feature flags is on,
 * it replaces the label with a localized format string filled with that quantity's name. The flags
 * are tested in the order specific gravity, relative density, molecular weight, so the first
 * enabled one wins. Any exception is logged, and the base print item is still built from whatever
 * Value and Label were set before the failure.
 */
using ProLink.Core;
using System;
using System.Text;

namespace ProLink.DeviceUI
{
    public class CurveTempConcPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            try
            {

                // Read at low I/O priority. If this read throws, no label change happens.
                base.Value = base.Context.Device.ReadValue<int>(base.Name, new OperationContext(IOPriority.Low));

                if (base.Context.Device.IsFeatureEnabled("IsOrionSpecificGravity"))
                {
                    string strspecificgravity = string.Empty;
                    // Only the item named CurveTemperature1Concentration2 uses the DensityPureGas
                    // format; every other name uses SecondaryGas. Example: with specific gravity
                    // on, this item gets the SpecificGravity text inserted into the DensityPureGas
                    // format.
                    if (base.Name == "CurveTemperature1Concentration2")
                        strspecificgravity = string.Format(base.Context.ResourceProvider.GetString("DensityPureGas"), base.Context.ResourceProvider.GetString("SpecificGravity"));
                    else
                        strspecificgravity = string.Format(base.Context.ResourceProvider.GetString("SecondaryGas"), base.Context.ResourceProvider.GetString("SpecificGravity"));

                    base.Label = strspecificgravity;
                }
                else if (base.Context.Device.IsFeatureEnabled("IsOrionRelativeDensity"))
                {
                    string strRelativeDensity = string.Empty;
                    if (base.Name == "CurveTemperature1Concentration2")
                        strRelativeDensity = string.Format(base.Context.ResourceProvider.GetString("DensityPureGas"), base.Context.ResourceProvider.GetString("RelativeDensity"));
                    else
                        strRelativeDensity = string.Format(base.Context.ResourceProvider.GetString("SecondaryGas"), base.Context.ResourceProvider.GetString("RelativeDensity"));

                    base.Label = strRelativeDensity;
                }
                else if (base.Context.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    string strMolecularweight = string.Empty;
                    if (base.Name == "CurveTemperature1Concentration2")
                        strMolecularweight = string.Format(base.Context.ResourceProvider.GetString("DensityPureGas"), base.Context.ResourceProvider.GetString("MolecularWeight"));
                    else
                        strMolecularweight = string.Format(base.Context.ResourceProvider.GetString("SecondaryGas"), base.Context.ResourceProvider.GetString("MolecularWeight"));
                    base.Label = strMolecularweight;
                }



            }

            catch (Exception ex)
            {
                log.Error("Failed to get PrintItem for SpecialEquationOutputPrint", ex);
            }

            // Reached after the catch as well, so a failed read still yields a print item.
            return base.GetPrintableItem();

        }


    }
}
