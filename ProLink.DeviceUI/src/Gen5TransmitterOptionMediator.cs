using System.Windows.Threading;
using ProLink.MessageBox;
using GALRAVIO.Device;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.Core;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// After each read, this shows the USB options when they apply and sets the feature items to 1.
    /// </summary>
    public class Gen5TransmitterOptionMediator : WidgetMediatorBase
    {
        public Gen5TransmitterOptionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The USB options are shown unless the buffer length is 55. They are still shown on
            // Modbus TCP to device type 72 or 78, or for device type 73 or 74.
            if (Device.Identity.BufferMaxLength != 55
                || ((Device.Identity.ConnectionType == "galravio.modbus.serial.tcp")
                    && ((Device.Identity.DeviceTypeCode == 72) || (Device.Identity.DeviceTypeCode == 78)))
                || (Device.Identity.DeviceTypeCode == 73) || (Device.Identity.DeviceTypeCode == 74))
            {
                _DeviceWidget.ShowItem("EnableUSBOptions");
            }
            
            // These values are set after every read, so they replace whatever was just read for
            // these items.
            _DeviceWidget.SetValue("EnableDiscreteBatcher", 1);
            _DeviceWidget.SetValue("EnableCustodyTransfer", 1);
            _DeviceWidget.SetValue("EnableMeterVerification", 1);
            _DeviceWidget.SetValue("HistorianDownloadFeature", 1);
            _DeviceWidget.SetValue("EnableDisableNOCFeature", 1);
            _DeviceWidget.SetValue("SILFeature", 1);
            _DeviceWidget.SetValue("EnableDisableNOCMultiWell", 1);
            _DeviceWidget.SetValue("GasLinearizationFeature", 1);
            _DeviceWidget.SetValue("MarineBunkeringFeature", 1);
            _DeviceWidget.SetValue("EnableFastFill", 1);
        }

    }
}
