/*
 * Records which save or restore option the user picked in the wizard as an index on the device.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;

    internal class SaveorRestoreWizardOperation : OperationBase
    {
        #region "Constructor"
        public SaveorRestoreWizardOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion
        
        /// <summary>
        /// Each option item whose value reads "True" sets the index to its place in the array, from
        /// 0 to 5. For example, RestoreConfigFromInternalMemoryWizard gives 3. If more than one
        /// option is true, the last one in the array wins. If none is true, the index keeps its
        /// earlier value. The method always returns true.
        /// </summary>
        public override bool Execute()
        {
            string[] userInputs = { "SaveConfigToInternalMemoryWizard", "SaveDeviceConfigToComputerWizard", "SaveProLinkConfigToComputerWizard",
            "RestoreConfigFromInternalMemoryWizard", "RestoreDeviceConfigFromComputerWizard","RestoreProLinkConfigFromComputerWizard"};

            foreach (string userInput in userInputs)
            {
                DataItem dataItem = _DeviceWidget.GetItem(userInput);
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString() == "True")
                {
                    switch (userInput)
                    {
                        case "SaveConfigToInternalMemoryWizard":
                            Device.SaveorLoadFileConfigurationIndex = 0;
                            break;

                        case "SaveDeviceConfigToComputerWizard":
                            Device.SaveorLoadFileConfigurationIndex = 1;
                            break;

                        case "SaveProLinkConfigToComputerWizard":
                            Device.SaveorLoadFileConfigurationIndex = 2;
                            break;

                        case "RestoreConfigFromInternalMemoryWizard":
                            Device.SaveorLoadFileConfigurationIndex = 3;
                            break;

                        case "RestoreDeviceConfigFromComputerWizard":
                            Device.SaveorLoadFileConfigurationIndex = 4;
                            break;

                        case "RestoreProLinkConfigFromComputerWizard":
                            Device.SaveorLoadFileConfigurationIndex = 5;
                            break;

                    }

                }
            }

            return true;
        }

    }
}
