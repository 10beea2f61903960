/*
 * Checks nine polling-slot items in a fixed order and lets the user confirm or cancel a change to
 * the first one marked as edited (IsHot). PollingSlotFinder reads that item's value as a slot
 * index from 0 to 3 and looks up the polled-variable code held in the matching slot. A code other
 * than 251 leads to SlotInUseMessage, and exactly 251 leads to DuplicatedMessage. Both dialogs
 * return true to go on and false when the user declines. If no item is edited, or the index is
 * outside 0 to 3, the result is true.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using PLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class PollingSlotOperationSGM : OperationBase, IOperation
    {
        private ILog log = LogManager.GetLogger(typeof(PollingSlotOperation));

        public PollingSlotOperationSGM(IDeviceWidget deviceDataConfiguration):base(deviceDataConfiguration)
        {
        }

        public async Task<bool> ExecuteAsync()
        {
           
            // Items are looked up by name and may be absent, which is why each is null-checked
            // below before its IsHot flag is read.
            DataItem pressureValue = _DeviceWidget.GetItem("PressurePollingSlot");
            DataItem tempValue = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
            DataItem CO2Value = _DeviceWidget.GetItem("CO2PollingSlot");
            DataItem PercentN2Value = _DeviceWidget.GetItem("PercentN2PollingSlot");
            DataItem PercentH2Value = _DeviceWidget.GetItem("PercentH2PollingSlot");
            DataItem PercentCOValue = _DeviceWidget.GetItem("PercentCOPollingSlot");
            DataItem MassFlowValue = _DeviceWidget.GetItem("MassFlowPollingSlot");
            DataItem VolumeFlowValue = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
            DataItem DensityValue = _DeviceWidget.GetItem("DiagnosticInputDensityPollingSlot");

            DataItem pollingControlcode1 = _DeviceWidget.GetItem("PollingControlCode2");


            // Each branch returns at once, so only the first hot item in this order is handled; if
            // pressure and temperature both changed, only the pressure slot is checked.
            if (pressureValue != null && pressureValue.IsHot)
            {
                return await PollingSlotFinder(pressureValue);
            }

            if (tempValue != null && tempValue.IsHot)
            {
                return await PollingSlotFinder(tempValue);
            }

            if (CO2Value != null && CO2Value.IsHot)
            {
                return await PollingSlotFinder(CO2Value);
            }

            if (PercentN2Value != null && PercentN2Value.IsHot)
            {
                return await PollingSlotFinder(PercentN2Value);
            }

            if (PercentH2Value != null && PercentH2Value.IsHot)
            {
                return await PollingSlotFinder(PercentH2Value);
            }

            if (PercentCOValue != null && PercentCOValue.IsHot)
            {
                return await PollingSlotFinder(PercentCOValue);
            }

            if (MassFlowValue != null && MassFlowValue.IsHot)
            {
                return await PollingSlotFinder(MassFlowValue);
            }

            if (VolumeFlowValue != null && VolumeFlowValue.IsHot)
            {
                return await PollingSlotFinder(VolumeFlowValue);
            }

            if (DensityValue != null && DensityValue.IsHot)
            {
                return await PollingSlotFinder(DensityValue);
            }

            // No edited polling item means there is nothing to confirm, so the operation proceeds.
            return true;
        }

        /// <summary>
        /// Maps the edited item's slot index to the polled-variable item for that slot and chooses
        /// which confirmation dialog to run; its result becomes the operation's result.
        /// </summary>
        public async Task<bool> PollingSlotFinder(DataItem source)
        {
            DataItem polledVar1 = _DeviceWidget.GetItem("PolledVariableCode1");
            DataItem polledVar2 = _DeviceWidget.GetItem("PolledVariableCode2");
            DataItem polledVar3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            DataItem polledVar4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");

            DataItem polledCode1 = _DeviceWidget.GetItem("PollingControlCode1");
            DataItem polledCode2 = _DeviceWidget.GetItem("PollingControlCode2");
            DataItem polledCode3 = _DeviceWidget.GetItem("DEN_HARTPollControlCode3");
            DataItem polledCode4 = _DeviceWidget.GetItem("DEN_HARTPollControlCode4");

            bool final = true;

            // The source value is the slot index, so a value of 2, for example, selects polledVar3
            // (the DEN_PolledVariable_Code3 item).
            switch (Convert.ToInt16(source.Value))
            {
                case 0:
                    // A code other than 251 passes this slot's variable item to SlotInUseMessage;
                    // exactly 251 runs DuplicatedMessage on the source item alone.
                    if (Convert.ToInt16(polledVar1.Value) != 251)
                    {
                        bool result = await SlotInUseMessage(source, polledVar1);
                        final = result;
                    }
                    else
                    {
                        bool result = await DuplicatedMessage(source);
                        final = result;
                    }
                    break;
                case 1:
                    {
                        if (Convert.ToInt16(polledVar2.Value) != 251)
                        {
                            bool result = await SlotInUseMessage(source, polledVar2);
                            final = result;
                        }
                        else
                        {
                            bool result = await DuplicatedMessage(source);
                            final = result;
                        }
                        break;
                    }
                case 2:
                    {
                        if (Convert.ToInt16(polledVar3.Value) != 251)
                        {
                            bool result = await SlotInUseMessage(source, polledVar3);
                            final = result;
                        }
                        else
                        {
                            bool result = await DuplicatedMessage(source);
                            final = result;
                        }
                        break;
                    }
                case 3:
                    {
                        if (Convert.ToInt16(polledVar4.Value) != 251)
                        {
                            bool result = await SlotInUseMessage(source, polledVar4);
                            final = result;
                        }
                        else
                        {
                            bool result = await DuplicatedMessage(source);
                            final = result;
                        }
                        break;
                    }

                // Indices outside 0 to 3 show no dialog and return the initial true.
                default:
                    return final;

            }

            return final;
        }

        /// <summary>
        /// Runs up to two dialogs in order, and a refusal at either one returns false. When the
        /// user accepts both, it may also write a pressure source setting to the device.
        /// </summary>
        public async Task<bool> SlotInUseMessage (DataItem pollingItem, DataItem polledVariable)
        {
            StatusCode status = StatusCode.Bad;

            // The first dialog appears only when the item's edited value differs from the value
            // read from the device and that device value is not -1. For example, DeviceValue 0 and
            // Value 1 shows it, while DeviceValue -1 skips it. A Cancel here returns false before
            // the second dialog is shown.
            if (Convert.ToInt16(pollingItem.DeviceValue) != Convert.ToInt16(pollingItem.Value) && Convert.ToInt16(pollingItem.DeviceValue) != -1)
            {
                var result = await ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning);

                if (result != MessageBoxResults.OK)
                {
                    return false;
                }
            }

            // Once past the first check, this Yes/No warning is always shown. Yes returns true and
            // No returns false.
            var answer = await ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            if (answer == MessageBoxResults.Yes)
            {
                var devType = Device.Identity.DeviceTypeCode;

                // The PressureSource write of 2 happens only for device type 61 at software
                // revision 17 or later, and only when the slot's variable code is 53. The method
                // returns true whether or not this write is made.
                if (devType == 61 && Device.Identity.SoftwareRevision >= 17)
                {
                    if(Convert.ToInt16(polledVariable.Value) == 53)
                    {
                        status = Device.Write("PressureSource", 2);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same edited-versus-device test as the first check in SlotInUseMessage, but
        /// shows just that one dialog. OK returns true and any other choice returns false. When the
        /// values match, or the device value is -1, it returns true without asking.
        /// </summary>
        public async Task<bool> DuplicatedMessage(DataItem polledItem)
        {

            if (Convert.ToInt16(polledItem.DeviceValue) != Convert.ToInt16(polledItem.Value) && Convert.ToInt16(polledItem.DeviceValue) != -1)
            {
                var result = await ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning);

                if (result == MessageBoxResults.OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
