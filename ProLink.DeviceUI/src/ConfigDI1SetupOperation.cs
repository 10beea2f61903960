/*
 * Writes the digital-input action settings chosen on a widget's checkboxes to the device, with one
 * Write call per checkbox whose item is both hot and enabled. The constructor fills a map from
 * checkbox item names to device item names. Execute walks that map and turns each qualifying
 * checkbox into an ItemValue of 98 when checked or 251 when cleared. It stops at the first write
 * the device rejects, showing an error and returning false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    class ConfigDI1SetupOperation:OperationBase
    {
        /// <summary>
        /// Maps each checkbox item name (key) to a device data item name (value). The device names
        /// are the same ones ConfigDI2SetupOperation uses, but that operation writes a different
        /// value for a checked box.
        /// </summary>
        private readonly Dictionary<string, string> _InputVariable;
        public ConfigDI1SetupOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            _InputVariable = new Dictionary<string, string>();
            _InputVariable.Add("CHKDIAStartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDIAStartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDIAResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDIAResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDIAResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDIAResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDIAResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDIAIncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDIAResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDIAResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDIAResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
        }
        public override bool Execute()
        {
            // The collection is created once and never cleared, so each Write sends every item
            // added so far. With two qualifying checkboxes, the first call carries one item and
            // the second carries both.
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
                                            Value = 98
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
                    // A rejected write returns at once, and later checkboxes are not visited.
                    // Items written by earlier calls in this loop are not undone here.
                    if ((!StatusCode.IsGood(Device.Write(new OperationContext(), itemCollection,out itemResultCollection,out diagnosticInfoCollection))))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +DateTime.Now, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                        return false;
                    }
                }
            }
            // Reached when every qualifying checkbox was written, or when none qualified.
            return true;
        }
    }
}
