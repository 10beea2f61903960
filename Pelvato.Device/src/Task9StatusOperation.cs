namespace Pelvato.Device
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    /// <summary>
    /// Marks the configure I/O wizard task as completed on the commissioning wizard task selection
    /// </summary>
    internal class Task9StatusOperation : OperationBase, IOperation
    {
        /// <summary>Initializes a new instance of the <see cref="Task9StatusOperation" /> class.</summary>
        /// <param name="DeviceDataConfiguration">The device data.</param>
        public Task9StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>Executes this instance.</summary>
        /// <returns>Returns <see cref="bool" />value true if successful.</returns>
        public override bool Execute()
        {
            // Does nothing when the wizard widget or its task item is absent, and still returns
            // true.
            IDeviceWidget commissioningWizardTaskSelection = Device.Context.GetWidget("CommissioningWizardTaskSelection");

            if (commissioningWizardTaskSelection != null)
            {
                DataItem task8Status = commissioningWizardTaskSelection.GetItem("Task8ConfigureIOWizardStatus");

                if (task8Status != null)
                {
                    // The item and the stored wizard settings are both set so the shown status and
                    // the saved status stay the same. RefreshAsync is not awaited.
                    task8Status.SetUserValue("Completed");
                    Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task8Status = "Completed";
                    commissioningWizardTaskSelection.RefreshAsync();
                }
            }

            return true;
        }
    }
}
