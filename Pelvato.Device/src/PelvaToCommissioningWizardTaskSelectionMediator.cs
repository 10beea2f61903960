/*
 * Drives the commissioning wizard's task selection screen from the stored "CWDefaultLaunch" wizard
 * settings. Subscription start hides the download progress bar and loads the settings. After each
 * read, status items without a value are seeded from the settings, each status label shows the
 * resource text for its status, and the default-launch checkbox mirrors the settings. After
 * subscribing, disabled task radio buttons and completed tasks are counted, and once the count
 * reaches a device-dependent threshold, the wizard screen's buttons are changed. A checkbox edit
 * is copied back into the settings object, and each device value change re-decides whether task 8
 * can be selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class PelvaToCommissioningWizardTaskSelectionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set in InitializeSubscription, and again in AfterReadItems if still null. AfterSubscribe
        /// and UserValueChanged read it without a null check, so they depend on one of those having
        /// stored it first.
        /// </summary>
        private CWSettings _CWSettings;

        public bool IsWriteProtected;

        public PelvaToCommissioningWizardTaskSelectionMediator(string name, IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            ProLinkProgressBar prg =
                _DeviceWidget.GetControl("DownloadConfigurationProgressBar") as ProLinkProgressBar;

            prg.Visible = false;

            _DeviceWidget.HideItem("ProgressBarStatus");

            _CWSettings = Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
           
            base.AfterReadItems(source, eventArgs);

            // Loads the settings again if the field is still null at this point, whether because
            // InitializeSubscription has not run or because it got null.
            if (_CWSettings == null)
            {
                _CWSettings = Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
            }

            //disable default launch do not modify fileds 
            if (((ProLink.Core.Device)(Device)).Identity.DeviceTypeCode == (int)NDDADeviceType.RHC)
            {
                _DeviceWidget.GetControl("CommissioningWizardStartDefault");
                // The checkbox item is disabled only for the RHC device type; nothing here enables
                // it again for other types.
                _DeviceWidget.DisableItems(new string[] {"CommissioningWizardStartDefault"});
            }

            foreach (var name in new[] {"Task1CharacterizationWizardStatus",
            "Task2ConfigureIOWizardStatus",
            "Task3SimulateFlowWizardStatus",
            "Task3MassCompensationStatus",
            "Task4PerformloopTestStatus",
            "Task5AnalogTrimStatus",
            "Task6TrimmAOutputsWizardStatus",
            "Task8ConfigureIOWizardStatus",
            "Task3MassCompensationStatus"})
            {

                IProLinkControl control = _DeviceWidget.GetControl(name);

                if (control != null)
                {

                    LabelControl labelControl = control as LabelControl;

                    // An item without a value gets its status from the settings, and that same
                    // status string is used as the resource key for the label text.
                    if (_DeviceWidget.GetItem(name).Value == null)
                    {

                        DataItem item = _DeviceWidget.GetItem(name);

                        switch (name)
                        {
                            case "Task1CharacterizationWizardStatus":
                                item.SetValue(_CWSettings.Task1Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task1Status));
                                break;
                            case "Task2ConfigureIOWizardStatus":
                                item.SetValue(_CWSettings.Task2Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task2Status));
                                break;
                            case "Task3SimulateFlowWizardStatus":
                                item.SetValue(_CWSettings.Task3Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task3Status));
                                break;
                            case "Task4PerformloopTestStatus":
                                item.SetValue(_CWSettings.Task4Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task4Status));
                                break;
                            case "Task5AnalogTrimStatus":
                                item.SetValue(_CWSettings.Task5Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task5Status));
                                break;
                            case "Task6TrimmAOutputsWizardStatus":
                                item.SetValue(_CWSettings.Task6Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task6Status));
                                break;
                            case "Task8ConfigureIOWizardStatus":
                                item.SetValue(_CWSettings.Task8Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task8Status));
                                break;
                            // This name is filled from Task7Status, unlike the other names, whose
                            // task number matches the settings field they read.
                            case "Task3MassCompensationStatus":
                                item.SetValue(_CWSettings.Task7Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task7Status));
                                break;
                        }
                    }
                    else if (_DeviceWidget.GetItem(name) !=  null && _DeviceWidget.GetItem(name).Value != null)
                    {
                        {
                            labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(name).Value.ToString()));
                        }
                    }
                }
            }
            // The flag is written both to the control's checked state and to the item value, so
            // the two agree.
            ProLinkCheckBox checkBox = _DeviceWidget.GetControl("CommissioningWizardStartDefault") as ProLinkCheckBox;
            if (checkBox != null)
            {
                checkBox.SetDataItemChecked(_CWSettings.IsCWDefaultLaunch);
                _DeviceWidget.SetValue("CommissioningWizardStartDefault", _CWSettings.IsCWDefaultLaunch);
            }

            // Runs after all the assignments above and clears the hot marks of every item whose
            // source is "Screen".
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

           // Sums the disabled radio buttons and the completed tasks; the total is compared with
           // the threshold below.
           int count = 0;

            string[] dropdowns = new string[] { };

            dropdowns = new[]
                            {
                                "Task1CharacterizationWizardStatus",
                                "Task2ConfigureIOWizardStatus",
                                "Task6TrimmAOutputsWizardStatus",
                                "Task3MassCompensationStatus",
                                "Task4PerformloopTestStatus",
                                "Task5AnalogTrimStatus",
                                 "Task8ConfigureIOWizardStatus","Task3SimulateFlowWizardStatus"

                            };

            List<IProLinkControl> uicontrol = _DeviceWidget.GetControlList("CWMainScreenRadioButtonLayout");
           
            // Only the first control of the layout is examined, and only if it is a stack layout.
            // Each radio button in it that is disabled adds one to count.
            if (uicontrol.Count > 0 && (uicontrol[0] as ProLinkStackLayout) != null)
            {
                ProLinkStackLayout stackLayout = uicontrol[0] as ProLinkStackLayout;

                IEnumerable<ProLinkRadioButton> radioButonControls = stackLayout.ControlList.Where(x => x is ProLinkRadioButton).OfType<ProLinkRadioButton>();

                foreach (var control in radioButonControls)
                {
                    if (!control.Enabled)
                    {
                        count++;
                    }
                }
            }

            List<IProLinkControl> status = _DeviceWidget.GetControlList("CWStatusLayout");

            if (status.Count > 0 && (status[0] as ProLinkStackLayout) != null)
            {
                ProLinkStackLayout stackLayout = status[0] as ProLinkStackLayout;

                string[] names = new string[stackLayout.ControlList.Count];

                int cnt = 0;

                foreach (IProLinkControl control in stackLayout.ControlList)
                {
                    names[cnt++] = control.Definition.Name;
                }
            }

            foreach (string name in dropdowns)
            {
                LabelControl labelControl = _DeviceWidget.GetControl(name) as LabelControl;

                DataItem item = _DeviceWidget.GetItem(name);

                // Task4 and Task3SimulateFlow are reset from the settings on every subscribe,
                // whatever the item held. They are not among the names that can be counted as
                // completed below.
                if (name == "Task4PerformloopTestStatus" && item != null && labelControl != null)
                {
                    item.SetValue(_CWSettings.Task4Status);
                    labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task4Status));
                }

                if (name == "Task3SimulateFlowWizardStatus" && item != null && labelControl != null)
                {
                    item.SetValue(_CWSettings.Task3Status);
                    labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task3Status));
                }

                if (labelControl != null && item != null && item.Value != null)
                {
                    // Only these five items can add to count, and only when their value is exactly
                    // the string "Completed" under an ordinal, case-sensitive comparison.
                    if (item.Name == "Task1CharacterizationWizardStatus" || item.Name == "Task2ConfigureIOWizardStatus" || item.Name == "Task6TrimmAOutputsWizardStatus" || item.Name == "Task8ConfigureIOWizardStatus" || item.Name == "Task3MassCompensationStatus")
                    {
                        labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(item.Value.ToString()));

                        if (item.Value.ToString() == "Completed")
                        {
                            count++;
                        }
                    }
                }
            }

            // The threshold is 2 for RFT devices and 3 for all others; any count at or above
            // the threshold sets the buttons.
            if (((ProLink.Core.Device)(Device)).Identity.DeviceTypeCode == (int)NDDADeviceType.RFT)
            {
                // For example, an RFT device with one disabled radio button and one completed task
                // reaches 2 and calls SetButtonState(false). A non-RFT device in the same state
                // stays below 3, and its buttons are left as they are.
                if (count >= 2)
                {
                    SetButtonState(false);
                }
            }
            else
            {
                if (count >= 3)
                {
                    SetButtonState(false);
                }   
            }

            // Clears hot marks from source "Screen" after the SetValue calls above, as at the end
            // of AfterReadItems.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Acts on the widget "CommissioningWizardScreen" from the device context, not on this
        /// mediator's own widget. If that widget is absent or is not a WizardWidget, nothing
        /// happens. Both branches pass the same first two arguments and differ only in the third:
        /// true passes false, and false passes true.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IDeviceWidget deviceWidget = Device.Context.GetWidget("CommissioningWizardScreen");
            if (deviceWidget != null)
            {
                WizardWidget wizardWidget = deviceWidget.Widget as WizardWidget;

                if (wizardWidget != null)
                {
                    if (value)
                    {
                        wizardWidget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(false, true, true);
                    }
                }
            }
            
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "CommissioningWizardStartDefault")
            {
                // Convert.ToBoolean treats a null value as false, so a null checkbox value turns
                // default launch off. Only the settings object is updated here, and then the
                // checkbox item's hot mark is cleared.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    _CWSettings.IsCWDefaultLaunch = true;
                }
                else
                {
                    _CWSettings.IsCWDefaultLaunch = false;
                }
                _DeviceWidget.ClearHotItem("CommissioningWizardStartDefault");
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Runs on every device value change, whichever item changed.
            EnableDisableTask8();
        }




        private void EnableDisableTask8()
        {
            IProLinkControl control = _DeviceWidget.GetControl("Task8ConfigureIOWizard");

            if (control != null)
            {
                ProLinkRadioButton task8 = control as ProLinkRadioButton;

                // Without HART the radio button is disabled. With HART and the pressure
                // compensation license it is enabled. With HART but no license it is disabled.
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    _DeviceWidget.DisableControl(task8);
                }
                else if(Device.IsFeatureEnabled("IsHart") && Device.IsFeatureEnabled("IsPressureCompensationLicensed"))
                {
                    _DeviceWidget.EnableControl(task8);
                }
                else
                {
                    _DeviceWidget.DisableControl(task8);
                }
                //task8 should not be disabled for modbus, unlicensed, 58 models

                if (((ProLink.Core.Device)(Device)).Identity.DeviceTypeCode == (int)NDDADeviceType.IFT  && !(Device.IsFeatureEnabled("IsHart")))
                {
                     // This comes after the branches above so that it overrides them: an IFT
                     // device without HART ends up enabled even though the first branch disabled
                     // it.
                     _DeviceWidget.EnableControl(task8);
                }
            }
        }
    }

}
