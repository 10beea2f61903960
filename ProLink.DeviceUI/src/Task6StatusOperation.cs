/*
 * Records progress of the trim-mA-outputs task (task 6) after a trim step. Execute loads the
 * "Task6TrimStatus" settings. For some device types it takes a shortcut that marks one output
 * trimmed and the whole task Completed; otherwise it picks the output from the name of the widget
 * it runs for. Each marked output gets its status item and its label in
 * "Task6TrimmAOutputsWizardWidget" set to Performed, its settings field updated and its radio
 * button background cleared. SetStatus_Partial and SetStatus_Completed update the overall task 6
 * status in the task selection widget and in the "TaskStatus" settings.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    class Task6StatusOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Used only to record the message of an exception thrown inside Execute.
        /// </summary>
        readonly Logger log = LogManager.GetCurrentClassLogger();
        public Task6StatusOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            try
            {
                CWSettings op = Device.Settings.GetCommissioningWizardSettings("Task6TrimStatus");
                // For these type codes only output 1 is handled: it is marked Performed and the
                // task goes straight to Completed with an early return. If the status item is
                // missing, control falls through to the name checks below.
                if (Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 52)
                {
                    IDeviceWidget widget = Device.Context.GetWidget("Task6TrimmAOutputsWizardWidget");

                    DataItem task6Status = widget.GetItem("Task6TrimmAOutputs1Status");
                    if (task6Status != null)
                    {
                        task6Status.SetUserValue("Performed");
                        op.TrimmA1Status = "Performed";
                        (widget.GetControl("Task6TrimmAOutputs1Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                        SetStatus_Completed();
                        SetRadioButtonBackgroundEmpty("mAOutput1ChannelA", widget);
                        return true;
                    }
                }

                // Same shortcut for these two codes, this time with the output 2 status item,
                // label and radio button.
                if (Device.Identity.DeviceTypeCode == 59 || Device.Identity.DeviceTypeCode == 57)
                {
                    IDeviceWidget widget = Device.Context.GetWidget("Task6TrimmAOutputsWizardWidget");

                    DataItem task6Status = widget.GetItem("Task6TrimmAOutputs2Status");
                    if (task6Status != null)
                    {
                        task6Status.SetUserValue("Performed");
                        op.TrimmA1Status = "Performed";
                        (widget.GetControl("Task6TrimmAOutputs2Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                        SetStatus_Completed();
                        SetRadioButtonBackgroundEmpty("mAOutput2ChannelB_C", widget);
                        return true;
                    }

                }

                // Secondary output: mark output 2 and set the task to Partial. Raise it to
                // Completed only if output 1 already reads Performed, the device is not Gen5, and
                // its type code is neither 78 nor 76.
                if (_DeviceWidget.Name == "20mASecondarymAOutputActualWidget")
                {
                    IDeviceWidget widget = Device.Context.GetWidget("Task6TrimmAOutputsWizardWidget");
                    if (widget != null)
                    {
                        DataItem task6StatusOutput2 = widget.GetItem("Task6TrimmAOutputs2Status");
                        DataItem task6StatusOutput1 = widget.GetItem("Task6TrimmAOutputs1Status");

                        if (task6StatusOutput2 != null)
                        {
                            task6StatusOutput2.SetUserValue("Performed");
                            op.TrimmA2Status = "Performed";
                            (widget.GetControl("Task6TrimmAOutputs2Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                            SetStatus_Partial();

                            if (task6StatusOutput1 != null && task6StatusOutput1.Value != null && task6StatusOutput1.Value.ToString() == "Performed" && !Device.IsGen5Device
                                && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 76)
                            {
                                SetStatus_Completed();
                            }

                            SetRadioButtonBackgroundEmpty("mAOutput2ChannelB_C", widget);
                        }
                    }
                }
                else if (_DeviceWidget.Name == "20mATertiarymAOutputActualWidget")
                {
                    IDeviceWidget widget = Device.Context.GetWidget("Task6TrimmAOutputsWizardWidget");
                    if (widget != null)
                    {
                        DataItem task6StatusOutput3 = widget.GetItem("Task6TrimmAOutputs3Status");
                        if (task6StatusOutput3 != null)
                        {
                            task6StatusOutput3.SetUserValue("Performed");
                            op.TrimmA3Status = "Performed";
                            (widget.GetControl("Task6TrimmAOutputs3Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                            SetRadioButtonBackgroundEmpty("mAOutput3ChannelC", widget);
                        }
                    }
                }
                else
                {
                    // Any other widget is treated as output 1. The task becomes Completed when
                    // output 2 is already Performed or has no status item at all, under the same
                    // Gen5 and type code limits. Example: a non-Gen5 device with a type code other
                    // than 78 or 76 and no output 2 item goes to Partial, then to Completed in the
                    // same call.
                    IDeviceWidget widget = Device.Context.GetWidget("Task6TrimmAOutputsWizardWidget");
                    if (widget != null)
                    {
                        DataItem task6StatusOutput1 = widget.GetItem("Task6TrimmAOutputs1Status");
                        DataItem task6StatusOutput2 = widget.GetItem("Task6TrimmAOutputs2Status");

                        if (task6StatusOutput1 != null)
                        {
                            task6StatusOutput1.SetUserValue("Performed");
                            op.TrimmA1Status = "Performed";
                            (widget.GetControl("Task6TrimmAOutputs1Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString("Performed"));
                            SetStatus_Partial();

                            if (task6StatusOutput2 != null && task6StatusOutput2.Value != null && task6StatusOutput2.Value.ToString() == "Performed" && !Device.IsGen5Device
                                && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 76)
                            {
                                SetStatus_Completed();
                            }

                            if (task6StatusOutput2 == null && !Device.IsGen5Device
                                && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 76)
                            {
                                SetStatus_Completed();
                            }

                            SetRadioButtonBackgroundEmpty("mAOutput1ChannelA", widget);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged by its message alone, and Execute
                // still returns true.
                log.Error(ex.Message);
            }
            return true;
        }

        private static void SetRadioButtonBackgroundEmpty(string name, IDeviceWidget widget)
        {
            (widget.GetControl(name) as ProLinkRadioButton).SetBackgroundempty();
        }

        /// <summary>
        /// Writes Partial only when the task selection widget has the task 6 status item; otherwise
        /// the settings are left alone too.
        /// </summary>
        public void SetStatus_Partial()
        {
            DataItem task6StatusOutput = Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task6TrimmAOutputsWizardStatus");

            if (task6StatusOutput != null)
            {
                task6StatusOutput.SetUserValue("Partial");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task6Status = "Partial";
            }
        }

        /// <summary>
        /// Writes Completed to the status item and the settings. It also calls
        /// SetButtonState(false, false, true) on "Task6TrimmAOutputsWizard" when that widget is a
        /// WizardWidget. Callers run it after SetStatus_Partial, so Completed overwrites Partial.
        /// </summary>
        public void SetStatus_Completed()
        {
            var widget = Device.Context.GetWidget("CommissioningWizardTaskSelection");
            DataItem task6StatusOutput = widget.GetItem("Task6TrimmAOutputsWizardStatus");

            if (task6StatusOutput != null)
            {
                task6StatusOutput.SetUserValue("Completed");
                var op = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
                op.Task6Status = "Completed";
                var widget2 = Device.Context.GetWidget("Task6TrimmAOutputsWizard");

                if (widget2 != null)
                {
                    var w = widget2.Widget as WizardWidget;
                    if (w != null)
                        w.SetButtonState(false, false, true);
                }
            }
        }
    }
}
