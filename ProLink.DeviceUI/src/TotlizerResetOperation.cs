/*
 * Applies pending totalizer-reset display settings to the device. Execute returns true at once
 * when the widget has no hot items, either overall or from "Screen", and returns false when
 * DeathByStupidity returns false. For devices passing both feature and type-code checks, it reads
 * two flag items and maps the pair to a TotalizerResetOptionCode_CT value from 0 to 3. It sets
 * EnableDisplayTotalizerReset through WriteDisplayTotalizerReset and clears both flag hot items
 * when the option write succeeds; a rejected write shows an error box instead.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class contains logic to Totalizer Reset
    /// </summary>
    public class TotlizerResetOperation : OperationBase
    {
        public TotlizerResetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var result = StatusCode.Good;
            var resultCTReset = StatusCode.Good;
            ItemValueCollection HotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection HotItemsByScreen = _DeviceWidget.GetHotItemsBySource("Screen");

            // With no hot items there is nothing to apply, so this counts as success.
            if (HotItems.Count == 0 && HotItemsByScreen.Count == 0)
            {
                return true;
            }
            if (!DeathByStupidity())
            {
                return false;
            }

            // The outer check admits CustodyTransfer-enabled, Gen5 or listed type-code devices,
            // and the inner check then needs the licensed feature, Gen5 or its own code list. A
            // device failing either check writes nothing and returns true, because resultCTReset
            // keeps its initial Good.
            if(Device.IsFeatureEnabled("CustodyTransfer") || Device.IsGen5Device || Device.Identity.DeviceTypeCode == 42 || Device.Identity.DeviceTypeCode == 36 || 
                Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") || Device.IsGen5Device ||Device.Identity.DeviceTypeCode == 42 || 
                    Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 65 || 
                    Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
                {
                    DataItem EnableDisplayTotalizerResetCTDataItem = _DeviceWidget.GetItem("EnableDisplayTotalizerResetCT");
                    DataItem EnableDisplayTotalizerResetViaDigitalDataItem = _DeviceWidget.GetItem("EnableDisplayTotalizerResetViaDigitalcommunication");
                    // If either flag item is absent from the widget, nothing is written and the
                    // result stays Good.
                    if (EnableDisplayTotalizerResetCTDataItem != null && EnableDisplayTotalizerResetViaDigitalDataItem != null)
                    {
                        // A flag counts as set when its value's text is "True" or "1"; any other
                        // text, such as "False" or "0", counts as clear.
                        bool IsDisableFromScreen = EnableDisplayTotalizerResetCTDataItem.Value.ToString() == "True" || EnableDisplayTotalizerResetCTDataItem.Value.ToString() == "1" ? true : false;
                        bool EnableDisplayTotalizerResetViaDigital = EnableDisplayTotalizerResetViaDigitalDataItem.Value.ToString() =="True" || EnableDisplayTotalizerResetViaDigitalDataItem.Value.ToString() =="1" ?true:false;

                        // Exactly one of the four blocks runs: digital clear with screen clear
                        // gives code 0, digital clear with screen set gives 1, digital set with
                        // screen clear gives 2, and both set gives 3. EnableDisplayTotalizerReset
                        // always follows the screen flag.
                        if (!EnableDisplayTotalizerResetViaDigital && !IsDisableFromScreen)
                        {
                            resultCTReset = TotalizerResetOptionCode(0);
                            WriteDisplayTotalizerReset(false);
                        }
                        if (!EnableDisplayTotalizerResetViaDigital && IsDisableFromScreen)
                        {
                            resultCTReset = TotalizerResetOptionCode(1);
                            WriteDisplayTotalizerReset(true);
                        }
                        if (EnableDisplayTotalizerResetViaDigital && !IsDisableFromScreen)
                        {
                            // Codes 2 and 3 go straight to Device.Write, without the definition
                            // check that TotalizerResetOptionCode performs.
                            resultCTReset = Device.Write("TotalizerResetOptionCode_CT", 2);
                            WriteDisplayTotalizerReset(false);
                        }
                        if (EnableDisplayTotalizerResetViaDigital && IsDisableFromScreen)
                        {
                            resultCTReset = Device.Write("TotalizerResetOptionCode_CT", 3);
                            WriteDisplayTotalizerReset(true);
                        }

                        // Success depends only on resultCTReset from the option-code write; only
                        // then are both flag hot items cleared.
                        if (StatusCode.IsGood(resultCTReset))
                        {
                            _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetCT");
                            _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetViaDigitalcommunication");
                        }
                        else
                        {
                            // The error text joins the rejection message, the device's
                            // write-protection message and the current time.
                            ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +" \n " + DateTime.Now, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,System.Windows.MessageBoxImage.Stop);
                        }
                    }
                }
            }
            return StatusCode.IsGood(resultCTReset);
        }
        /// <summary>
        /// Enable/disable display total reset
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private StatusCode WriteDisplayTotalizerReset(bool value)
        {
            // Returns Bad without writing when the device has no definition for this item, so
            // devices lacking it are left untouched.
            if (Device.GetDataItemDefinition("EnableDisplayTotalizerReset") != null)
            {
                return Device.Write("EnableDisplayTotalizerReset", value);
            }
            return StatusCode.Bad;
        }
        /// <summary>
        /// Write totalizer reset
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private StatusCode TotalizerResetOptionCode(int value)
        {
            // The same guard applies here: a missing TotalizerResetOptionCode_CT definition yields
            // Bad, which Execute then reports as a rejected write.
            if (Device.GetDataItemDefinition("TotalizerResetOptionCode_CT") != null)
            {
                return Device.Write("TotalizerResetOptionCode_CT", value);
            }
            return StatusCode.Bad;
        }
    }
}
