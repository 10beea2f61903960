/*
 * Handles the RS485 communication widget for devices with the "IsModbus" feature. Execute reads
 * the baud-rate, stop-bits and protocol settings from the widget's data items. When the widget has
 * at least one hot item, it hands over to SaveCommSettingsToRegistry, which branches on the
 * protocol setting value. Execute returns true on every path.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    public class CWDigCommRS485WidgetOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the CWDigCommRS485WidgetOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration"></param>
        public CWDigCommRS485WidgetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        /// <summary>
        /// Actual Execute logic. 
        /// </summary>
        public override bool Execute()
        {
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                string baudRate = string.Empty;

                Int32 iBaudRate = Convert.ToInt32(_DeviceWidget.GetItem("RS485BaudRateSetting").Value);
                // The stored setting is an exponent of two applied to 1200 baud: a stored 3 gives
                // 2^3 * 1200 = 9600, and a stored 0 gives 1200.
                iBaudRate = Convert.ToInt32(Math.Pow(2.0, (double)iBaudRate) * 1200);

                int iStopBits = Convert.ToInt32(_DeviceWidget.GetItem("RS485StopBitsSetting").Value);

                int iProtocol = Convert.ToInt32(_DeviceWidget.GetItem("RS485ProtocolSetting").Value);

                // Settings are passed on only when at least one widget item is hot; with none,
                // control falls through to return true.
                if (_DeviceWidget.GetHotItems().Count >= 1)
                {
                    SaveCommSettingsToRegistry();
                }
            }
            return true;
        }
        void SaveCommSettingsToRegistry()
        {
            string protocol = string.Empty;

            switch (Convert.ToInt32(_DeviceWidget.GetItem("RS485ProtocolSetting").Value))
            {

                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;

            }
        }
    }
}
