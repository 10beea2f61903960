/*
 * Drives the loop-test selection page of the commissioning wizard. After items are read, it picks
 * which output and input status labels apply to the device's type code and fills each one from the
 * stored "TaskStatus" commissioning settings. After subscription, it counts the labels that read
 * "Performed" and rates the task Completed, Partial or NotStarted. It writes that rating to the
 * task-selection widget and back to the settings, and sets the wizard buttons. Subscription setup
 * also checks the first radio button, so one choice is selected by default.
 */
using System.Collections.Generic;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class Task5SelecttoPerformLoopTestMediator : WidgetMediatorBase
    {
      

        public Task5SelecttoPerformLoopTestMediator(string name,
                                                 IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
      
        /// <summary>
        /// Sets the loop-test wizard's buttons to SetButtonState(false, true, false) before the
        /// status labels are refreshed; a missing or non-wizard widget is skipped.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            IDeviceWidget currentWidget = Device.Context.GetWidget("Task5PerformLoopTestWizard");
            if (currentWidget != null)
            {
                if (currentWidget.Widget is WizardWidget)
                {
                    (currentWidget.Widget as WizardWidget).SetButtonState(false, true, false);
                }
            }
            // Default list of nine status items, used when the device type code matches none of
            // the checks below.
            string[] itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5FrequencyInputStatus",
                                        "Task5DiscreteOutput1Status",
                                        "Task5DiscreteOutput2Status",
                                        "Task5DiscreteOutput3Status",
                                        "Task5DiscreteInput1Status",
                                        "Task5DiscreteInput2Status"
                                    };

            // Each check below is an independent if that replaces the whole list, so if more than
            // one matched, the last would win. Items a device lacks are simply left out of its
            // list, so their labels are never written. Example: a C4400 ends with three names, for
            // mA output 1, mA output 2 and discrete output 1.
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.H3500B || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C300 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C300_POM)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5DiscreteOutput1Status",
                                        "Task5DiscreteOutput2Status",                                      
                                        "Task5DiscreteInput1Status"                                    
                                    };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.B3500E)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5FrequencyOutputStatus",                                       
                                        "Task5DiscreteOutput1Status",                                      
                                        "Task5DiscreteInput1Status",
                                        "Task5mAInputInput1Status"                                    
                                    };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.C4400)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5DiscreteOutput1Status"                                     
                                     };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF400 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMFS200 || Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMFS300)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5mAOutput3Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5FrequencyOutput2Status",
                                        "Task5FrequencyInputStatus",
                                        "Task5DiscreteOutput1Status",
                                        "Task5DiscreteOutput2Status",
                                        "Task5DiscreteOutput3Status",
                                        "Task5DiscreteInput1Status",
                                        "Task5DiscreteInput2Status",
                                        "Task5mAInputInput1Status"
                                    };
            }
           
            if ((byte)Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF400P)
            {
                itemNames = new string[] {
                                        "Task5mAOutput3Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5DiscreteOutput2Status",
                                        "Task5DiscreteInput1Status"
                                    };
            }


            if ((byte)Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF200 || (byte)Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF200P)
            {
                itemNames = new string[] {
                                        "Task5mAOutput2Status",
                                        "Task5DiscreteOutput2Status",
                                        "Task5FrequencyOutputStatus"
                                     };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.H3500D)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5DiscreteOutput1Status"
                                     };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF300)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5mAOutput3Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5FrequencyOutput2Status",
                                        "Task5DiscreteOutput1Status",
                                        "Task5DiscreteOutput2Status",
                                        "Task5DiscreteOutput3Status"
                                     };
            }
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF050)
            {
                itemNames = new string[] {
                                        "Task5mAOutput2Status",
                                        "Task5FrequencyOutput2Status",
                                        "Task5DiscreteOutput1Status"
                                     };
            }
         
            if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.CMF100)
            {
                itemNames = new string[] {
                                        "Task5mAOutput1Status",
                                        "Task5mAOutput2Status",
                                        "Task5FrequencyOutputStatus",
                                        "Task5FrequencyOutput2Status",
                                        "Task5DiscreteOutput1Status",
                                        "Task5DiscreteOutput2Status",
                                        "Task5DiscreteInput1Status"
                                     };
            }
            // The statuses come from the "TaskStatus" commissioning settings, the same settings
            // entry that AfterSubscribe writes Task5Status into.
            CWSettings cwSettings = Device.Settings.GetCommissioningWizardSettings("TaskStatus");
            foreach (string item in itemNames)
            {
                // Maps each item name to its settings property. The default branch ignores any
                // name not listed, so a new item added to a device list also needs a case here.
                switch (item)
                {
                    case "Task5mAOutput1Status":
                        SetStatusLabel(item, cwSettings.mAOutput1Status);
                        break;
                    case "Task5mAOutput2Status":
                        SetStatusLabel(item, cwSettings.mAOutput2Status);
                        break;
                    case "Task5mAOutput3Status":
                        SetStatusLabel(item, cwSettings.mAOutput3Status);
                        break;
                    case "Task5FrequencyOutputStatus":
                        SetStatusLabel(item, cwSettings.FOStatus);
                        break;
                    case "Task5FrequencyOutput2Status":
                        SetStatusLabel(item, cwSettings.FO2Status);
                        break;
                    case "Task5FrequencyInputStatus":
                        SetStatusLabel(item, cwSettings.FIStatus);
                        break;
                    case "Task5DiscreteOutput1Status":
                        SetStatusLabel(item, cwSettings.DO1Status);
                        break;
                    case "Task5DiscreteOutput2Status":
                        SetStatusLabel(item, cwSettings.DO2Status);
                        break;
                    case "Task5DiscreteOutput3Status":
                        SetStatusLabel(item, cwSettings.DO3Status);
                        break;
                    case "Task5DiscreteInput1Status":
                        SetStatusLabel(item, cwSettings.DI1Status);
                        break;
                    case "Task5DiscreteInput2Status":
                        SetStatusLabel(item, cwSettings.DI2Status);
                        break;
                    case "Task5mAInputInput1Status":
                        SetStatusLabel(item, cwSettings.MAIStatus);
                        break;
                    default:
                        break;
                }
            }
    
            _DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// The base subscription is set up first; then the first radio button in the loop-test
        /// layout becomes the default choice.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            DefaultRadioButtonSelection();
        }

        /// <summary>
        /// Looks only at the first control in the "Task5RadioButtonLayout" list and at that
        /// layout's first child. If either list is empty or the type does not match, nothing is
        /// selected. The chosen button's data item is flagged IsDefault before the button is
        /// checked.
        /// </summary>
        private void DefaultRadioButtonSelection()
        {
            var layoutList = _DeviceWidget.GetControlList("Task5RadioButtonLayout");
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
                            radioButton.RadioButtonChecked (true);
                        }
                    }
                }
            }
        }
     
       
        /// <summary>
        /// Writes the status string as both the user value and the current value of the named item.
        /// It then shows the localised text, using the status string itself as the resource key.
        /// Example: "Performed" sets the item value to "Performed" and the label to the resource
        /// string stored under "Performed". Items the widget does not have are skipped.
        /// </summary>
        private void SetStatusLabel(string ControlName,string status)
        {
            DataItem dataItem = _DeviceWidget.GetItem(ControlName);
            if (dataItem != null)
            {
                dataItem.SetUserValue(status);
                dataItem.Value = status;
                (_DeviceWidget.GetControl(ControlName) as LabelControl).SetLabel(_DeviceWidget.ResourceProvider.GetString(status));
            }
        }
        #region Complete state management
        /// <summary>
        /// Rates the loop-test task by counting the status labels whose item value reads exactly
        /// "Performed".
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {           
            int count = 0;
            bool status = false;
            // Only the first control under "Task5StatusLayout" is examined, and only when it is a
            // stack layout; otherwise the count stays zero and the task is rated NotStarted.
            List<IProLinkControl> controlList = _DeviceWidget.GetControlList("Task5StatusLayout");
            if (controlList.Count > 0)
            {
                if (controlList[0] is ProLinkStackLayout)
                {
                    ProLinkStackLayout layout = controlList[0] as ProLinkStackLayout;
                    // Children that are not labels, have no data item or have a null value are
                    // never counted as performed.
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
                                        status = true;
                                        count++;
                                    }
                                }

                            }
                        }
                    }
                    // The count is compared with all children of the layout, not only labels, so
                    // Completed needs every child to be a performed label. Example: six labels
                    // with six performed gives Completed, with two performed gives Partial, and
                    // with none gives NotStarted. An empty layout gives 0 == 0 and is rated
                    // Completed.
                    if (layout.ControlList.Count == count)
                    {
                        // On completion, the buttons change, the status goes to the task-selection
                        // widget and to the settings, and the method returns early, which skips
                        // the hot-item clear at the end.
                        ApplyButtonState();
                        setStatus("Completed");
                        Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task5Status = "Completed";
                        return;
                    }
                }
            }
            // status becomes true as soon as one label is performed, so any progress short of all
            // labels is reported as Partial.
            if (status)
            {
                setStatus("Partial");
                Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task5Status = "Partial";
            }
            else
            {
                setStatus("NotStarted");
                Device.Settings.GetCommissioningWizardSettings("TaskStatus").Task5Status = "NotStarted";
            }
            _DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// Sets the loop-test wizard's buttons to SetButtonState(false, false, true); skipped when
        /// that widget is missing or is not a WizardWidget.
        /// </summary>
        private void ApplyButtonState()
        {
            IDeviceWidget currentWidget = Device.Context.GetWidget("Task5PerformLoopTestWizard");
            if (currentWidget != null)
            {
                if (currentWidget.Widget is WizardWidget)
                {
                    (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                }
            }
        }

        /// <summary>
        /// Writes the rating to the "Task5PerformLoopTestWizardStatus" item of the
        /// "CommissioningWizardTaskSelection" widget, as both user value and value. That widget is
        /// dereferenced directly, so it must exist in the device context when this runs.
        /// </summary>
        private void setStatus(string status)
        {
            DataItem dataItem1 = Device.Context.GetWidget("CommissioningWizardTaskSelection").GetItem("Task5PerformLoopTestWizardStatus");
            if (dataItem1 != null)
            {
                dataItem1.SetUserValue(status);
                dataItem1.Value = status;
            }
        }
        #endregion
    }
}
