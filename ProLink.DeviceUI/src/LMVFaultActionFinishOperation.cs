/*
 * Finishes the last-measured-value fault action screen by running the base operation and then
 * syncing the ZeroSeconds and WaitForSeconds radio buttons. When ZeroSeconds is checked and its
 * control is not the default choice, a successful base run is followed by writing 0 to
 * LastMeasuredValueFaultTimeout and checking ZeroSeconds. When ZeroSeconds is not checked, a
 * successful base run checks WaitForSeconds instead.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
    class LMVFaultActionFinishOperation : PropertyGridWriteHotItemsOperation
    {
        public readonly Logger log = LogManager.GetCurrentClassLogger();

        public LMVFaultActionFinishOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            var result = Device.ReadValue<int>("LastMeasuredValueFaultTimeout");
            var zeroSeconds = _DeviceWidget.GetItem("ZeroSeconds");
            if (zeroSeconds != null && Convert.ToBoolean(zeroSeconds.Value))
            {
                var defaultContr = _DeviceWidget.GetControl("ZeroSeconds") as ProLinkRadioButton;
                // When ZeroSeconds is checked but its control is missing or is already the
                // default, nothing is written and Execute falls through to return true.
                if (defaultContr != null && !defaultContr.Definition.IsDefault)
                {
                    bool success = base.Execute();
                    if (success)
                    {
                        var id = new ItemValue()
                        {
                            Name = "LastMeasuredValueFaultTimeout",
                            Value = 0
                        };
                        ItemResult statusResult;
                        DiagnosticInfo diagnostic;
                        var writeResult = Device.Write(new OperationContext(), id, out statusResult, out diagnostic);
                        // If the timeout write fails, false is returned before either radio button
                        // is touched, so both keep their checked states.
                        if (!StatusCode.IsGood(writeResult))
                        {
                            return false;
                        }
                        // Checking one radio button's data item and clearing the other's keeps the
                        // pair consistent with the value just written.
                        defaultContr.SetDataItemChecked(true);
                        var radioSecondsContr = _DeviceWidget.GetControl("WaitForSeconds") as ProLinkRadioButton;
                        if (radioSecondsContr != null) radioSecondsContr.SetDataItemChecked(false);
                    }
                    return success;
                }
            }
            else
            {
                var radioSecondsContr = _DeviceWidget.GetControl("WaitForSeconds") as ProLinkRadioButton;
                bool success = base.Execute();
                if (success)
                {
                    if (radioSecondsContr != null)
                    {
                        radioSecondsContr.SetDataItemChecked(true);
                        var defaultContr = _DeviceWidget.GetControl("ZeroSeconds") as ProLinkRadioButton;
                        if (defaultContr != null) defaultContr.SetDataItemChecked(false);
                    }
                }
                return success;
            }
            return true;
        }
    }
}
