namespace Pelvato.Device
{
    using NLog;
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

     /// <summary>
    /// This Class Brings the Flow sensor Inspection Data,which will show Cal Factor of the Device.
    /// </summary>
    public class LinesSize8712WriteOperation : OperationBase, IOperation
    {
        /// <summary>
        /// log NLog Instance
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of "LinesSize8712WriteOperation" class
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device Data Configuration</param>
        public LinesSize8712WriteOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        
        /// <summary>
        /// Executes the operation within.
        /// </summary>
        /// <returns>true if operation succeeded. Otherwise false</returns>
        public override bool Execute()
        {
            ItemValueCollection hotItems = this._DeviceWidget.GetHotItems();
            // Only the flow_tube_size entry of the pending writes is changed; every other hot item
            // is passed through untouched.
            if (hotItems.Contains("flow_tube_size"))
            {
                for (int value = 0; value < hotItems.Count; value++)
                {
                    if (hotItems[value].Name == "flow_tube_size")
                    {
                        hotItems[value].Value = this.GetConvertedValue(hotItems[value].Value);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Method to get Converted Value.
        /// </summary>
        /// <param name="itemvalue">Item Value</param>
        /// <returns>returns shourt</returns>
        public short GetConvertedValue(object itemvalue)
        {
            try
            {
                // The value is scaled by 100 to a short. For example, 2.5 becomes 250; 0.555
                // truncates to 55. Values at or above about 327.68 fall outside the short range.
                return (short)(Convert.ToSingle(itemvalue) * 100);
            }
            catch (Exception ex)
            {
                // A value that cannot be converted is logged and sent as 0.
                log.Error(" Error while executing Event notification's Methods", ex);
            }

            return 0;
        }
    }
}
