/*
 * When the baseline wizard widget exists, sets the IsSaveOrLoadButtonClicked definition's value to
 * "1" if that definition is found, then launches the UploadDownloadWidget use case. Returns true
 * in every case, including when no wizard widget exists.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Controls;
using ProLink.Core.UI;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class LoadSaveConfigurationFileOperation : OperationBase, IOperation
    {
        public LoadSaveConfigurationFileOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        
        public override bool Execute()
        {
            IDeviceWidget widget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (widget != null)
            {
                var widgetControl = widget.Widget as WizardWidget;
                var item = Device.GetDataItemDefinition("IsSaveOrLoadButtonClicked");
                if (item != null)
                {
                    item.Value = "1";
                }
                Device.Context.UseCaseController.LaunchUseCase("UploadDownloadWidget");
            }

            return true;
        }
    }
}
