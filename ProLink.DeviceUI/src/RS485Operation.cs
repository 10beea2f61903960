using System.Collections.Generic;

namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// RS 485 setting operation
    /// </summary>
    public class RS485Operation : OperationBase
    {

        /// <summary>
        /// Stop bit value : 1
        /// </summary>
        private const int STOPBIT_1 = 1;

        /// <summary>
        ///  Baud rate value: 1200
        /// </summary>
        private const int BAUDRATE_1200 = 0;

        /// <summary>
        ///  Parity value: ODD
        /// </summary>
        private const int PARITY_ODD = 1;

        /// <summary>
        /// Protocol type : Hart
        /// </summary>
        private const int PROTOCOL_HART = 1;

        /// <summary>
        /// Contains a collection default/typical settings , which is required by RS 485 UI
        /// Key = item Id , value is item default value
        /// </summary>
        private Dictionary<string, object> _typicalSettings = new Dictionary<string, object>();

        public RS485Operation(IDeviceWidget deviceWidget) : base(deviceWidget)
        {
            // These are the raw enumeration indices the device uses, e.g. index 0 stands for 1200
            // baud, not the numbers themselves.
            _typicalSettings.Add("RS485StopBitsSetting", STOPBIT_1);
            _typicalSettings.Add("RS485BaudRateSetting", BAUDRATE_1200);
            _typicalSettings.Add("RS485ParitySetting", PARITY_ODD);
            _typicalSettings.Add("RS485ProtocolSetting", PROTOCOL_HART);
        }

        /// <summary>
        /// Populate/Set default value on UI.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            DataItem item = null;

            // Change the control's Value and UserValue
            foreach (string itemKey in _typicalSettings.Keys)
            {
                item = _DeviceWidget.GetItem(itemKey);
                if (item != null)
                {
                    // Marking the item hot makes the typical values take part in the next write;
                    // this only updates the UI and does not write to the device.
                    item.IsHot = true;
                    item.SetUserValue(_typicalSettings[itemKey]);
                    item.Value = _typicalSettings[itemKey];
                }
            }
            return true;
        }

    }
}
