namespace Pelvato.Device
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Controls;
    using ProLink.DeviceUI;

    /// <summary>
    /// This class is designed for External Flow Wizard use case
    /// </summary>
    internal class ExternalFlowOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ExternalFlowOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public ExternalFlowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Overridden Method
        /// </summary>
        /// <returns>true if success.</returns>
        public override bool Execute()
        {
            // The Task3 wizard is preferred. If neither wizard is in the context, nothing opens
            // and the result is still true.
            IDeviceWidget externalFlowWidget = this.Device.Context.GetWidget("Task3SimulateFlowWizard");
            IDeviceWidget externalFlowWidget700 = this.Device.Context.GetWidget("Task7FlowSimulationWizard");
            if (externalFlowWidget != null)
            {
                this.LaunchFirstWidget(externalFlowWidget);
            }
            else if (externalFlowWidget700 != null)
            {
                this.LaunchFirstWidget(externalFlowWidget700);
            }

            return true;
        }

        /// <summary>
        /// Method to launch wizard widget
        /// </summary>
        /// <param name="simulationWidget">wizard widget</param>
        public void LaunchFirstWidget(IDeviceWidget simulationWidget)
        {
            // A widget that is not a WizardWidget is ignored without error.
            if (simulationWidget.Widget is WizardWidget wzw)
            {
                wzw.LaunchFirst();
            }
        }
    }
}
