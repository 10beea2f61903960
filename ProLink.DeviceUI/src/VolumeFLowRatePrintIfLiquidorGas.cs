using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This Class is used to print A item on a screen print call.
    /// it depends upon whether the Gas feature is enabled because in this field different item is printed
    /// </summary>
    public class VolumeFLowRatePrintIfLiquidorGas : PrintScreenItemBase
    {
        /// <summary>
        /// This method is used to get list of Item which the derived class wants to print
        /// derived classes can override this method print more than one item
        /// </summary>
        /// <returns>ListOfPrintItem</returns>
        public override PrintItem GetPrintableItem()
        {
            // Value has to be set before the base call, which builds the item from it.
            SetValuesInPrintForVolumeFLowRateLiquidOrGas();
            return base.GetPrintableItem();
        }

        /// <summary>
        /// Provide Value for volume flow rate according to device enabled feature
        /// </summary>
        private void SetValuesInPrintForVolumeFLowRateLiquidOrGas()
        {
            object value = null;
            // A gas-enabled device prints the reference volume flow rate instead of the liquid
            // volume flow rate under the same label.
            if (Context.Device.IsFeatureEnabled("Gas"))
            {
                Context.Device.Read(("GSVRefVolumeFlowRate"), out value);
            }
            else
            {
                Context.Device.Read(("VolumeFlowRate"), out value);
            }

            //Code Added to remove invalid format string exception
            double gsvVolumeFlowRate;
            // A value that does not parse leaves 0, so bad text prints as 0 instead of throwing. A
            // null read also prints as 0.
            double.TryParse(value?.ToString(), out gsvVolumeFlowRate);
            Value = gsvVolumeFlowRate;
        }
    }
}
