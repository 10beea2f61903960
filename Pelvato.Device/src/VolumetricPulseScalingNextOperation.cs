namespace Pelvato.Device
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    /// <summary>
    /// This class is designed on clicking next button on the Pulse Scaling Based On Flow Rate Screen
    /// </summary>
    internal class VolumetricPulseScalingNextOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the VolumetricPulseScalingNextOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public VolumetricPulseScalingNextOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <returns>true if success.</returns>
        public override bool Execute()
        {
            DataItemDefinition dataItemDefination = this.Device.GetDataItemDefinition("PulseScale");
            string[] pluseOutputOption = { "PulseScalingBasedOnFlowRate", "PulseScalingBasedOnFlowUnit" };
            // If both options are true, the flow-unit value "2" overwrites "1". If neither is
            // true, PulseScale keeps its earlier value.
            for (int i = 0; i < pluseOutputOption.Length; i++)
            {
                DataItem item = this._DeviceWidget.GetItem(pluseOutputOption[i]);
                // A missing item throws, and a null value converts to false.
                if (Convert.ToBoolean(item.Value))
                {
                    switch (pluseOutputOption[i])
                    {
                        case "PulseScalingBasedOnFlowRate":
                            dataItemDefination.Value = "1";
                            break;
                        case "PulseScalingBasedOnFlowUnit":
                            dataItemDefination.Value = "2";
                            break;
                    }
                }
            }

            return true;
        }
    }
}
