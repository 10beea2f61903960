/*
 * Checks an edit to one of the polling slot items listed in Execute and asks for confirmation
 * through message boxes. It returns false when the user declines. Execute passes only the first
 * hot item, in a fixed order, to PollingSlotFinder. That method uses the item's value as a slot
 * index and the slot's polled variable code to choose SlotInUseMessage or DuplicatedMessage. Both
 * prompt when the item's device value differs from its edited value and is not -1.
 * SlotInUseMessage adds a warning prompt and may write PressureSource. No source settings or
 * polling control codes are read or written here.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;
namespace ProLink.DeviceUI
{
    public class PollingSlotOperation_SGM : OperationBase, IOperation
    {
        public PollingSlotOperation_SGM(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        
        public override bool Execute()
        {
            var item_prepoll = _DeviceWidget.GetItem("PressurePollingSlot");
            var item_exttemppoll = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
            var item_co2poll = _DeviceWidget.GetItem("CO2PollingSlot");
            var item_percentn2poll = _DeviceWidget.GetItem("PercentN2PollingSlot");
            var item_percentH2poll = _DeviceWidget.GetItem("PercentH2PollingSlot");
            var item_percentCOpoll = _DeviceWidget.GetItem("PercentCOPollingSlot");
            var item_massflowpoll = _DeviceWidget.GetItem("MassFlowPollingSlot");
            var item_volpoll = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
            var item_densitypoll = _DeviceWidget.GetItem("DiagnosticInputDensityPollingSlot");
            var item_pccode2 = _DeviceWidget.GetItem("PollingControlCode2");

            // The first hot item wins. If both PercentN2PollingSlot and MassFlowPollingSlot are
            // hot, only the N2 slot is checked and its answer is returned.
            if (item_prepoll != null && item_prepoll.IsHot == true)
                return PollingSlotFinder(item_prepoll);
            if (item_exttemppoll != null && item_exttemppoll.IsHot == true)
                return PollingSlotFinder(item_exttemppoll);
            if (item_co2poll != null && item_co2poll.IsHot == true)
                return PollingSlotFinder(item_co2poll);
            if (item_percentn2poll != null && item_percentn2poll.IsHot == true)
                return PollingSlotFinder(item_percentn2poll);
            if (item_percentH2poll != null && item_percentH2poll.IsHot == true)
                return PollingSlotFinder(item_percentH2poll);
            if (item_percentCOpoll != null && item_percentCOpoll.IsHot == true)
                return PollingSlotFinder(item_percentCOpoll);
            if (item_massflowpoll != null && item_massflowpoll.IsHot == true)
                return PollingSlotFinder(item_massflowpoll);
            if (item_volpoll != null && item_volpoll.IsHot == true)
                return PollingSlotFinder(item_volpoll);
            if (item_densitypoll != null && item_densitypoll.IsHot == true)
                return PollingSlotFinder(item_densitypoll);
            // No hot slot item leaves nothing to check.
            return true;
        }

        /// <summary>
        /// A Source.Value outside 0 to 3 matches no case and returns true. The polled variable
        /// items are read here without null tests, so the slot that is chosen must exist in this
        /// widget.
        /// </summary>
        public bool PollingSlotFinder(DataItem Source)
        {
            //First 4 slots
            var pc1 = _DeviceWidget.GetItem("PolledVariableCode1");
            var pc2 = _DeviceWidget.GetItem("PolledVariableCode2");
            var pc3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            var pc4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            var pccode1 = _DeviceWidget.GetItem("PollingControlCode1");
            var pccode2 = _DeviceWidget.GetItem("PollingControlCode2");
            var pccode3 = _DeviceWidget.GetItem("DEN_HARTPollControlCode3");
            var pccode4 = _DeviceWidget.GetItem("DEN_HARTPollControlCode4");
            bool temVALUE = true;
            switch (Convert.ToInt16(Source.Value))
            {
                case 0:
                    // For slots 0 and 1, a code of 0xfb or 0xfa goes to DuplicatedMessage, and any
                    // other code goes to SlotInUseMessage.
                    if ((Convert.ToInt16(pc1.Value) != 0xfb) && (Convert.ToInt16(pc1.Value) != 0xfa))
                    {
                        temVALUE = SlotInUseMessage(Source, pc1);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    }
                    break;
                case 1:
                    if ((Convert.ToInt16(pc2.Value) != 0xfb) && (Convert.ToInt16(pc2.Value) != 0xfa))
                    {
                        temVALUE = SlotInUseMessage(Source, pc2);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    }
                    break;
                case 2:
                    // Slots 2 and 3 test only 0xfb. For example, a code of 0xfa in
                    // DEN_PolledVariable_Code3 goes to SlotInUseMessage.
                    if (Convert.ToInt16(pc3.Value) != 0xfb)
                    {
                        temVALUE = SlotInUseMessage(Source, pc3);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    } break;
                case 3:
                    if (Convert.ToInt16(pc4.Value) != 0xfb)
                    {
                        temVALUE = SlotInUseMessage(Source, pc4);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    }
                    break;
            }
            return temVALUE;
        }

        /// <summary>
        /// Shows the OK/Cancel reassignment prompt only when the device value differs from the
        /// edited value and is not -1, for example device value 1 and edited value 3. Cancel
        /// returns false before the warning appears. Otherwise the Yes/No warning decides the
        /// result.
        /// </summary>
        public bool SlotInUseMessage(DataItem PollingItem, DataItem PolledVariable)
        {
            if (Convert.ToInt16(PollingItem.DeviceValue) != Convert.ToInt16(PollingItem.Value) && Convert.ToInt16(PollingItem.DeviceValue) != -1)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResults.OK)
                {
                    return false;
                }
            }
            if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
                // On Yes, for device type 0x3d at software revision 0x11 or later with polled
                // variable code 0x35 in the chosen slot, PressureSource is written as 2 before
                // returning true.
                if ((Device.Identity.DeviceTypeCode == 0x3d) && (Device.Identity.SoftwareRevision >= 0x11) && (Convert.ToInt16(PolledVariable.Value) == 0x35))
                {
                    Device.Write("PressureSource", 2);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Runs the same reassignment check with no warning prompt and no writes. It returns false
        /// only on Cancel, and true for an unchanged item or a device value of -1.
        /// </summary>
        public bool DuplicatedMessage(DataItem PolledItem)
        {
            if (Convert.ToInt16(PolledItem.DeviceValue) != Convert.ToInt16(PolledItem.Value) && Convert.ToInt16(PolledItem.DeviceValue) != -1)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResults.OK)
                {
                    return false;
                }
            }
            return true;
        }
    }   
}
