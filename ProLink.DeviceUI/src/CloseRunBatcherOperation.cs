/*
 * Closes the hosted widget. When the device widget is the run-batcher property grid and the device
 * reports the batcher close as successful, it then launches the batching wizard use case. Success
 * is reported in every path, including when no widget is attached.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class CloseRunBatcherOperation : OperationBase, IOperation
    {
        #region Constructors

        public CloseRunBatcherOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {

        }

        #endregion

        #region Public Methods
        public override bool Execute()
        {

            if (_DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.OnRequestCloseDeviceWidget();

                if (_DeviceWidget.Name == "RunBatcherPropertyGridWidget")
                {
                    // The success flag is read only after the close request has been issued.
                    if (Device.RunBatcherWidgetClose.IsSuccessFull)
                    {
                        LaunchWizard("BatchingWizardScreen");
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This method Launches the Run Batcher UseCase
        /// </summary>
        /// <param name="WizardName"></param>
        private void LaunchWizard(string WizardName)
        {
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }

        #endregion
    }
}
