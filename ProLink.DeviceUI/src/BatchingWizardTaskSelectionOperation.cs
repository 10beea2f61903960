/*
 * Launches a wizard use case for each batching task whose checkbox item is ticked on the current
 * widget. Execute walks the six task names in a fixed order and counts an item as ticked only when
 * its value's string form is exactly "True". It hands that same name to the use-case controller
 * through LaunchWizard, and it returns true whatever happened.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    class BatchingWizardTaskSelectionOperation : OperationBase, IOperation, IDisposable
    {
        #region Constructor
        public BatchingWizardTaskSelectionOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #endregion Constructor

        public override bool Execute()
        {
            // Each string is both the checkbox item name and the use-case name, and this order
            // sets the launch order: ticking Task2 and Task5 launches Task2 first.
            var taskSelected = new string[] {
                                        "Task1ConfigureFlowSourceWizard" ,
                                        "Task2StagesWizard",
                                        "Task3ConfigureDiscreteIOWizard",
                                        "Task4SetTargetWizard",
                                        "Task5SelectDeliveryWizard",
                                        "Task6ResetBatchTotalWizard"
                                        };            
            foreach (string name in taskSelected)
            {
                var chckbox = _DeviceWidget.GetItem(name);
                if (chckbox != null && chckbox.Value != null)
                {
                    // The comparison is case-sensitive on ToString(); a bool true gives "True", so
                    // it matches, while a string "true" does not.
                    if (chckbox.Value.ToString() == "True")
                    {
                        // Every case passes the name unchanged, so a new task needs both an entry
                        // in the array and a case here.
                        switch (name)
                        {
                            case "Task1ConfigureFlowSourceWizard":
                                LaunchWizard("Task1ConfigureFlowSourceWizard");
                                break;
                            case "Task2StagesWizard":
                                LaunchWizard("Task2StagesWizard");
                                break;
                            case "Task3ConfigureDiscreteIOWizard":
                                LaunchWizard("Task3ConfigureDiscreteIOWizard");
                                break;
                            case "Task4SetTargetWizard":
                                LaunchWizard("Task4SetTargetWizard");
                                break;
                            case "Task5SelectDeliveryWizard":
                                LaunchWizard("Task5SelectDeliveryWizard");
                                break;
                            case "Task6ResetBatchTotalWizard":
                                LaunchWizard("Task6ResetBatchTotalWizard");
                                break;
                        }
                    }
                }
            }
            // Returns true even when nothing was ticked.
            return true;
        }
        /// <summary>
        /// Passes the name straight to the context's use-case controller.
        /// </summary>
        private void LaunchWizard(string WizardName)
        {            
            this.Device.Context.UseCaseController.LaunchUseCase(WizardName);          
        }
    }
}
