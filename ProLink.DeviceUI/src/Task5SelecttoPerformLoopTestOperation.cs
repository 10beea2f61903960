/*
 * Launches the test wizards the user ticked on the loop-test page. Execute walks a fixed list of
 * twelve selection items in order. For each item whose value reads "True", it starts the mapped
 * wizard use case through the context's use case controller. Several ticked items start several
 * wizards, in list order.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class Task5SelecttoPerformLoopTestOperation : OperationBase
    {
        public Task5SelecttoPerformLoopTestOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// Always returns true, whether or not any item was ticked or any wizard was launched.
        /// </summary>
        public override bool Execute()
        {          
            // This order is the launch order when several items are ticked. Each name also needs a
            // case in the switch below, or it is silently ignored.
            string[] rawControlNames = new string[] {
                                        "mAOutput1",
                                        "mAOutput2",
                                        "mAOutput3",
                                        "FrequencyOutput",
                                        "FrequencyOutput2",
                                        "FrequencyInput",
                                        "DiscreteOutput1",
                                        "DiscreteOutput2",
                                        "DiscreteOutput3",
                                        "DiscreteInput1",
                                        "DiscreteInput2",
                                        "mAInputInput1",                                      
                                    };
            foreach (string controlName in rawControlNames)
            {
                DataItem dataItem = _DeviceWidget.GetItem(controlName);
                if (dataItem != null)
                {
                    if (dataItem.Value != null)
                    {
                        // Compares the value's string form with "True", which is what a boolean
                        // true gives from ToString. Items that are missing, null or hold any other
                        // value are skipped. Example: with mAOutput2 and DiscreteOutput1 both
                        // true, "mAOutput2Wizard" is launched, then "DO1Wizard".
                        if (dataItem.Value.ToString() == "True")
                        {
                            switch (controlName)
                            {
                                case "mAOutput1":
                                    LaunchWizard ("mAOutput1Wizard");
                                    break;
                                case "mAOutput2":
                                    LaunchWizard("mAOutput2Wizard");
                                    break;
                                case "mAOutput3":
                                    LaunchWizard("mAOutput3Wizard");
                                    break;
                                case "FrequencyOutput":
                                    LaunchWizard("FOWizard");
                                    break;
                                case "FrequencyOutput2":
                                    LaunchWizard("FO2Wizard");
                                    break;
                                case "FrequencyInput":
                                    LaunchWizard("FIWizard");
                                    break;
                                case "DiscreteOutput1":
                                    LaunchWizard("DO1Wizard");
                                    break;
                                case "DiscreteOutput2":
                                    LaunchWizard("DO2Wizard");
                                    break;
                                case "DiscreteOutput3":
                                    LaunchWizard("DO3Wizard");
                                    break;
                                case "DiscreteInput1":
                                    LaunchWizard("DI1Wizard");
                                    break;
                                case "DiscreteInput2":
                                    LaunchWizard("DI2Wizard");
                                    break;
                                case "mAInputInput1":
                                    LaunchWizard("mAInputInput1Wizard");
                                    break;                               
                                default:
                                    break;
                            }
                        }
                    }
                }
             }        
            return true;
        }

        /// <summary>
        /// Passes the use case name to the controller and discards the controller's return value,
        /// so a failed launch does not stop the loop.
        /// </summary>
        private void LaunchWizard(string WizardName)
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
