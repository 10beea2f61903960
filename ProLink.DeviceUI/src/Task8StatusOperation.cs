/*
 * Each operation marks one commissioning task as completed. It looks up the task selection screen,
 * returns early if that screen is absent, and points _DeviceWidget at it. If the task's status
 * item exists, it sets the item's user value to "Completed" and writes the matching field in the
 * "TaskStatus" settings group, so the screen and the stored status change together or not at all.
 * Each Execute returns true on every path that finishes, so a caller cannot tell whether anything
 * was updated. The operations share no state beyond the screen and the settings group, and need no
 * call order among themselves.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Marks the transmitter clock task as completed on the task selection screen and in the stored
    /// task status.
    /// </summary>
    class Task8StatusOperation : OperationBase, IOperation
    {
        public Task8StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // Replaces the original widget, and skips if the task selection screen is not found.
            if (widget == null)
                return true;
            _DeviceWidget = widget;
            // This item name has no "Wizard" in it, unlike the use case name
            // "Task8ConfigureTransmitterClockWizard" that the task selection operation launches
            // for this task.
            var task8Status = _DeviceWidget.GetItem("Task8ConfigureTransmitterClockStatus");

            if (task8Status != null)
            {
                task8Status.SetUserValue("Completed");
                // The settings group is fetched only after the item is found, so a screen without
                // this row leaves Task8Status untouched.
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task8Status = "Completed";
            }
            return true;
        }
    }

    /// <summary>
    /// Gen5 variant of task 9: it writes Task9Status_Gen5 and leaves Task9Status alone.
    /// </summary>
    class Task9StatusOperation_Gen5 : OperationBase, IOperation
    {
        public Task9StatusOperation_Gen5(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            // Returning here leaves both the screen and Task9Status_Gen5 unchanged, yet still
            // reports true.
            if (widget == null)
                return true;
            _DeviceWidget = widget;
            // The task selection operation checks the item without the "Status" suffix to decide
            // whether to launch this wizard.
            var task9Status = _DeviceWidget.GetItem("Task9ConfigureTransmitterAndSensorWizardStatus");

            if (task9Status != null)
            {
                task9Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task9Status_Gen5 = "Completed";
            }
            return true;
        }
    }

    /// <summary>
    /// Marks the network settings task as completed in Task9Status.
    /// </summary>
    class Task9StatusOperation : OperationBase, IOperation
    {
        public Task9StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            if (widget == null)
                return true;
            _DeviceWidget = widget;
            // The network settings and transmitter-and-sensor variants of task 9 read different
            // items, so a screen carrying only one of them updates only its own field.
            var task9Status = _DeviceWidget.GetItem("Task9ConfigureNetworkSettingsWizardStatus");

            if (task9Status != null)
            {
                task9Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task9Status = "Completed";
            }
            return true;
        }
    }

    /// <summary>
    /// Legacy variant of task 8: it writes Task8Status_Legacy and leaves Task8Status alone.
    /// </summary>
    class Task8StatusOperation_Legacy : OperationBase, IOperation
    {
        public Task8StatusOperation_Legacy(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            if (widget == null)
                return true;
            _DeviceWidget = widget;
            // This item differs from "Task8ConfigureTransmitterClockStatus", so the clock and
            // legacy task 8 rows are tracked separately on the same screen.
            var task8Status = _DeviceWidget.GetItem("Task8ConfigureTransmitterAndSensorWizardStatus");

            if (task8Status != null)
            {
                task8Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task8Status_Legacy = "Completed";
            }
            return true;
        }
    }

    /// <summary>
    /// Marks task 10 as completed; the local variable name refers to task 9 but the item is task
    /// 10.
    /// </summary>
    class Task10StatusOperation : OperationBase, IOperation
    {
        public Task10StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            if (widget == null)
                return true;
            _DeviceWidget = widget;
            // A missing item skips the settings write, and Execute still returns true.
            var task9Status = _DeviceWidget.GetItem("Task10ConfigureTransmitterAndSensorWizardStatus");

            if (task9Status != null)
            {
                task9Status.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task10Status = "Completed";
            }
            return true;
        }
    }
}
