using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Apply the Filter Adjust Density Data
    /// </summary>
    internal class FilterAdjustDensityOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the FilterAdjustDensityOperation
        /// </summary>
        public FilterAdjustDensityOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // The screen value is copied into DigitalFilterStatus on the widget only, and nothing
            // is written to the device here. The hot flag moves across so that a later apply sends
            // it.
            DataItem item = _DeviceWidget.GetItem("FilterAdjustDensity_Screen");
            if (item != null && item.IsHot == true)
            {
                // Convert.ToInt16 throws if the value is null or not numeric.
                _DeviceWidget.SetValue("DigitalFilterStatus", Convert.ToInt16(item.Value));
                _DeviceWidget.ClearHotItem("FilterAdjustDensity_Screen");
                _DeviceWidget.SetHotItem("DigitalFilterStatus");
            }
            return true;
        }
    }
}
