/*
 * Writes the second digital input's action settings from a widget's checkboxes to the device. The
 * constructor maps CHKDI2 checkbox names onto the same DIA device item names the first input's
 * operation uses. For every hot and enabled box, Execute writes 99 if the box is checked or 251 if
 * it is cleared. It ends with false and an error message on the first rejected write.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    class ConfigDI2SetupOperation : OperationBase
    {
        /// <summary>
        /// Keys are the widget's CHKDI2 checkbox items and values are device item names, identical
        /// to those in ConfigDI1SetupOperation. On the device, the two operations differ only in
        /// the value written for a checked box.
        /// </summary>
        private readonly Dictionary<string, string> _InputVariable;
        public ConfigDI2SetupOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            _InputVariable = new Dictionary<string, string>();
            _InputVariable.Add("CHKDI2StartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDI2StartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDI2ResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDI2ResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDI2ResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDI2ResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDI2ResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDI2IncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDI2ResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
        }
        public override bool Execute()
        {
            // Shared across the loop and never reset, so the n-th qualifying checkbox triggers a
            // Write that carries n items, the earlier ones included.
            var itemCollection = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            foreach (var item in _InputVariable)
            {
                var dataItemChk = _DeviceWidget.GetItem(item.Key);
                if ((dataItemChk.IsHot && dataItemChk.Enabled))
                {
                    ItemValue itemValue = null;
                    if ((Convert.ToBoolean(dataItemChk.Value)))
                    {
                        itemValue = new ItemValue
                        {
                            Name = item.Value,
                            Value = 99
                        };
                    }
                    else
                    {
                        itemValue = new ItemValue
                        {
                            Name = item.Value,
                            Value = 251
                        };
                    }
                    itemCollection.Add(itemValue);
                    // The message joins the localized rejection text, the device's
                    // write-protection message and the current time, and the loop then ends with
                    // false.
                    if ((!StatusCode.IsGood(Device.Write(new OperationContext(), itemCollection, out itemResultCollection, out diagnosticInfoCollection))))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
