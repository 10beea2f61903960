/*
 * Checks the flow sensor serial number held in the widget before it is applied. Execute reads the
 * widget's flow_sensor_serial_number item and compares it with an inclusive range, returning true
 * when the value is in range and false after showing a rejection message.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// Checks that the sensor serial number is between 0 and 9999999 before it is applied.
    /// </summary>
    public class ApplySensorOperation : OperationBase
    {
        public ApplySensorOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The value is read from the widget item, not from the device. A value that
            // Convert.ToInt32 cannot convert throws out of Execute instead of returning false.
            DataItem SerialNumberDataItem = base._DeviceWidget.GetItem("flow_sensor_serial_number");
            // Out-of-range values show a rejection message and the method returns false.
            if ((Convert.ToInt32(SerialNumberDataItem.Value) < 0) || (Convert.ToInt32(SerialNumberDataItem.Value) > 9999999))
            {
                // The message body ends with the current local time from DateTime.Now.
                ProLink.MessageBox.ProlinkMessageBox.Show(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                    + "\n"
                     + "\n" + base._DeviceWidget.ResourceProvider.GetString(base.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " " + "\n " + DateTime.Now.ToString(),
                    base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }
            // Both bounds are inclusive, so 0 and 9999999 pass while -1 and 10000000 are rejected.
            return true;
        }
    }
}
