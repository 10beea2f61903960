namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;
    using System;
    using System.Windows;
    using NLog;


    /// <summary>
    /// This class for PVRWriteOperation
    /// </summary>
    public class PVRWriteOperation : OperationBase,IOperation
    {
        /// <summary>
        /// Exceptions thrown inside Execute are logged here and not rethrown.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Initializes a new instance of the <see cref="PVRWriteOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public PVRWriteOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Executes the this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Getting the element definition from name PVRApplicationStatus 
            DataItem item = _DeviceWidget.GetItem("PVRApplicationStatus");
            // The write protection flag is read before the try block, so a failure reading it is
            // not caught by the handler below.
            bool Results = Device.ReadValue<bool>("EnableWriteProtection");
            try
            {
                // checking for the condition of weather it is modbus or not
                if (item != null && item.IsHot)
                {
                    // && binds tighter than ||, so simulation or offline mode copies the value
                    // even when write protection is on; write protection blocks only the Modbus
                    // case.
                    if (Results == (false) && Device.IsFeatureEnabled("IsModbus") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                       
                        // if it is modbus or simulator, setting the hotitem with the same element name
                        _DeviceWidget.SetValue("EnableMVDTBR", item.Value);
                        // Both items take the same value as PVRApplicationStatus and are marked
                        // hot so the next write sends them together.
                        _DeviceWidget.SetValue("EnableNOC", item.Value);
                        _DeviceWidget.SetHotItem("EnableMVDTBR");
                        _DeviceWidget.SetHotItem("EnableNOC");
                       
                    }
                    else
                    {
                        // check for the write protection error, if it is yes, stop progress to next page
                       if (!DeathByStupidity())
                            return false;
                        // The rejection message joins the write protection reason and the current
                        // time.
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception Execute still returns true, so the caller moves on as if
                // nothing failed.
                log.Error("Exception occured at PVRWrite Operation", ex);
            }
            // return to validation operation for checking execution status
            return true;

        }
    }
}
