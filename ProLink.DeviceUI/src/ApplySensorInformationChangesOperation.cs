/*
 * Applies pending changes from the SensorInformation group and treats SensorModelType separately.
 * After DeathByStupidity, the collected set is written at once when IsSensorCheckRequired returns
 * false and a wizard is open. A SensorModelType change is then cleared from hot items and removed
 * from the set. It may first expand AdvancedSettings or set the wizard buttons, and it triggers
 * CompareSensorRelatedValues. Any remaining items are written afterwards, so the returned result
 * follows the last write attempted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Controls;
using ProLink.Core.UI;
using System.Windows.Controls;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ProLink.DeviceUI
{
    public class ApplySensorInformationChangesOperation : OperationBase, IOperation
    {
        public ApplySensorInformationChangesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
                
        public override bool Execute()
        {
            IDeviceWidget wizardControl = null;
            // This is the same wizard choice as in the calibration operation: only the exact value
            // MVFieldReferencePointWizard selects the field reference point wizard.
            if (OperationDefinition.Value != null && OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                wizardControl = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                wizardControl = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            bool result = true;

            ItemValueCollection collectionItem = new ItemValueCollection();
            IProLinkControl densityCalibrationFactorsGroup = _DeviceWidget.GetControl("SensorInformation");
            ItemValueCollection allHotItems = _DeviceWidget.GetHotItems();
            StatusCode res = StatusCode.Good;
            var flowCalibrationFactorsGroup = densityCalibrationFactorsGroup as ProLinkGroupControl;

            foreach (ItemValue curItem in allHotItems.Where(x => flowCalibrationFactorsGroup.ControlList.Contains(x.Name)))
            {
                collectionItem.Add(curItem);
            }

            if (!DeathByStupidity()) return false;

            // The early combined write runs only when no sensor check is required and the
            // looked-up widget is a WizardWidget. The wizard buttons then follow the write result.
            if (!IsSensorCheckRequired())
            {
                if (wizardControl != null && wizardControl.Widget is WizardWidget)
                {
                    WizardWidget wiz = wizardControl.Widget as WizardWidget;

                    res = _DeviceWidget.WriteItemsAndClear(collectionItem);

                    if (!StatusCode.IsGood(res))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        wiz.SetButtonState(true, false, false);
                        result = false;
                    }
                    else
                    {
                        wiz.SetButtonState(true, true, false);
                        result = true;
                    }
                }
            }
            
            // This branch runs whenever SensorModelType is among the collected changes, whether or
            // not the early write happened.
            if(collectionItem.Contains("SensorModelType"))
            {
                // Clearing the item here and removing it from the set below keep the model type
                // out of the later WriteItemsAndClear call.
                _DeviceWidget.ClearHotItem("SensorModelType");

                // Choosing NewSensor opens the AdvancedSettings expander, if that control exists
                // and is an ExpanderLayout.
                if (collectionItem["SensorModelType"].Value.ToString() == "NewSensor")
                {
                    IProLinkControl control = _DeviceWidget.GetControl("AdvancedSettings");
                    if (control != null)
                    {
                        var expander = control as ExpanderLayout;
                        if (expander != null)
                            expander.IsExpanded = true;
                    }
                }

                // If SensorModelType is the only change, the wizard buttons are set here. Next
                // stays disabled for LookSensor, and the apply button is disabled. Without an
                // open wizard, only the apply button is disabled.
                if (collectionItem.Count == 1)
                {
                    // The count is checked before SensorModelType is removed, so a count of 1
                    // means no other sensor field is pending.
                    IProLinkControl control = _DeviceWidget.GetControl("ApplySensorInformationChanges");
                    WizardWidget wiz = wizardControl != null ? wizardControl.Widget as WizardWidget : null;

                    if (wiz == null)
                    {
                    }
                    else if (collectionItem["SensorModelType"].Value.ToString() == "LookSensor")
                    {
                        wiz.SetButtonState(true, false, false);
                    }
                    else
                    {
                        wiz.SetButtonState(true, true, false);
                    }

                    
                    if (control != null)
                    {
                        control.Enabled = false;
                    }
                }
                collectionItem.Remove("SensorModelType");

                // This writes each hot device-value item one at a time with WriteItem, outside the
                // collected set.
                CompareSensorRelatedValues();
            }

            // Only the items left after SensorModelType is removed are written here. An empty set
            // leaves result as it was set earlier, and it starts at true.
            if (collectionItem.Count > 0)
            {
                res = _DeviceWidget.WriteItemsAndClear(collectionItem);
                if (!StatusCode.IsGood(res))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns true unless the device's revision thresholds are met. Types 70, 72, 78, 73 and
        /// 74 pass with a high enough transmitter revision or a core revision of at least 440.
        /// Types 50, 52, 54 and 55 look only at transmitter revision, type 75 never needs the
        /// check, and any other type passes at core revision 44.
        /// </summary>
        private bool IsSensorCheckRequired()
        {
            bool isSensorCheckRequired = true;
            // This is the type code of the attached core; only case 76 uses it.
            uint core = Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
            int corRev = _DeviceWidget.Device.GetCPRevision();

            switch (_DeviceWidget.Device.Identity.DeviceTypeCode)
            {
                // Example: transmitter revision 171 passes, while revision 170 with core revision
                // 439 still requires the check.
                case 70:
                    if (Device.TransmitterRevision > 170 || corRev >= 440)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 72:
                case 78:
                    if (Device.TransmitterRevision > 120 || corRev >= 440)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 73:
                    if (Device.TransmitterRevision > 100 || corRev >= 440)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 50:
                    if (Device.TransmitterRevision >= 440)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 52:
                    if (Device.TransmitterRevision >= 553)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 54:
                    if (Device.TransmitterRevision >= 282)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 55:
                    if (Device.TransmitterRevision >= 203)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
                case 75:
                    isSensorCheckRequired = false;
                    break;
                case 74:
                    if (Device.TransmitterRevision >= 15 || corRev >= 440)
                    {
                        isSensorCheckRequired =false;
                    }
                    break;
                case 76:
                    // Because && binds tighter than ||, this passes with core revision 44 or more
                    // on core type 50, or 26 or more on core type 77. Core type 77 at revision 30
                    // passes; core type 50 at revision 30 does not.
                    if(corRev >= 44 && core == 50 || corRev >= 26 && core == 77)
                        isSensorCheckRequired = false;
                    break;
                default:
                    if (corRev >= 44)
                    {
                        isSensorCheckRequired = false;
                    }
                    break;
            }

            return isSensorCheckRequired;
        }

        /// <summary>
        /// Each listed item that exists and is hot is written on its own; missing or unchanged
        /// items are skipped.
        /// </summary>
        private void CompareSensorRelatedValues()
        {
            string[] sensorItems = { "ToneLevelDeivicevalue", "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue", "PuckPFCFDeviceValue", "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue", "KFQ2DeviceValue" };
            foreach (var itemNew in sensorItems)
            {
                DataItem diNewChange = _DeviceWidget.GetItem(itemNew);
                if (diNewChange != null && diNewChange.IsHot)
                {
                    _DeviceWidget.WriteItem(diNewChange);
                }
            }
        }
    }
}
