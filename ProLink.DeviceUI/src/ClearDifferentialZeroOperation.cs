using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Windows;
namespace ProLink.DeviceUI
{ 
    /// <summary>
    /// Class for Clear Differential Zero Operation
    /// </summary>
    public class ClearDifferentialZeroOperation : WriteHotItemsOperation, IOperation
    {
        /// <param name="deviceDataConfiguration">the Device data configuration</param>
        public ClearDifferentialZeroOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Method for executing the Operation
        /// </summary>
        /// <returns>returns the execution is passed or failed</returns>
        public override bool Execute()
        {
            var Differentialzeroresult = StatusCode.Good;

            // Writing 1 is the clear command; the initial Good value is always replaced by this
            // result.
            Differentialzeroresult = this.Device.Write("ClearDifferentialZero", 1);
            if (!StatusCode.IsGood(Differentialzeroresult))
            {
                // On a rejected write the user sees the write protection reason, and false stops
                // the calling flow.
                ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;

        }
    }
}
