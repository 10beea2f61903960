/*
 * Clears the API differential zero by writing 0 to the APIDifferentialZero item through Device; a
 * rejected write shows an error box and makes Execute return false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Windows;
namespace ProLink.DeviceUI
{
    public class ClearAPIDifferentialZeroOperation : WriteHotItemsOperation, IOperation
    {
        /// <param name="deviceDataConfiguration">the Device data configuration</param>
        public ClearAPIDifferentialZeroOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Method for executing the Operation
        /// </summary>
        /// <returns><c>true</c> if the write succeeded, <c>false</c> otherwise</returns>
        public override bool Execute()
        {
            var clearZeroresult = StatusCode.Good;

            clearZeroresult = this.Device.Write("APIDifferentialZero", 0);
            if (!StatusCode.IsGood(clearZeroresult))
            {
                // The message joins the localized rejected-value text, the localized
                // write-protection error text and the current local time, and uses the ProLinkIII
                // caption.
                ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }
            // True means the device accepted the write.
            return true;
        }
    }
}
