/*
 * Drives the mA-output trim page of the commissioning wizard. After items are read, it fills up to
 * three trim status labels from the "Task6TrimStatus" settings, choosing which outputs apply by
 * device type. On C4400 devices, it hides or shows the second output according to channel B's
 * assignment and checks this again whenever a device value changes. After subscription, it picks a
 * completion rule by device type (first output only, both outputs, or all labels) and sets the
 * wizard buttons from the trim statuses. The all-labels rule also records the task as Completed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    internal class Task6TrimmAOutputsWizardWidgetMediator : WidgetMediatorBase
    {

        public Task6TrimmAOutputsWizardWidgetMediator(string name,
                                                 IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// The base subscription is set up before the first radio button in the trim layout becomes
        /// the default choice.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            DefaultRadioButtonSelection();
        }

        /// <summary>
        /// Starts by setting the trim wizard's buttons to SetButtonState(false, true, false); the
        /// rules in AfterSubscribe set them from the trim statuses.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
            if (currentWidget != null)
            {
                if (currentWidget.Widget is WizardWidget)
                {
                    (currentWidget.Widget as WizardWidget).SetButtonState(false, true, false);
                }
            }
            CWSettings cwSettings = Device.Settings.GetCommissioningWizardSettings("Task6TrimStatus");
            // Output 1 applies to every device type. Its item gets the stored status as user
            // value, and its label shows the resource string keyed by that status.
            DataItem dataItem1 = _DeviceWidget.GetItem("Task6TrimmAOutputs1Status");
            if (dataItem1 != null)
            {
                dataItem1.SetUserValue(cwSettings.TrimmA1Status);
                (_DeviceWidget.GetControl("Task6TrimmAOutputs1Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString(cwSettings.TrimmA1Status));
            }
            // Output 2 is skipped for Corsemount10 and LFInlineMeter3050; every other device type
            // writes it.
            if (Device.Identity.DeviceTypeCode != (byte)DeviceTypeRange.DeviceTypeCodes.Corsemount10 && Device.Identity.DeviceTypeCode != (byte)DeviceTypeRange.DeviceTypeCodes.LFInlineMeter3050)
            {
                DataItem dataItem2 = _DeviceWidget.GetItem("Task6TrimmAOutputs2Status");
                if (dataItem2 != null)
                {
                    dataItem2.SetUserValue(cwSettings.TrimmA2Status);
                    IProLinkControl TrimmA2StatusControl = _DeviceWidget.GetControl("Task6TrimmAOutputs2Status");

                    // On a C4400, channel B visibility is applied before the label text is set, so
                    // the label can be updated while hidden.
                    if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C4400)
                    {
                        UpdateStatusForOrion(TrimmA2StatusControl);
                    }
                    (TrimmA2StatusControl as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString(cwSettings.TrimmA2Status));
                }


            }

            // A third output is written only for CMF400, CMF400P and CMF300.
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF400 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF400P || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF300)
            {
                DataItem dataItem3 = _DeviceWidget.GetItem("Task6TrimmAOutputs3Status");
                if (dataItem3 != null)
                {
                    dataItem3.SetUserValue(cwSettings.TrimmA3Status);
                    (_DeviceWidget.GetControl("Task6TrimmAOutputs3Status") as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString(cwSettings.TrimmA3Status));
                }
            }
            // Clears only the hot items whose source is "Screen", whereas the loop-test page
            // clears all of them.
            _DeviceWidget.ClearHotItemsBySource("Screen");

        }
        
        /// <summary>
        /// Hides the output 2 status label and the "mAOutput2ChannelB_C" control when
        /// "OutputChannelBTypeAssignment" holds the code of DensityAtReferenceTemperature.
        /// Otherwise it shows both and refreshes the label from Device.ResourceProvider. If the
        /// item, its value or the channel control is missing, visibility stays as it is.
        /// Convert.ToByte throws for a number outside 0 to 255 or a string that is not a number.
        /// </summary>
        private void UpdateStatusForOrion(IProLinkControl Task6TrimmAOutputs2StatusControl)
        {
            CWSettings cwSettings = Device.Settings.GetCommissioningWizardSettings("Task6TrimStatus");
            DataItem dataItem = _DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            IProLinkControl mAOutput2ChannelB_C = _DeviceWidget.GetControl("mAOutput2ChannelB_C");
            if ((dataItem != null) && (dataItem.Value != null) && (mAOutput2ChannelB_C != null))
            {
                if (Convert.ToByte(dataItem.Value) == (byte)MeasurementUnit.MeasurementVariable.DensityAtReferenceTemperature)
                {

                    Task6TrimmAOutputs2StatusControl.Visible = false;
                    mAOutput2ChannelB_C.Visible = false;
                }
                else
                {
                    Task6TrimmAOutputs2StatusControl.Visible = true;
                    (Task6TrimmAOutputs2StatusControl as LabelControl).SetLabel(Device.ResourceProvider.GetString(cwSettings.TrimmA2Status));
                    mAOutput2ChannelB_C.Visible = true;
                }
            }
        }

        /// <summary>
        /// After the base handles a device value change, repeats the C4400 visibility check, so the
        /// output 2 controls follow changes to channel B's assignment.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            IProLinkControl TrimmA2StatusControl = _DeviceWidget.GetControl("Task6TrimmAOutputs2Status");
            if (TrimmA2StatusControl != null)
            {
                if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C4400)
                {
                    UpdateStatusForOrion(TrimmA2StatusControl);
                }
            }
        }
        /// <summary>
        /// Same selection logic as the loop-test page, applied to
        /// "Task6TrimmAOutputsRadioButtonLayout". Only the first layout and its first child are
        /// considered, and nothing happens if either is empty or of another type.
        /// </summary>
        private void DefaultRadioButtonSelection()
        {
            var layoutList = _DeviceWidget.GetControlList("Task6TrimmAOutputsRadioButtonLayout");
            if (layoutList.Count > 0)
            {
                if (layoutList[0] is ProLinkStackLayout)
                {
                    ProLinkStackLayout layout = layoutList[0] as ProLinkStackLayout;
                    if (layout.ControlList.Count > 0)
                    {
                        if (layout.ControlList[0] is ProLinkRadioButton)
                        {
                            ProLinkRadioButton radioButton = layout.ControlList[0] as ProLinkRadioButton;
                            _DeviceWidget.GetItem(radioButton.Definition.Name).Definition.IsDefault = true;
                            radioButton.RadioButtonChecked(true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the base handling first, then picks one completion rule by device type. The first
        /// three branches all use the single-output rule; Gen5 devices and CMF100, H3500D and
        /// CMFS300 use the all-labels rule; every other type uses the two-output rule in the else
        /// branch.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.LFInlineMeter3050)
            {
                Checkfor2200SDevice();
            }
            else if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C300)
            {
                Checkfor2200SDevice();
            }
            else if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.LFInlineMeter2400GIP || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.LFInlineMeter2400GIG)
            {
                Checkfor2200SDevice();
            }
            else if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF100 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.H3500D || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMFS300)
            {
                Checkfor5700Device();
            }
            else
            {
                DataItem dataItem1 = _DeviceWidget.GetItem("Task6TrimmAOutputs1Status");
                DataItem dataItem2 = _DeviceWidget.GetItem("Task6TrimmAOutputs2Status");
                
                // Both items must exist with non-null values for this check to run; when neither
                // is performed, the buttons become SetButtonState(false, true, false).
                if ((dataItem2 != null) && (dataItem2.Value != null) && (dataItem1 != null) && (dataItem1.Value != null))
                {
                    if (dataItem1.Value.ToString() != "Performed" && dataItem2.Value.ToString() != "Performed")
                    {
                        IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                        if (currentWidget != null)
                        {
                            if (currentWidget.Widget is WizardWidget)
                            {
                                (currentWidget.Widget as WizardWidget).SetButtonState(false, true, false);
                            }
                        }
                    }
                }
                // Only when both outputs read "Performed" do the buttons become
                // SetButtonState(false, false, true). If exactly one output is performed, nothing
                // changes and the buttons keep their current state.
                if (dataItem1 != null && dataItem1.Value != null)
                {
                    if (dataItem1.Value.ToString() == "Performed")
                    {
                        // A second output item with a null value counts as not performed.
                        if (dataItem2 != null && dataItem2.Value != null && dataItem2.Value.ToString() == "Performed")
                        {
                            IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                            if (currentWidget != null)
                            {
                                if (currentWidget.Widget is WizardWidget)
                                {
                                    (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                                }
                            }

                        }
                    }
                }
                // These checks run after the two-output rule, so on Enhanced3500 or H3500B without
                // the ChannelBSecondaryOutput feature, the single-output rule decides the final
                // button state.
                if (Device.Identity.DeviceTypeCode == (int)DeviceTypeRange.DeviceTypeCodes.Enhanced3500 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.H3500B)
                {
                    if (!Device.IsFeatureEnabled("ChannelBSecondaryOutput"))
                    {
                        Checkfor2200SDevice();
                    }
                }
                // A C4400 uses the single-output rule when it has the IsSTPInterface feature or
                // lacks ChannelBSecondaryOutput; otherwise the two-output result stands.
                if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C4400)
                {
                    if (Device.IsFeatureEnabled("IsSTPInterface") || !Device.IsFeatureEnabled("ChannelBSecondaryOutput"))
                    {
                        Checkfor2200SDevice();
                    }
                }
            }

        }
        /// <summary>
        /// Single-output rule: the buttons follow only the first output's trim status. A null value
        /// on that item counts as not performed.
        /// </summary>
        public void Checkfor2200SDevice()
        {
            DataItem dataItem1 = _DeviceWidget.GetItem("Task6TrimmAOutputs1Status");
            // When the item exists, exactly one of these two checks applies. If the item is
            // missing, neither runs and the buttons stay as they were.
            if (dataItem1 != null && dataItem1.Value?.ToString() != "Performed")
            {
                IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                if (currentWidget != null)
                {
                    if (currentWidget.Widget is WizardWidget)
                    {
                        (currentWidget.Widget as WizardWidget).SetButtonState(false, true, false);
                    }
                }
            }
            if (dataItem1 != null && dataItem1.Value?.ToString() == "Performed")
            {
                IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                if (currentWidget != null)
                {
                    if (currentWidget.Widget is WizardWidget)
                    {
                        (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                    }
                }
            }

        }
        /// <summary>
        /// All-labels rule: counts the children of the first "Task6TrimmAOutputsLabelLayout" stack
        /// layout whose item value is "Performed" and compares that with the total child count, so
        /// any non-label child prevents a match. Example: three labels, all performed, gives 3 ==
        /// 3. Only the Completed outcome is acted on; otherwise the buttons and status stay as they
        /// are.
        /// </summary>
        public void Checkfor5700Device()
        {
            List<IProLinkControl> controlList = _DeviceWidget.GetControlList("Task6TrimmAOutputsLabelLayout");
            if (controlList.Count > 0)
            {
                if (controlList[0] is ProLinkStackLayout)
                {
                    ProLinkStackLayout layout = controlList[0] as ProLinkStackLayout;
                    int count = 0;
                    foreach (IProLinkControl item in layout.ControlList)
                    {
                        if (item is LabelControl)
                        {
                            LabelControl control = item as LabelControl;
                            DataItem dataItem = _DeviceWidget.GetItem(control.Definition.Name);
                            if (dataItem != null)
                            {
                                if (dataItem.Value != null)
                                {
                                    if (dataItem.Value.ToString() == "Performed")
                                    {
                                        count++;

                                    }
                                }

                            }
                        }
                    }
                    if (layout.ControlList.Count == count)
                    {
                        IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                        if (currentWidget != null)
                        {
                            if (currentWidget.Widget is WizardWidget)
                            {
                                (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                                // Status and settings are written only inside the WizardWidget
                                // check, so if that widget is missing the task is not recorded as
                                // Completed either.
                                setStatus("Completed");
                                Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task6Status = "Completed";
                            }
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Writes to the "Task6TrimmAOutputsWizardStatus" item of the
        /// "CommissioningWizardTaskSelection" widget, which is used without a null check and so
        /// must be registered in the device context.
        /// </summary>
        private void setStatus(string status)
        {
            DataItem dataItem1 = Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task6TrimmAOutputsWizardStatus");
            if (dataItem1 != null)
            {
                dataItem1.SetUserValue(status);
                dataItem1.Value = status;
            }
        }
    }
}
