/*
 * Drives the commissioning wizard's task-selection screen for a connected device. When the
 * subscription starts, it hides the progress display, loads the stored wizard settings, and copies
 * the device's write-protection flag into a checkbox. After each read, it fills the task status
 * labels from live values, or from the stored settings while a value is still null, and syncs the
 * default-launch checkbox. After subscribing, it enables or disables task buttons, builds the
 * status list for the device type and protocol, and counts finished or unavailable tasks; if that
 * count equals the list length, it switches the wizard buttons. _CWSettings is loaded in
 * InitializeSubscription and then read and changed by the other handlers, so that method must run
 * before them.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator between the task-selection widget and the device. _DeviceWidget and Device are used
    /// throughout but declared in WidgetMediatorBase, and each handler below calls its base version
    /// before doing its own work.
    /// </summary>
    class CommissioningWizardTaskSelectionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Class Holds task status value.
        /// </summary>
        private readonly CommissioningWizardTaskStatus CommissioningWizardTaskStatus;
        /// <summary>
        /// Stored wizard settings under the key "CWDefaultLaunch": per-task status strings and the
        /// IsCWDefaultLaunch flag. It stays null until InitializeSubscription assigns it, and
        /// AfterReadItems and UserValueChanged dereference it without a check.
        /// </summary>
        private CWSettings _CWSettings;
        /// <summary>
        /// Snapshot of the device's "EnableWriteProtection" value taken in InitializeSubscription.
        /// BeforeCloseWidget writes it back, so the device ends with this value unless outside code
        /// changes the public field first.
        /// </summary>
        public bool IsWriteProtected = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommissioningWizardTaskSelectionMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public CommissioningWizardTaskSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            CommissioningWizardTaskStatus = new CommissioningWizardTaskStatus();
        }

        /// <summary>
        /// Prepares the screen before any data arrives. It also loads the settings and the
        /// write-protection snapshot that the later handlers depend on.
        /// </summary>
        public override void InitializeSubscription()
        {

            (_DeviceWidget.GetControl("DownloadConfigurationProgressBar") as ProLinkProgressBar).Visible = false;
            // Hides the text status that goes with the progress bar, so neither shows until a
            // configuration download uses them.
            _DeviceWidget.HideItem("ProgressBarStatus");
            // The same settings object supplies the fallback task statuses in AfterReadItems and
            // the default-launch state shown in its checkbox.
            _CWSettings = Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
            // A synchronous device read; whatever value it returns here is what BeforeCloseWidget
            // writes back when the screen closes.
            IsWriteProtected = GetWriteProtection();
            var ctrlWriteProtection = _DeviceWidget.GetControl("WriteProtectionPermission");
            // Not every layout has this checkbox, so it is updated only when the control is found.
            if(ctrlWriteProtection != null)
            {
                (ctrlWriteProtection as ProLinkCheckBox).SetDataItemChecked(IsWriteProtected);
                (ctrlWriteProtection as ProLinkCheckBox).SetBackgroundempty();
            }

            // For type 65 with FrequencyInputOnly, task 2 is preselected, task 1 is cleared and
            // disabled, and task 7 is cleared and disabled when present. This agrees with the
            // type-65 status lists in AfterSubscribe, which leave out
            // Task1CharacterizationWizardStatus in this case.
            if (this.Device.Identity.DeviceTypeCode == 65 && Device.IsFeatureEnabled("FrequencyInputOnly"))
            {

                var task2 = _DeviceWidget.GetControl("Task2ConfigureIOWizard") as ProLinkRadioButton;
                task2.SetDataItemChecked(true);
                var task1 = _DeviceWidget.GetControl("Task1CharacterizationWizard") as ProLinkRadioButton;
                task1.SetDataItemChecked(false);
                task1.SetDataItemEnabled(false);
                var task7 = _DeviceWidget.GetControl("Task7ZeroCalibrationWizard") as ProLinkRadioButton;
                // Task 7 is missing from some layouts, so it is guarded, unlike tasks 1 and 2
                // above.
                if (task7 != null)
                {
                    task7.SetDataItemChecked(false);
                    task7.SetDataItemEnabled(false);
                }
            }
        }

        /// <summary>
        /// Refreshes task status labels after a read completes. Any value not yet read from the
        /// device is seeded from the stored settings, so the screen shows the last known status
        /// instead of a blank.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);

            // Recomputes which task radio buttons are enabled, for Gen5 devices and types 78 and
            // 76. The matching check in AfterSubscribe also includes type 79.
            if (Device.IsGen5Device
                || Device.Identity.DeviceTypeCode == 78
                || Device.Identity.DeviceTypeCode == 76
                
                )
            {
                EnableDisbaleTasks();
            }

            // Every status item name any layout might use. Names with no control on the current
            // screen are skipped by the null check below, so one list serves all device layouts.
            var itemList = new string[] {
                "Task1CharacterizationWizardStatus",
                "Task2ConfigureIOWizardStatus",
                "Task3ConfigureDigitalCommunicationWizardStatus",
                "Task4ConfigureFaultActionWizardStatus",
                "Task5PerformLoopTestWizardStatus",
                "Task6TrimmAOutputsWizardStatus",
                "Task7ZeroCalibrationWizardStatus",
                "Task8ConfigureTransmitterClockStatus",
                "Task9ConfigureNetworkSettingsWizardStatus",
                "Task10ConfigureTransmitterAndSensorWizardStatus",
                 "Task9ConfigureTransmitterAndSensorWizardStatus",
                "Task8ConfigureTransmitterAndSensorWizardStatus"
                
               
            };
            // Each status either takes its displayed text from the live data item or, while that
            // item is still null, gets both item and label from _CWSettings.
            foreach (var item in itemList)
            {
                var control = _DeviceWidget.GetControl(item);
                if (control != null)
                {
                    //Value will be null on INIT
                    if (_DeviceWidget.GetItem(item).Value == null)
                    {
                        // Example: if Task2ConfigureIOWizardStatus is null and
                        // _CWSettings.Task2Status is "Completed", the item is set to "Completed"
                        // and the label shows the resource string looked up with the key
                        // "Completed".
                        DataItem itm = _DeviceWidget.GetItem(item);
                        // The control is assumed to be a LabelControl; the status text is set
                        // through SetLabelText.
                        var ctrl = (control as LabelControl);
                        // Maps each item name to its settings property.
                        // Task8ConfigureTransmitterAndSensorWizardStatus reads Task8Status_Legacy
                        // and Task9ConfigureTransmitterAndSensorWizardStatus reads
                        // Task9Status_Gen5, separate from Task8ConfigureTransmitterClockStatus and
                        // Task9ConfigureNetworkSettingsWizardStatus, which read Task8Status and
                        // Task9Status.
                        switch (item)
                        {
                            case "Task1CharacterizationWizardStatus":
                                itm.SetValue(_CWSettings.Task1Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task1Status));
                                break;
                            case "Task2ConfigureIOWizardStatus":
                                itm.SetValue(_CWSettings.Task2Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task2Status));
                                break;
                            case "Task3ConfigureDigitalCommunicationWizardStatus":
                                itm.SetValue(_CWSettings.Task3Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task3Status));
                                break;
                            case "Task4ConfigureFaultActionWizardStatus":
                                itm.SetValue(_CWSettings.Task4Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task4Status));
                                break;
                            case "Task5PerformLoopTestWizardStatus":
                                itm.SetValue(_CWSettings.Task5Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task5Status));
                                break;
                            case "Task6TrimmAOutputsWizardStatus":
                                itm.SetValue(_CWSettings.Task6Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task6Status));
                                break;
                            case "Task7ZeroCalibrationWizardStatus":
                                itm.SetValue(_CWSettings.Task7Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task7Status));
                                break;
                            case "Task8ConfigureTransmitterClockStatus":
                                itm.SetValue(_CWSettings.Task8Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task8Status));
                                break;
                            case "Task9ConfigureNetworkSettingsWizardStatus":
                                itm.SetValue(_CWSettings.Task9Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task9Status));
                                break;
                            // Names that appear in the list above but have no case here would
                            // leave the item and label unchanged; every listed name has a case.
                            case "Task8ConfigureTransmitterAndSensorWizardStatus":
                                itm.SetValue(_CWSettings.Task8Status_Legacy);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task8Status_Legacy));
                                break;
                            case "Task9ConfigureTransmitterAndSensorWizardStatus":
                                itm.SetValue(_CWSettings.Task9Status_Gen5);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task9Status_Gen5));
                                break;
                            case "Task10ConfigureTransmitterAndSensorWizardStatus":
                                itm.SetValue(_CWSettings.Task10Status);
                                ctrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.Task10Status));
                                break;
                        }

                    }
                    else
                    {
                        // The status value is used as a resource key, so the label shows the
                        // localized text for the status string, not the raw value.
                        if (_DeviceWidget.GetItem(item) != null && _DeviceWidget.GetItem(item).Value != null)
                        {
                            (control as LabelControl).SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(item).Value.ToString()));
                        }
                        
                    }
                }

            }

            // The default-launch checkbox is set both as a control and as the data item, so the
            // screen and the item value agree with _CWSettings.IsCWDefaultLaunch.
            var overAllStatus = _DeviceWidget.GetControl("CommissioningWizardStartDefault") as ProLinkCheckBox;
            if (overAllStatus != null)
            {
                overAllStatus.SetDataItemChecked(_CWSettings.IsCWDefaultLaunch);
                this._DeviceWidget.SetValue("CommissioningWizardStartDefault", _CWSettings.IsCWDefaultLaunch);
            }
            // Runs after the status items and checkbox were set by code, clearing hot items
            // recorded with the source "Screen"; AfterSubscribe ends with the same call.
            _DeviceWidget.ClearHotItemsBySource("Screen");

        }


        /// <summary>
        /// The base close logic runs first, then the write-protection snapshot taken when the
        /// screen opened is written back to the device.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            SetWriteProtection(IsWriteProtected);
        }

        /// <summary>
        /// Writes the "EnableWriteProtection" parameter to the device. It is called from
        /// BeforeCloseWidget with the stored snapshot.
        /// </summary>
        public void SetWriteProtection(bool value)
        {           
           Device.Write("EnableWriteProtection", value);           
        }

        /// <summary>
        /// Reads the same "EnableWriteProtection" parameter as a Boolean. InitializeSubscription
        /// uses it to fill IsWriteProtected and the checkbox.
        /// </summary>
        public Boolean GetWriteProtection()
        {
            
            return Device.ReadValue<Boolean>("EnableWriteProtection");
        }

        /// <summary>
        /// After subscribing, picks the list of status items that apply to this device and counts
        /// how many tasks are done. Disabled task buttons on the Gen5 path also count, and when the
        /// count equals the list length, the wizard buttons are switched through
        /// SetButtonState(false).
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            base.AfterSubscribe(sender, eventArgs);

            // Same enablement pass as in AfterReadItems, here also for type 79.
            if (Device.IsGen5Device
                || Device.Identity.DeviceTypeCode == 78
                || Device.Identity.DeviceTypeCode == 76
                || Device.Identity.DeviceTypeCode == 79
                )
            {
                EnableDisbaleTasks();
            }
            // Counts completed status labels, plus disabled task radio buttons on the Gen5 path;
            // it is compared with the list length at the end.
            var itemCount = 0;
            string[] itemList = new string[]{};

            // Default lists by protocol. Modbus gets all twelve names, offline drops tasks 5, 6
            // and 7 (nine names), and any other connection drops task 7 (eleven names). The
            // device-type blocks below may replace the whole array, and the last matching block
            // wins.
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                itemList = new string[] {
                    "Task1CharacterizationWizardStatus",
                    "Task2ConfigureIOWizardStatus",
                    "Task3ConfigureDigitalCommunicationWizardStatus",
                    "Task4ConfigureFaultActionWizardStatus",
                    "Task5PerformLoopTestWizardStatus",
                    "Task6TrimmAOutputsWizardStatus",
                    "Task7ZeroCalibrationWizardStatus",
                    "Task8ConfigureTransmitterClockStatus",
                    "Task9ConfigureNetworkSettingsWizardStatus",
                    "Task10ConfigureTransmitterAndSensorWizardStatus",
                    "Task9ConfigureTransmitterAndSensorWizardStatus",
                    "Task8ConfigureTransmitterAndSensorWizardStatus"
                };
            }
            else if (Device.IsFeatureEnabled("IsOffline"))
            {
                itemList = new string[] {
                    "Task1CharacterizationWizardStatus",
                    "Task2ConfigureIOWizardStatus",
                    "Task3ConfigureDigitalCommunicationWizardStatus",
                    "Task4ConfigureFaultActionWizardStatus",
                    "Task8ConfigureTransmitterClockStatus",
                    "Task9ConfigureNetworkSettingsWizardStatus",
                    "Task10ConfigureTransmitterAndSensorWizardStatus",
                    "Task9ConfigureTransmitterAndSensorWizardStatus",
                    "Task8ConfigureTransmitterAndSensorWizardStatus"
                };
            }
            else
            {
                itemList = new string[] {
                    "Task1CharacterizationWizardStatus",
                    "Task2ConfigureIOWizardStatus",
                    "Task3ConfigureDigitalCommunicationWizardStatus",
                    "Task4ConfigureFaultActionWizardStatus",
                    "Task5PerformLoopTestWizardStatus",
                    "Task6TrimmAOutputsWizardStatus",
                    "Task8ConfigureTransmitterClockStatus",
                    "Task9ConfigureNetworkSettingsWizardStatus",
                    "Task10ConfigureTransmitterAndSensorWizardStatus",
                    "Task9ConfigureTransmitterAndSensorWizardStatus",
                    "Task8ConfigureTransmitterAndSensorWizardStatus"
                };
            }

            // Types 361, 37, 41, 42, 39, 38, 58 and 52 use tasks 1 to 4 plus
            // Task8ConfigureTransmitterAndSensorWizardStatus. Modbus adds tasks 5, 6 and 7, the
            // non-offline default adds 5 and 6, and offline adds nothing.
            if ((Device.Identity.DeviceTypeCode == 361 ||
                Device.Identity.DeviceTypeCode == 37 ||
                Device.Identity.DeviceTypeCode == 41 ||
                Device.Identity.DeviceTypeCode == 42 ||
                Device.Identity.DeviceTypeCode == 39 ||
                Device.Identity.DeviceTypeCode == 38) || Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 52)
            {
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        "Task7ZeroCalibrationWizardStatus",
                        "Task8ConfigureTransmitterAndSensorWizardStatus"
                       
                    };
                }
                else if (Device.IsFeatureEnabled("IsOffline"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        
                        "Task8ConfigureTransmitterAndSensorWizardStatus"
                       
                    };
                }
                else
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        
                        "Task8ConfigureTransmitterAndSensorWizardStatus"
                       
                    };
                }
            }



            // Types 22, 57 and 59 never list task 3 and have no offline case. An offline
            // connection gets the non-Modbus list, which still includes tasks 5 and 6.
            if (Device.Identity.DeviceTypeCode == 22 ||
                Device.Identity.DeviceTypeCode == 57 ||
                Device.Identity.DeviceTypeCode == 59)
            {
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        "Task7ZeroCalibrationWizardStatus",
                        "Task8ConfigureTransmitterAndSensorWizardStatus"
                       
                    };
                }                
                else
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",                        
                        "Task8ConfigureTransmitterAndSensorWizardStatus"
                       
                    };
                }
            }


            // Type 65 with FrequencyInputOnly omits task 1 in every protocol case, in line with
            // InitializeSubscription disabling that radio button.
            if (Device.Identity.DeviceTypeCode == 65 && Device.IsFeatureEnabled("FrequencyInputOnly"))
            {
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    itemList = new string[] {
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        "Task7ZeroCalibrationWizardStatus",
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else if (Device.IsFeatureEnabled("IsOffline"))
                {
                    itemList = new string[] {
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                       
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else
                {
                    itemList = new string[] {
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",                        
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
            }
            else if (Device.Identity.DeviceTypeCode == 65 && !Device.IsFeatureEnabled("FrequencyInputOnly"))
            {
                // Type 65 without FrequencyInputOnly uses the same lists as the branch above, plus
                // Task1CharacterizationWizardStatus at the front.
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        "Task7ZeroCalibrationWizardStatus",
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else if (Device.IsFeatureEnabled("IsOffline"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                       
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",                       
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
            }

            // Types 44, 43, 54, 55 and 50 list tasks 1, 2, 4 and
            // Task8ConfigureTransmitterAndSensorWizardStatus; only Modbus adds task 7. The offline
            // and default lists are identical.
            if(Device.Identity.DeviceTypeCode == 44 || 
               Device.Identity.DeviceTypeCode == 43 ||
               Device.Identity.DeviceTypeCode == 54 ||
               Device.Identity.DeviceTypeCode == 55 ||
               Device.Identity.DeviceTypeCode == 50)
            {
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task7ZeroCalibrationWizardStatus",
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else if (Device.IsFeatureEnabled("IsOffline"))
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                       
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
                else
                {
                    itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                                    
                        "Task8ConfigureTransmitterAndSensorWizardStatus"

                    };
                }
            }

            // Type 61 lists never include a task 8 entry. With OrionCDM, Modbus lists tasks 1 to
            // 7; without it, Modbus stops at task 6. Offline always stops at task 4.
            if (Device.Identity.DeviceTypeCode == 61)
            {
               

                if (Device.IsFeatureEnabled("OrionCDM"))
                {
                                            
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus",
                        "Task7ZeroCalibrationWizardStatus"

                    };

                    }
                    else if (Device.IsFeatureEnabled("IsOffline"))
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus"                        

                    };
                    }
                    else
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                        
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus"                        

                    };
                    }
                }
                else
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                        
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus"                        

                    };
                    }
                    else if (Device.IsFeatureEnabled("IsOffline"))
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus"                        

                    };
                    }
                    else
                    {
                        itemList = new string[] {
                        "Task1CharacterizationWizardStatus",
                        "Task2ConfigureIOWizardStatus",
                        "Task3ConfigureDigitalCommunicationWizardStatus",
                        "Task4ConfigureFaultActionWizardStatus",                        
                        "Task5PerformLoopTestWizardStatus",
                        "Task6TrimmAOutputsWizardStatus"                        

                    };
                    }
                }

            }

       
            // Gen5 devices and types 78, 76, 79 and 82 ignore all lists above. The list becomes
            // the names of the controls in CWStatusLayout, and each disabled task radio button in
            // CWMainScreenRadioButtonLayout is counted first.
            if(Device.IsGen5Device 
                    || Device.Identity.DeviceTypeCode == 78
                    || Device.Identity.DeviceTypeCode == 76
                    || Device.Identity.DeviceTypeCode == 79
                    || Device.Identity.DeviceTypeCode == 82
                
                )
            {
                // Only the first control returned for the layout name is inspected, and only if it
                // is a stack layout.
                List<IProLinkControl> listEnableTask = _DeviceWidget.GetControlList("CWMainScreenRadioButtonLayout");
                if (listEnableTask.Count > 0)
                {                   
                    if (listEnableTask[0] is ProLinkStackLayout)
                    {
                        foreach (var ctrlTask in (listEnableTask[0] as ProLinkStackLayout).ControlList)
                        {
                            if (ctrlTask is ProLinkRadioButton)
                            {
                                // A disabled task cannot be run, so it counts toward the total
                                // like a completed one. Example: five status labels, two disabled
                                // radio buttons and three "Completed" statuses give 2 + 3 = 5,
                                // which equals 5, so the buttons are switched.
                                if (!ctrlTask.Enabled)
                                {
                                    itemCount++;
                                }
                            }
                        }

                    }
                }
                //For Gen5 there is no options & other stuff are driven off CWMainScreen layout
                var layout = _DeviceWidget.GetControlList("CWStatusLayout");
                if (layout.Count > 0)
                {
                    if (layout[0] is ProLinkStackLayout)
                    {
                        var lyt = layout[0] as ProLinkStackLayout;
                        // The array is sized to the layout's child count and filled in layout
                        // order with each child's definition name.
                        var ctrlList = new string[lyt.ControlList.Count];
                        var i = 0;
                        foreach (var ctrl in lyt.ControlList)
                        {
                            ctrlList[i++] = ctrl.Definition.Name;
                        }
                        // Replaces any list chosen earlier, but only when CWStatusLayout exists
                        // and is a stack layout; otherwise the type-based list stays.
                        itemList = ctrlList;
                    }
                }
            }            

            // Names with no control, no data item, a null value or a non-label control are skipped
            // and add nothing to the count.
            foreach (var item in itemList)
            {
                var control = _DeviceWidget.GetControl(item);
                if (control != null)
                {
                    var labelControl = (control as LabelControl);
                    var dataItem = _DeviceWidget.GetItem(item);
                    if (dataItem != null && dataItem.Value != null && labelControl != null)
                    {
                        // As in AfterReadItems, the status string is used as the resource key for
                        // the label text.
                        labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(item).Value.ToString()));
                        // An exact, case-sensitive match against "Completed"; any other status
                        // string does not add to the count.
                        if (_DeviceWidget.GetItem(item).Value.ToString() == "Completed")
                        {
                            itemCount++;
                        }
                    }
                }
               
            }

            // Count() on the array equals its length. An empty list gives 0 == 0 and still
            // switches the buttons. A count above the length, which the Gen5 path can produce by
            // adding disabled buttons and completed labels, does not.
            if (itemCount == itemList.Count())
            {
                SetButtonState(false);
            }
            // Same clearing of "Screen" hot items as at the end of AfterReadItems, after the label
            // values were set by code.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Enables or disables the radio buttons for tasks 3 to 7 from feature flags and type
        /// codes; tasks 1 and 2 are untouched here. Each button is looked up by name and skipped
        /// when the layout lacks it.
        /// </summary>
        private void EnableDisbaleTasks()
        {            
            var ctrlTask3 = _DeviceWidget.GetControl("Task3ConfigureDigitalCommunicationWizard");
            if(ctrlTask3 != null)
            {
                var ctrl = ctrlTask3 as ProLinkRadioButton;
                // Task 3 is enabled for a channel A primary mA output, a licensed channel E, types
                // 72 or 79, or a licensed channel C on type 76 only.
                if (Device.IsFeatureEnabled("IsChannelAPrimarymAOutput") ||
                    Device.IsFeatureEnabled("IsChannelELicensed")
                    || Device.Identity.DeviceTypeCode == 72
                    || Device.Identity.DeviceTypeCode == 79
                    || (Device.IsFeatureEnabled("IsChannelCLicensed") && Device.Identity.DeviceTypeCode == 76)
                    )
                {
                    _DeviceWidget.EnableControl(ctrl);
                }
                else
                {
                    _DeviceWidget.DisableControl(ctrl);
                }
            }

            var ctrlTask4 = _DeviceWidget.GetControl("Task4ConfigureFaultActionWizard");
            if (ctrlTask4 != null)
            {
                var ctrl = ctrlTask4 as ProLinkRadioButton;
                
                // Task 4 rules fall into three groups. Types other than 72, 78, 76 and 79 need an
                // output on channel A, B or C. Type 76 has its own channel A and B list. Types 72,
                // 78 and 79 accept a wider set of outputs, including frequency and discrete ones.
                if (Device.Identity.DeviceTypeCode != 72 && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79)
                {
                    if (Device.IsFeatureEnabled("IsChannelAPrimarymAOutput") ||
                    Device.IsFeatureEnabled("IsChannelBSecondaryOutput")
                    || Device.IsFeatureEnabled("IsChannelCTertiaryOutput")
                    )
                    {
                        _DeviceWidget.EnableControl(ctrl);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(ctrl);
                    }
                }
                else
                {
                    // Type 76 checks only channel A and B outputs: primary mA, secondary,
                    // secondary discrete, secondary frequency, frequency and discrete.
                    if (Device.Identity.DeviceTypeCode == 76)
                    {
                        if (Device.IsFeatureEnabled("IsChannelAPrimarymAOutput") ||
                            Device.IsFeatureEnabled("IsChannelBSecondaryOutput")
                            || Device.IsFeatureEnabled("IsChannelASecondaryDiscreteOutput")
                            || Device.IsFeatureEnabled("IsChannelBFrequencyOutput")
                            || Device.IsFeatureEnabled("IsChannelBDiscreteOutput")
                            || Device.IsFeatureEnabled("IsChannelASecondaryFrequencyOutput")
                            )
                        {
                            _DeviceWidget.EnableControl(ctrl);
                        }
                        else
                        {
                            _DeviceWidget.DisableControl(ctrl);
                        }
                    }
                    else
                    {
                        // Reached for types 72, 78 and 79, which also accept channel C outputs and
                        // FrequencyOutputSingleModeFeature.
                        if (Device.IsFeatureEnabled("IsChannelAPrimarymAOutput") ||
                            Device.IsFeatureEnabled("IsChannelBSecondaryOutput")
                            || Device.IsFeatureEnabled("IsChannelCTertiaryOutput")
                            || Device.IsFeatureEnabled("IsChannelCSecondaryDiscreteOutput")
                            || Device.IsFeatureEnabled("IsChannelCFrequency")
                            || Device.IsFeatureEnabled("IsChannelBDiscreteOutput")
                            || Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature")
                            )
                        {
                            _DeviceWidget.EnableControl(ctrl);
                        }
                        else
                        {
                            _DeviceWidget.DisableControl(ctrl);
                        }
                    }

                   
                } 
            }

            var ctrlTask5 = _DeviceWidget.GetControl("Task5PerformLoopTestWizard");
            if (ctrlTask5 != null)
            {
                var ctrl = ctrlTask5 as ProLinkRadioButton;
                // Task 5 for any type but 78 needs an online device and either a licensed channel
                // A to D or type 72, 73, 74, 76 or 79. The type check sits inside the parentheses,
                // so it is still combined with the online test; for example, type 72 while offline
                // is disabled.
                if (Device.Identity.DeviceTypeCode != 78 )
                {
                    if (!Device.IsFeatureEnabled("IsOffline") && (Device.IsFeatureEnabled("IsChannelALicensed")
                        || Device.IsFeatureEnabled("IsChannelBLicensed")
                        || Device.IsFeatureEnabled("IsChannelCLicensed")
                        || Device.IsFeatureEnabled("IsChannelDLicensed")
                        || Device.Identity.DeviceTypeCode == 72
                        || Device.Identity.DeviceTypeCode == 73
                        || Device.Identity.DeviceTypeCode == 74
                        || Device.Identity.DeviceTypeCode == 76
                        || Device.Identity.DeviceTypeCode == 79))
                    {
                        _DeviceWidget.EnableControl(ctrl);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(ctrl);
                    }
                    
                }
                else
                {
                    // Type 78 needs an online device and a channel B secondary or discrete output,
                    // or FrequencyOutputSingleModeFeature.
                    if (!Device.IsFeatureEnabled("IsOffline") && (Device.IsFeatureEnabled("IsChannelBSecondaryOutput") || Device.IsFeatureEnabled("IsChannelBDiscreteOutput") || Device.IsFeatureEnabled("FrequencyOutputSingleModeFeature")))
                    {
                        _DeviceWidget.EnableControl(ctrl);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(ctrl);
                    }
                }
                
            }

            var ctrlTask6 = _DeviceWidget.GetControl("Task6TrimmAOutputsWizard");
            if (ctrlTask6 != null)
            {
                var ctrl = ctrlTask6 as ProLinkRadioButton;
                // Task 6 needs an online device and a channel A primary mA, channel B secondary or
                // channel C tertiary output.
                if (!Device.IsFeatureEnabled("IsOffline") && (Device.IsFeatureEnabled("IsChannelBSecondaryOutput")
                    || Device.IsFeatureEnabled("IsChannelAPrimarymAOutput")
                    || Device.IsFeatureEnabled("IsChannelCTertiaryOutput")))
                {
                    _DeviceWidget.EnableControl(ctrl);
                }
                else
                {
                    _DeviceWidget.DisableControl(ctrl);
                }
            }

            var ctrlTask7 = _DeviceWidget.GetControl("Task7ZeroCalibrationWizard");
            if (ctrlTask7 != null)
            {
                var ctrl = ctrlTask7 as ProLinkRadioButton;
                // Task 7 is enabled only when the device is online and the HART feature is off.
                if (!Device.IsFeatureEnabled("IsOffline") && !Device.IsFeatureEnabled("IsHart"))
                {
                    _DeviceWidget.EnableControl(ctrl);
                }
                else
                {
                    _DeviceWidget.DisableControl(ctrl);
                }
            }

        }

        /// <summary>
        /// Finds the CommissioningWizardScreen widget and, if it is a WizardWidget, passes one of
        /// two fixed flag patterns to it: (false, true, false) for true and (false, false, true)
        /// for false. This class calls it only with false. Nothing happens if the screen or the
        /// cast is missing.
        /// </summary>
        public void SetButtonState(Boolean value)
        {
            var currentWidget = this.Device.Context.GetWidget(@"CommissioningWizardScreen");
            if (currentWidget != null)
            {
                var wizWidget = currentWidget.Widget as WizardWidget;
                if (wizWidget != null)
                {
                    if(value)
                        wizWidget.SetButtonState(false, true, false);
                    else
                        wizWidget.SetButtonState(false, false, true);
                }
            }
        }

        /// <summary>
        /// Handles only the default-launch checkbox. It copies the checkbox value into
        /// _CWSettings.IsCWDefaultLaunch, which AfterReadItems later shows on the checkbox again.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "CommissioningWizardStartDefault")
            {
                // Convert.ToBoolean gives false for a null value and parses "True" or "False"
                // strings, so an unset item turns default launch off.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    _CWSettings.IsCWDefaultLaunch = true;
                }
                else
                {
                    _CWSettings.IsCWDefaultLaunch = false;
                }
                // Clears the hot state of this item once its value has been copied into the
                // settings.
                this._DeviceWidget.ClearHotItem("CommissioningWizardStartDefault");
            }
        }
    }
}
