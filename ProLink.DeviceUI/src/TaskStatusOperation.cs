/*
 * Marks a batching wizard task completed when its screen's operation runs. Execute chooses the
 * task from the current widget's definition name, which covers the Task1 to Task5 screens. It sets
 * the matching status item on the BatchingWizardTaskSelection widget to "Completed" and sets the
 * matching BWTaskNStatus in the "TaskStatus" settings to "Completed".
 * BatchingWizardTaskSelectionMediator later reads those settings to fill status items that have no
 * value. Task6 is completed by Task6ResetBatchTotalScreenStatusOperation instead.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    class TaskStatusOperation : OperationBase, IOperation, IDisposable
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor
        public TaskStatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
            
        }
        #endregion Constructor

        #region Public Methods
        public override bool Execute()
        {

            var task = Device.Context.GetWidget("BatchingWizardTaskSelection");
            var settings = Device.Settings.GetBatchingWizardSettings("TaskStatus");
            try
            {
                // If either the selection widget or the settings object is missing, nothing is
                // marked.
                if (task != null && settings != null)
                {

                    // Example: a widget named "Task4SetTargetScreen" sets
                    // Task4SetTargetWizardStatus and BWTask4Status; names not listed fall through
                    // unchanged.
                    switch (this._DeviceWidget.Definition.Name)
                    {
                        case "Task1ConfigureFlowSourceScreen":
                            task.GetItem("Task1ConfigureFlowSourceWizardStatus").SetUserValue("Completed");
                            settings.BWTask1Status = "Completed";
                            break;
                        case "Task2StagesScreen":
                            task.GetItem("Task2StagesWizardStatus").SetUserValue("Completed");
                            settings.BWTask2Status = "Completed";
                            break;
                        case "Task3ConfigureDiscreteIOScreen":
                            task.GetItem("Task3ConfigureDiscreteIOWizardStatus").SetUserValue("Completed");
                            settings.BWTask3Status = "Completed";
                            break;
                        case "Task4SetTargetScreen":
                            task.GetItem("Task4SetTargetWizardStatus").SetUserValue("Completed");
                            settings.BWTask4Status = "Completed";
                            break;
                        case "Task5SelectDeliveryScreen":
                            task.GetItem("Task5SelectDeliveryWizardStatus").SetUserValue("Completed");
                            settings.BWTask5Status = "Completed";
                            break;

                    }
                }
            }
                
            catch (Exception ex)
            {
                // Any exception, such as one from a null status item, is logged with its message
                // and not rethrown.
                log.Error("Exception captured in BatchingWizardTaskSelectionMediator:: Execute() " + ex.Message);
            }
            // Returns true whether or not a task was marked.
            return true;
        }
        
    #endregion Public Methods
    }
}
