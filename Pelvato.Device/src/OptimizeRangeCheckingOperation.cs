/*
 * Checks the signal-processing values entered on a device widget before they are applied. On the
 * first value that fails, it shows a localized out-of-range warning and returns false. The sample
 * count is always checked. Which percentage item is checked next depends on whether the device
 * reports the Modbus feature, and for the non-Modbus item, on whether that item is hot.
 */
using NLog;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace Pelvato.Device
{
    public class OptimizeRangeCheckingOperation : ProLink.DeviceUI.OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public OptimizeRangeCheckingOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        #region IOperation Members

        /// <summary>
        /// Entry point for Package and standalone execution of the Operation.
        /// </summary>
        public Boolean Execute()
        {

            try
            {
                ProLink.Core.Client.DataItem timevalue = base._DeviceWidget.GetItem("signal_processing_samples");
                // Accepted sample counts are 1 through 125 inclusive. A value of 0 or 126 shows
                // the warning and returns false, so the percentage checks are skipped.
                if (Convert.ToInt16(timevalue.Value) < 1 || (Convert.ToInt16(timevalue.Value) > 125))
                {
                    ProlinkMessageBox.Show(base.Device.ResourceProvider.GetString("ValueOutofRange"), base.Device.ResourceProvider.GetString("ProLinkIII"),
                                  MessageBoxButtons.OK, MessageBoxImage.Warning);
                    return false;
                }
                else
                {
                    // Modbus devices check their own percent item and never read
                    // signal_processing_percent.
                    if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        ProLink.Core.Client.DataItem modbusItem = base._DeviceWidget.GetItem("signal_processing_percent_Modbus");
                        if (Convert.ToInt16(modbusItem.Value) < 0 || Convert.ToInt16(modbusItem.Value) > 100)
                        {
                            ProlinkMessageBox.Show(base.Device.ResourceProvider.GetString("ValueOutofRange"), base.Device.ResourceProvider.GetString("ProLinkIII"),
                                          MessageBoxButtons.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }
                    else
                    {

                        ProLink.Core.Client.DataItem percentValue = base._DeviceWidget.GetItem("signal_processing_percent");

                        /* Multiplying the value by 0.1 as value coming in the given range is 0 - 1000 for 0 to 100 % */
                        if (percentValue.IsHot == false)
                        {
                            // Worked example: a raw 850 scales to 85.0 and passes, while 1200
                            // scales to 120.0 and fails.
                            if ((Convert.ToInt16(percentValue.Value) * 0.1 < 0) || Convert.ToInt16(percentValue.Value) * 0.1 > 100)
                            {
                                ProlinkMessageBox.Show(base.Device.ResourceProvider.GetString("ValueOutofRange"), base.Device.ResourceProvider.GetString("ProLinkIII"),
                                              MessageBoxButtons.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                        else
                        {

                            // A hot value is compared unscaled against 0..100, so a raw 850 would
                            // fail here.
                            if ((Convert.ToInt16(percentValue.Value) < 0) || Convert.ToInt16(percentValue.Value) > 100)
                            {
                                ProlinkMessageBox.Show(base.Device.ResourceProvider.GetString("ValueOutofRange"), base.Device.ResourceProvider.GetString("ProLinkIII"),
                                              MessageBoxButtons.OK, MessageBoxImage.Warning);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Convert.ToInt16 throws for text that is not a number or that lies outside
                // -32768..32767. Such a failure is only logged, and the method falls through to
                // return true.
                log.Error(exception.Message);
            }
            return true;
        }

        #endregion
    }
}
