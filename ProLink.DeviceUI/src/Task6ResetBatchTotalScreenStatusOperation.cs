/*
 * Completes the reset-batch-total task and moves on to the run screen. Execute switches
 * _DeviceWidget to the BatchingWizardTaskSelection widget. It marks Task6 "Completed" on that
 * widget's item and in the "TaskStatus" settings, and sets RunBatcherWidgetClose.IsSuccessFull. It
 * then writes EnableDiscreteBatchResetOnStart back with its current value, logging a status that
 * is not good. Finally it checks No or Yes to match, closes Task6ResetBatchTotalScreen and
 * launches RunBatcherPropertyGridWidget.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    class Task6ResetBatchTotalScreenStatusOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor
        public Task6ResetBatchTotalScreenStatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #endregion Constructor

        #region Public Methods
        public override bool Execute()
        {
            var task = Device.Context.GetWidget("BatchingWizardTaskSelection");
            // From here on, every _DeviceWidget lookup, including EnableControl's, goes to the
            // selection widget, so the No and Yes controls are looked up there.
            _DeviceWidget = task;
            var taskVariable = _DeviceWidget.GetItem("Task6ResetBatchTotalWizardStatus");
            if (taskVariable != null)
            {
                // The settings update and the success flag share this guard, so a missing status
                // item skips all three.
                taskVariable.SetUserValue("Completed");
                Device.Settings.GetBatchingWizardSettings("TaskStatus").BWTask6Status = "Completed"; 
                Device.RunBatcherWidgetClose.IsSuccessFull = true;
            }          
            
            var resetOnStart = this.Device.ReadValue<ushort>("EnableDiscreteBatchResetOnStart");
            
            var status = Device.Write("EnableDiscreteBatchResetOnStart", resetOnStart);
            
            // A failed write is only logged; closing and launching still go ahead.
            if (!StatusCode.IsGood(status))
            {
                log.Error("Failed to write EnableDiscreteBatchResetOnStart" + status);
            }

            // Values other than 0 or 1 leave both buttons as they are.
            if (resetOnStart == 0)
            {
                EnableControl("No", true);
                EnableControl("Yes", false);
            }
            if (resetOnStart == 1)
            {
                EnableControl("No", false);
                EnableControl("Yes", true);
            }
            // The screen is closed before the next use case is launched.
            Device.Context.GetWidget("Task6ResetBatchTotalScreen").Widget.OnRequestCloseDeviceWidget();

            LaunchWizard("RunBatcherPropertyGridWidget");
         
            // Returns true even when the write failed.
            return true;
        }
        private void LaunchWizard(string WizardName)
        {
            this.Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }

        private void EnableControl(string itemName, bool enable)
        {
            IProLinkControl control = _DeviceWidget.GetControl(itemName);

            if (control != null)
            {
                (control as ProLink.Controls.ProLinkRadioButton).SetProLinkRadioButtonChecked(enable);
            }
        }
        #endregion Public Methods


        
    }
}
