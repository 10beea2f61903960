/*
 * Drives the commissioning-wizard task-selection screen for two sensors. It shows a status label
 * for each of six tasks per sensor, keeps the default-launch checkbox in step with the saved
 * setting, and puts device write protection back when the screen closes. InitializeSubscription
 * runs first: it hides the progress bar, loads the settings into _CWSettings and remembers the
 * device's EnableWriteProtection value. AfterReadItems copies each stored task status from
 * _CWSettings into its item and label. AfterSubscribe redraws the labels from the item values and
 * changes the wizard buttons through SetButtonState once all twelve read "Completed".
 * BeforeCloseWidget writes the remembered protection value back, undoing any change the
 * task-selection operation made.
 */
using System;
using System.Linq;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
namespace ProLink.DeviceUI
{
    internal class ECP820CommissioningWizardTaskSelectionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Settings object fetched under key "CWDefaultLaunch" in InitializeSubscription and null
        /// until then. AfterReadItems and UserValueChanged dereference it, so both rely on that
        /// method having run first.
        /// </summary>
        private CWSettings _CWSettings;
        private readonly CommissioningWizardTaskStatus CommissioningWizardTaskStatus = new CommissioningWizardTaskStatus();
        /// <summary>
        /// Device write-protection state read when the screen initializes. BeforeCloseWidget writes
        /// it back, so the device ends with the value it had on entry, whatever the task-selection
        /// operation wrote meanwhile.
        /// </summary>
        public bool IsWriteProtected;
        public ECP820CommissioningWizardTaskSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            // The progress bar control may be absent from this screen, so the cast result is
            // checked before hiding it; the status item is hidden either way.
            var progressBarControl = _DeviceWidget.GetControl("DownloadConfigurationProgressBar") as ProLinkProgressBar;
            if (progressBarControl != null)
                progressBarControl.Visible = false;
            _DeviceWidget.HideItem("ProgressBarStatus");

            // AfterReadItems reads the per-sensor task statuses and IsCWDefaultLaunch from this
            // object.
            _CWSettings = Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
            // Captured before the task-selection operation can write false to
            // EnableWriteProtection, so the original value survives for BeforeCloseWidget.
            IsWriteProtected = GetWriteProtection();
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (eventArgs.ItemValueResultCollection.Contains("SensorIndexSP") && eventArgs.ItemValueResultCollection["SensorIndexSP"].Value != null)
            {
                Convert.ToInt16(eventArgs.ItemValueResultCollection["SensorIndexSP"].Value);
            }
            else if (eventArgs.ItemValueResultCollection.Contains("SensorIndexRTU") && eventArgs.ItemValueResultCollection["SensorIndexRTU"].Value != null)
            {
                Convert.ToInt16(eventArgs.ItemValueResultCollection["SensorIndexRTU"].Value);
            }
            // Twelve status names, six per sensor. In the switch below, entries ending in "0" take
            // the ECPSensor1 fields and entries ending in "1" take the ECPSensor2 fields. These
            // match the names the ECPTask status operations build by appending the sensor index
            // value.
            string[] taskstatus = new[]
            {
                "Task1ConfigDieviceInfoWizardStatus1", "Task2ConfigSensorInfoWizardStatus1", "Task3CharactarizeTransmitterWizardStatus1",
                "Task4ConfigProcMeasurementWizardStatus1", "Task5ConfigFaultActionsWizardStatus1", "Task6VerifyZeroWizardStatus1",
                "Task1ConfigDieviceInfoWizardStatus0", "Task2ConfigSensorInfoWizardStatus0", "Task3CharactarizeTransmitterWizardStatus0",
                "Task4ConfigProcMeasurementWizardStatus0", "Task5ConfigFaultActionsWizardStatus0", "Task6VerifyZeroWizardStatus0"
            }; 

            // Names with no control on this screen are skipped. For each name that has both a
            // control and an item, the item value and the label text both take the stored status
            // string.
            foreach (string item in taskstatus)
            {
                var control = _DeviceWidget.GetControl(item);
                if (control != null)
                {
                    LabelControl labelControl = control as LabelControl;
                    var Deviceitem = _DeviceWidget.GetItem(item);
                    if (Deviceitem != null)
                    {
                        var ActualItem = Deviceitem;
                        // Each case copies one stored status into its item and shows the localized
                        // text for it. For example, if ECPSensor1Task3Status is "Completed", item
                        // Task3CharactarizeTransmitterWizardStatus0 becomes "Completed" and its
                        // label shows ResourceProvider.GetString("Completed"). A name that matches
                        // no case leaves both the item and the label untouched.
                        switch (item)
                        {
                            case "Task1ConfigDieviceInfoWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task1Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task1Status));
                                break;
                            case "Task1ConfigDieviceInfoWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task1Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task1Status));
                                break;
                            case "Task2ConfigSensorInfoWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task2Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task2Status));
                                break;
                            case "Task2ConfigSensorInfoWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task2Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task2Status));
                                break;
                            case "Task3CharactarizeTransmitterWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task3Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task3Status));
                                break;
                            case "Task3CharactarizeTransmitterWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task3Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task3Status));
                                break;
                            case "Task4ConfigProcMeasurementWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task4Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task4Status));
                                break;
                            case "Task4ConfigProcMeasurementWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task4Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task4Status));
                                break;
                            case "Task5ConfigFaultActionsWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task5Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task5Status));
                                break;
                            case "Task5ConfigFaultActionsWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task5Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task5Status));
                                break;
                            case "Task6VerifyZeroWizardStatus0":
                                ActualItem.SetValue(_CWSettings.ECPSensor1Task6Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor1Task6Status));
                                break;
                            case "Task6VerifyZeroWizardStatus1":
                                ActualItem.SetValue(_CWSettings.ECPSensor2Task6Status);
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CWSettings.ECPSensor2Task6Status));
                                break;
                        }
                    }
                    else
                    {
                        if (_DeviceWidget.GetItem(item) != null && _DeviceWidget.GetItem(item).Value != null)
                        {
                            if (labelControl != null)
                                labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(item).Value.ToString()));
                        }
                    }  
                   
                }
            }
            // Syncs the default-launch checkbox with the saved setting: both its visible check
            // state and its data item take IsCWDefaultLaunch.
            var commSettONControl =_DeviceWidget.GetControl("CommissioningWizardStartDefault") as ProLinkCheckBox;
            if (commSettONControl != null)
            {  
                commSettONControl.SetDataItemChecked(_CWSettings.IsCWDefaultLaunch);
                 _DeviceWidget.SetValue("CommissioningWizardStartDefault", _CWSettings.IsCWDefaultLaunch);
            }
            // Clears the pending hot items whose source is "Screen", so the values set during this
            // refresh do not stay queued for WriteHotItems.
            _DeviceWidget.ClearHotItemsBySource("Screen"); 
        }
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Restores the protection value captured in InitializeSubscription. The task-selection
            // operation may have written false while the screen was open.
            SetWriteProtection(this.IsWriteProtected);
        }
        public void SetWriteProtection(bool value)
        {
          // Writes the flag directly to the device's EnableWriteProtection item;
          // GetWriteProtection below reads the same item.
          Device.Write("EnableWriteProtection", value);
        }
        public bool GetWriteProtection()
        {
            return Device.ReadValue<bool>("EnableWriteProtection");
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Counts the status items whose value is "Completed". A name counts only if its
            // control is a label and its item has a value. So the count reaches twelve only when
            // every status on the screen is complete.
            int count = 0;
            string[] taskstatus = new string[] { };
            taskstatus = new[]
            {     
                "Task1ConfigDieviceInfoWizardStatus1", "Task2ConfigSensorInfoWizardStatus1", "Task3CharactarizeTransmitterWizardStatus1",
                "Task4ConfigProcMeasurementWizardStatus1", "Task5ConfigFaultActionsWizardStatus1", "Task6VerifyZeroWizardStatus1",
                "Task1ConfigDieviceInfoWizardStatus0", "Task2ConfigSensorInfoWizardStatus0", "Task3CharactarizeTransmitterWizardStatus0",
                "Task4ConfigProcMeasurementWizardStatus0", "Task5ConfigFaultActionsWizardStatus0", "Task6VerifyZeroWizardStatus0"
            };
            
            foreach (string item in taskstatus)
            {
                var control = _DeviceWidget.GetControl(item);
                if (control != null)
                {
                    LabelControl labelControl = control as LabelControl;
                    var Deviceitem = _DeviceWidget.GetItem(item);                                  
                    if (Deviceitem != null && Deviceitem.Value != null && labelControl != null)
                    {
                        // Each label shows the localized text of its item value, which the ECPTask
                        // status operations set to "Completed" or "Partial".
                        labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(Deviceitem.Value.ToString()));
                        if (Deviceitem.Value.ToString() == "Completed")
                        {
                            count++;
                        }
                    }                 
                }
            }
            // Example: with all six tasks done for both sensors, count is 12, equal to the array
            // length, and SetButtonState(false) runs. With eleven completed and one "Partial", the
            // buttons are left as they are.
            if (count == taskstatus.Count())
            {
               SetButtonState(false);
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }
        public void SetButtonState(bool value)
        {
            // Nothing changes if the wizard screen or its WizardWidget is absent. The value true
            // passes (false, true, false) and false passes (false, false, true). These follow the
            // back/next/finish order that FirmWareChecks_4200.EnableDisableWizardButtons uses for
            // the same call.
            var WizardScreenWidget = Device.Context.GetWidget("CommissioningWizardScreen");

            if (WizardScreenWidget != null)
            {
                var wizardWidget = WizardScreenWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                    if (value)
                    {
                        wizardWidget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(false, false, true);
                    }
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "CommissioningWizardStartDefault")
            {
                // The default-launch choice is kept only in _CWSettings; the item value is
                // converted to bool to pick true or false.
                if(Convert.ToBoolean(eventArgs.Item.Value))
                {
                    _CWSettings.IsCWDefaultLaunch = true;
                }
                else
                {
                    _CWSettings.IsCWDefaultLaunch = false;
                }
                // Drops the checkbox edit from the pending hot items, since its value is held in
                // the settings object rather than written to the device.
                _DeviceWidget.ClearHotItem("CommissioningWizardStartDefault");
            }
           
            if (eventArgs.Item.Name == "SensorIndexSP" || eventArgs.Item.Name == "SensorIndexRTU")
            {
                var sensorIndexValue = eventArgs.Item.Value.ToString();
                // A change to the sensor index is sent to the device at once through
                // WriteHotItems. Later status operations build their item names from this value.
                _DeviceWidget.WriteHotItems();
            }
            
            if (eventArgs.Item.Name == "SensorIndexSP" || eventArgs.Item.Name == "SensorIndexRTU")
            {
                var control = _DeviceWidget.GetControl("Task1ConfigDieviceInfoWizard");
                if (control != null && eventArgs.Item.Value != null)
                {
                    // An index of "0" or "1" pre-checks the Task1 radio button; any other value
                    // leaves it as it is.
                    if (eventArgs.Item.Value.ToString() == "1" || eventArgs.Item.Value.ToString() == "0")
                        (control as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                }
            }
        }
    }
}
