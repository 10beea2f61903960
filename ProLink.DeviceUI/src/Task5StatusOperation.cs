/*
 * Records which loop test has been performed, based on the name of the widget this operation runs
 * for. Execute loads the "Task5LoopTestStatus" settings, then matches the widget name against a
 * fixed list. On a match, the related status item and label in the "Task5SelecttoPerformLoopTest"
 * widget are set to Performed and the matching radio button's background is cleared. The matching
 * settings field is also set to Performed.
 */
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class Task5StatusOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Set by Execute before SetStatusInTask5PerformLoopTestWizard runs, and that method relies
        /// on it being set.
        /// </summary>
        CWSettings _CWSettings;
        public Task5StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            _CWSettings = Device.Settings.GetCommissioningWizardSettings("Task5LoopTestStatus");
            SetStatusInTask5PerformLoopTestWizard();

            return true;

        }

        private void SetStatusInTask5PerformLoopTestWizard()
        {
            // Each widget name maps to one status item, one radio button and one settings field.
            // For example, "ReadMilliampInputWidget" maps to Task5mAInputInput1Status,
            // mAInputInput1 and MAIStatus. The names are distinct, so at most one branch runs, and
            // an unlisted name changes nothing.
            if (_DeviceWidget.Name == "PrimaryOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5mAOutput1Status", "mAOutput1");
                _CWSettings.mAOutput1Status = "Performed";
            }

            if (_DeviceWidget.Name == "SecondaryMAOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5mAOutput2Status", "mAOutput2");
                _CWSettings.mAOutput2Status = "Performed";
            }

            if (_DeviceWidget.Name == "TertiaryMAOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5mAOutput3Status", "mAOutput3");
                _CWSettings.mAOutput3Status = "Performed";
            }
            if (_DeviceWidget.Name == "FrequencyOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5FrequencyOutputStatus", "FrequencyOutput");
                _CWSettings.FOStatus = "Performed";
            }
            if (_DeviceWidget.Name == "SecondaryFrequencyOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5FrequencyOutput2Status", "FrequencyOutput2");
                _CWSettings.FO2Status = "Performed";
            }
            if (_DeviceWidget.Name == "PLTestReadFrequencyInputPropertyGridWidget")
            {
                SetStatus("Task5FrequencyInputStatus", "FrequencyInput");
                _CWSettings.FIStatus = "Performed";
            }
            if (_DeviceWidget.Name == "DiscreteOutputPropertyGridReadOnlyWidget")
            {
                SetStatus("Task5DiscreteOutput1Status", "DiscreteOutput1");
                _CWSettings.DO1Status = "Performed";
            }
            if (_DeviceWidget.Name == "DiscreteOutput2PropertyGridReadOnlyWidget")
            {
                SetStatus("Task5DiscreteOutput2Status", "DiscreteOutput2");
                _CWSettings.DO2Status = "Performed";
            }
            if (_DeviceWidget.Name == "DiscreteOutput3PropertyGridReadOnlyWidget")
            {
                SetStatus("Task5DiscreteOutput3Status", "DiscreteOutput3");
                _CWSettings.DO3Status = "Performed";
            }
            if (_DeviceWidget.Name == "DiscreteInputPropertyGridWidget")
            {
                SetStatus("Task5DiscreteInput1Status", "DiscreteInput1");
                _CWSettings.DI1Status = "Performed";
            }
            if (_DeviceWidget.Name == "DiscreteInput2PropertyGridWidget")
            {
                SetStatus("Task5DiscreteInput2Status", "DiscreteInput2");
                _CWSettings.DI2Status = "Performed";
            }
            if (_DeviceWidget.Name == "ReadMilliampInputWidget")
            {
                SetStatus("Task5mAInputInput1Status", "mAInputInput1");
                _CWSettings.MAIStatus = "Performed";
            }
            
        }

        /// <summary>
        /// The label control is looked up under the same name as the data item. The radio button
        /// background is cleared whether or not the status item exists, and the caller sets the
        /// settings field in either case.
        /// </summary>
        private void SetStatus(string DataItemName, string RadiobuttonName)
        {
            var widget = Device.Context.GetWidget("Task5SelecttoPerformLoopTest");
            var status = widget.GetItem(DataItemName);
            if (status != null)
            {
                status.SetUserValue("Performed");
                (widget.GetControl(DataItemName) as ProLink.Controls.LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                
            }

            (widget.GetControl(RadiobuttonName) as ProLink.Controls.ProLinkRadioButton).SetBackgroundempty();
        }
    }
}
