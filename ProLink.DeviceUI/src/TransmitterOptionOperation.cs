using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using  GALRAVIO.Device ;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Writes transmitter option and feature settings. Feature flags are combined into one bit mask
    /// and written to the device as a single "FeatureKeyCode" value.
    /// </summary>
    public class TransmitterOptionOperation : OperationBase
	{
        /// <summary>
        /// Maps item names to feature key flags. Only items named here count toward the feature key
        /// code. Each name may be added once, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<string, FeatureKey> featureKeyItems = new Dictionary<string, FeatureKey>();

        /// <summary>
        /// Maps a fork type code to its display text. The codes are 0 and single bits, so a code
        /// can be tested as a flag.
        /// </summary>
        private readonly Dictionary<int, string> _OrionForkType = new Dictionary<int, string>();

        private readonly Dictionary<int, string> _OrionGasType = new Dictionary<int, string>();
        
        public TransmitterOptionOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            featureKeyItems.Add("ConcentrationMeasurementFeature", FeatureKey.FK_ENHANCED_DENSITY);
            featureKeyItems.Add("PetroleumMeasurementFeature", FeatureKey.FK_API);
            featureKeyItems.Add("PIDFunctionBlock", FeatureKey.FK_PID_FUNCTION_BLOCK);
            featureKeyItems.Add("DiscreteBatchFeature", FeatureKey.FK_BATCHER);
            featureKeyItems.Add("MeterVerificationFeature", FeatureKey.FK_METER_VERIFY);
            featureKeyItems.Add("NOCFeature", FeatureKey.FK_NOC);
            featureKeyItems.Add("TMRFeature", FeatureKey.FK_TRANSIENT_MIST_REMEDIATION);
            featureKeyItems.Add("FCFeature", FeatureKey.FK_FUEL_EFFICIENCY);
            featureKeyItems.Add("TBRFeature", FeatureKey.FK_TBR);
            featureKeyItems.Add("PVRFeature", FeatureKey.FK_PVR);
            featureKeyItems.Add("GasLinearization", FeatureKey.FK_GAS_LINEARIZATION);
            // Device type 65 from software revision 78, or type 70 from revision 37, gets the
            // marine bunkering key without a license. The null check only guards the first branch.
            // A null widget still fails in the second branch and in the else branch.
            if ((deviceDataConfiguration != null &&
                 ((ProLink.Core.Device)deviceDataConfiguration.Context.Device).Identity.DeviceTypeCode == 65 &&
                 ((ProLink.Core.Device)deviceDataConfiguration.Context.Device).Identity.SoftwareRevision >= 78) ||
                (((ProLink.Core.Device)deviceDataConfiguration.Context.Device).Identity.DeviceTypeCode == 70 &&
                 ((ProLink.Core.Device)deviceDataConfiguration.Context.Device).Identity.SoftwareRevision >= 37))
            {
                // Both branches add the same key, so the marine bunkering key is mapped at most
                // once.
                featureKeyItems.Add("MarineBunkeringFeature", FeatureKey.FK_MARINE_BUNKERING);
            }
            else if (deviceDataConfiguration.Context.LicenseService.IsValid("VelledexService"))
            {
                featureKeyItems.Add("MarineBunkeringFeature", FeatureKey.FK_MARINE_BUNKERING);
            }
            featureKeyItems.Add("CustodyTransferFeature", FeatureKey.FK_CUSTODY_TRANSFER);
            featureKeyItems.Add("FlowOnlyFeature", FeatureKey.FK_FLOW_ONLY_DEVICE);
            featureKeyItems.Add("FrequencyInputOnlyFeature", FeatureKey.FK_FREQ_INPUT_ONLY);
            featureKeyItems.Add("AdvancedDiagnosticBlockFeature", FeatureKey.FK_ADV_DIAGOSTIC_BLK);
            
            // _DeviceWidget is read here, so the base constructor must have stored the widget
            // before this point.
            _OrionForkType.Add(0, _DeviceWidget.ResourceProvider.GetString("ForkDensityMeter"));
            _OrionForkType.Add(1, _DeviceWidget.ResourceProvider.GetString("ForkVisconicMeter"));
            _OrionForkType.Add(2, _DeviceWidget.ResourceProvider.GetString("VisconicmasterMeter"));
            _OrionForkType.Add(4, _DeviceWidget.ResourceProvider.GetString("VisconicDynamicMeter"));
            _OrionForkType.Add(8, _DeviceWidget.ResourceProvider.GetString("DradatiaBasicMeter"));
            _OrionGasType.Add(0, _DeviceWidget.ResourceProvider.GetString("GasDensityMeter"));
            _OrionGasType.Add(1, _DeviceWidget.ResourceProvider.GetString("SGMMeter"));
            _OrionGasType.Add(2, _DeviceWidget.ResourceProvider.GetString("RelativeDensityMeter"));
            _OrionGasType.Add(4, _DeviceWidget.ResourceProvider.GetString("MolecularWeightMeter"));
            _OrionGasType.Add(8, _DeviceWidget.ResourceProvider.GetString("SGMBasicMeter"));
            
            
        }

        /// <summary>
        /// Writes the changed transmitter options to the device
        /// </summary>
        /// <returns>Whether the operation was successful</returns>
        public bool Execute()
        {
            // flag marks a request to disable USB. flag1 marks a request to enable it on Modbus
            // devices.
            bool flag = false;
            bool flag1 = false;
            if (Device.IsFeatureEnabled("IsHart"))
            {
                DataItem dataItem = _DeviceWidget.GetItem("EnableUSBInterface");
                if (dataItem != null && dataItem.IsHot && Convert.ToString(dataItem.Value) == "0") flag = true;
            }
            else
            {
                // && binds tighter than ||. This branch runs for a Modbus device licensed for
                // channel E, or for a Modbus TCP connection to device type 72, 73 or 74.
                if (Device.IsFeatureEnabled("IsModbus") && Device.IsFeatureEnabled("IsChannelELicensed") ||
                    Device.Identity.ConnectionType == "galravio.modbus.serial.tcp" &&
                    (Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                     Device.Identity.DeviceTypeCode == 74))
                {
                    DataItem dataItem2 = _DeviceWidget.GetItem("EnableUSBOptions");
                    if (dataItem2 != null && dataItem2.IsHot && Convert.ToString(dataItem2.Value) == "0")
                    {
                        flag = true;
                    }
                    else if (dataItem2 != null && dataItem2.IsHot && Convert.ToString(dataItem2.Value) == "1")
                    {
                        flag1 = true;
                    }
                }
            }
                
                // Screen items are the feature checkboxes. Application items are written straight
                // through WriteHotItems.
                ItemValueCollection hotItemsBySource = _DeviceWidget.GetHotItemsBySource("Screen");
            ItemValueCollection hotItemsBySource2 = _DeviceWidget.GetHotItemsBySource("Application");
            // Only one changed option may be written per run. With more than one, nothing is
            // written and the user is asked to choose one.
            if (_DeviceWidget.GetHotItems().Count > 1)
            {
                string message = _DeviceWidget.ResourceProvider.GetString("TransmitterOptionSelection");
                string message2 = message + " \n " + DateTime.Now.ToString() + " \n "
                                  + _DeviceWidget.ResourceProvider.GetString("TransmitterOptionsContext");
                ProlinkMessageBox.Show(message2, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return false;
            }
            
            // The application-item path returns before the feature key path, so the feature key
            // code is never written in the same run.
            if (hotItemsBySource2.Count > 0 && DeathByStupidity())
            {
                // Disabling USB can cut off the connection, so the user must confirm first.
                // Answering No aborts before anything is written.
                if (flag)
                {
                    string Message = ResourceProvider.GetString("EnableUSBOptionsChangeMessage");
                    MessageBoxResults messageBoxResults = ProlinkMessageBox.Show(Message,
                        _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                    switch (messageBoxResults)
                    {
                        case MessageBoxResults.No:
                             return false;
                    }
                }
                // A rejected write shows the device's reason, taken from NoteMessage, together
                // with a timestamp.
                if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems()))
                {
                    string errorMessaage = NoteMessage();
                    string Message = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                     ResourceProvider.GetString(errorMessaage) + " \n " + DateTime.Now.ToString();
                    ProlinkMessageBox.Show(Message,
                        ResourceProvider.GetString("TransmitterOptions"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    // The USB change takes effect only after a restart. The reboot is requested
                    // only after the write has succeeded, and only if the user answers Yes.
                    if ((flag1 || flag) && Device.IsFeatureEnabled("IsModbus"))
                    {
                        string str = _DeviceWidget.ResourceProvider.GetString("ChangeUSBDisableWarningMessage");
                        MessageBoxResults messageBoxResults = ProlinkMessageBox.Show(str,
                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                        switch (messageBoxResults)
                        {
                            case MessageBoxResults.Yes:
                               Device.Write("Force700HardReboot",true);
                                break;
                            case MessageBoxResults.No:
                                 break;
                        }
                        
                    }
                    
                }
                return true;
            }
            
            if (hotItemsBySource == null || hotItemsBySource.Count < 1) return false;
          
             // When there are no application items, the feature key path still runs only if
             // DeathByStupidity returns true.
             if (hotItemsBySource2.Count < 1 && (!DeathByStupidity())) return false;
            ushort num = 0;
             ItemValueCollection allItemValueCollection = _DeviceWidget.GetAllItemValueCollection();
             string text = string.Empty;
             // Every feature item with a non-null value is visited, whether or not it changed, so
             // the whole mask is rebuilt. For example, if only the flags 0x0001 and 0x0004 are
             // true, num is 0x0005.
             foreach (string currentName in from x in allItemValueCollection where IsFeatureKeyItem(x) select x.Name)
            {
                
                    bool flag2 = false;
                    // A value that is not "True" or "False" parses as false, so it leaves that
                    // feature's bit clear.
                    bool.TryParse(allItemValueCollection[currentName].Value.ToString(), out flag2);
                    FeatureKey featureKey = featureKeyItems[currentName];
                    if (flag2)
                    {
                        // Each FeatureKey value must fit in 16 bits, because the cast to ushort
                        // drops any higher bits.
                        num |= (ushort)featureKey;
                        if (_DeviceWidget.IsDirty)
                        {
                            text = currentName;
                            DataItem item = _DeviceWidget.GetItem(text);
                            if (item.IsHot)
                            {
                                // Changed and enabled items are marked Test so they show as
                                // pending until the write result arrives.
                                item.Status = IOStatus.Test;
                            }
                        }

                    }

                    if (currentName == "DiscreteBatchFeature")
                    {
                        // The discrete batcher has its own enable item. It is written with the
                        // current value, even when that value is false.
                        Device.Write("EnableDiscreteBatcher", allItemValueCollection[currentName].Value);
                    }
                }
            StatusCode statusCode = Device.Write("FeatureKeyCode", num);
            if (StatusCode.IsGood(statusCode))
            {
                // Changed items are cleared only after a good write, so a failed write keeps the
                // user's edits.
                _DeviceWidget.ClearAllHotItems();
               
            }
            else
            {
                string errorMessaage = NoteMessage();
                string Message = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                 ResourceProvider.GetString(errorMessaage) + " \n " + DateTime.Now.ToString();
                ProlinkMessageBox.Show(Message, ResourceProvider.GetString("TransmitterOptions"), MessageBoxButtons.OK, MessageBoxImage.Error);
            }
            return StatusCode.IsGood(statusCode);
        }

        /// <summary>
        /// Condition to check for write validation message errors
        /// </summary>
        /// <returns>Return string value which is checked for write validation</returns>
        private string NoteMessage()
        {
            // Returns a write protection message if the device has one. Otherwise it returns a
            // feature note chosen by device type. The result is empty if neither applies.
            string errorMessPropertyGrid = String.Empty;
            string errorMssage = String.Empty;
            errorMssage = Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage();
            if (!string.IsNullOrEmpty(errorMssage))
            {
                errorMessPropertyGrid = errorMssage;
            }
            else
            {
                IProLinkControl deviceFeatureNote = _DeviceWidget.GetControl("FeatureNote");
                if (deviceFeatureNote != null)
                {
                    switch (_DeviceWidget.Device.Identity.DeviceTypeCode)
                    {
                        case 65:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or NOC Or Batcher"))
                                errorMessPropertyGrid =
                                    ResourceProvider.GetString(deviceFeatureNote.Definition.Label) +
                                    "\n\n" + ResourceProvider.GetString("TransmitterOptionWith_Batcher_MarineBunker");
                            break;
                        case 70:
                            // Device type 70 up to revision 120 also treats advanced phase
                            // measurement as a conflicting feature.
                            if (_DeviceWidget.Device.Identity.SoftwareRevision <= 120 &&
                                _DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsAdvancePhaseMeasurement"))
                            {
                                errorMessPropertyGrid =
                                    ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                                break;
                            }
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas"))
                                errorMessPropertyGrid = ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                            break;
                        case 37:
                        case 39:
                        case 41:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("Gas Or IsPVREnabled"))
                                errorMessPropertyGrid = ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                            break;
                        case 36:
                        case 38:
                        case 42:
                        case 361:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsPVREnabled Or FCFeature"))
                                errorMessPropertyGrid = ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                            break;
                        case 50:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsPVREnabled"))
                                errorMessPropertyGrid = ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                            break;
                        default:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas"))
                                errorMessPropertyGrid = ResourceProvider.GetString(deviceFeatureNote.Definition.Label);
                            break;
                    }
                }
            }
            return errorMessPropertyGrid;
        }

        /// <summary>
        /// A feature item counts only if its name is mapped and it has a value. This keeps the
        /// dictionary lookup and Value.ToString in Execute from failing.
        /// </summary>
        private bool IsFeatureKeyItem(ItemValue x)
		{
			return featureKeyItems.ContainsKey(x.Name) && x.Value != null;
		}
	}
}
