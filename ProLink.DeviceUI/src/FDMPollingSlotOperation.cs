/*
 * Checks an edit to one of the device's polling slot items before it goes ahead. It asks the user
 * to confirm through message boxes and returns false when they decline. For a listed set of device
 * type codes, Execute first refuses a source set to 1 whose slot has a polling control code of 0.
 * It then passes the first hot slot item, in a fixed order, to PollingSlotFinder. That method uses
 * the item's value as a slot index and the slot's polled variable code to choose SlotInUseMessage
 * or DuplicatedMessage. SlotInUseMessage may also write to the device.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Execute returns false when a source check fails or the user cancels a prompt, and true in
    /// every other path.
    /// </summary>
    public class FDMPollingSlotOperation : OperationBase, IOperation
    {
        public FDMPollingSlotOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        
        public override bool Execute()
        {
            // All fourteen items are fetched up front. Each IsHot test below checks its item for
            // null first, so an item that is not present in this widget is skipped.
            var item_prepoll = _DeviceWidget.GetItem("PressurePollingSlot");
            var item_calpoll = _DeviceWidget.GetItem("CalorificValuePollingSlot");
            var item_wcpoll = _DeviceWidget.GetItem("WaterCutPollingSlot");
            var item_temppoll = _DeviceWidget.GetItem("TemperaturePollingSlot");
            var item_massflowpoll = _DeviceWidget.GetItem("MassFlowPollingSlot");
            var item_volpoll = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
            var item_exttemppoll = _DeviceWidget.GetItem("TemperaturePollingSlotExt");
            var item_tempsource = _DeviceWidget.GetItem("TemparatureSource_Gen5");
            var item_densitypoll = _DeviceWidget.GetItem("DiagnosticInputDensityPollingSlot");
            var item_SourcePres = _DeviceWidget.GetItem("PressureSource");
            var item_SourceCV = _DeviceWidget.GetItem("CalorificValueSource");
            var item_SourceNOC = _DeviceWidget.GetItem("NOCSource");
            var item_GasDensitypoll = _DeviceWidget.GetItem("GasDensityPollingSlot");
            var item_extwc = _DeviceWidget.GetItem("ExternalWaterCutPollingSlot");
            // Only these device type codes get the source checks. For any other device, control
            // goes straight to the slot search below.
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x49 || Device.Identity.DeviceTypeCode == 0x4b || Device.Identity.DeviceTypeCode == 0x4a || Device.Identity.DeviceTypeCode == 0x4C || Device.Identity.DeviceTypeCode == 0x48 || Device.Identity.DeviceTypeCode == 0x4f || Device.Identity.DeviceTypeCode == 0x52)
            {
                // A hot source item set to 1 has its matching slot's value passed to
                // DuplicatedMessage's sibling DontPollMessage. A false result ends Execute with
                // false before any slot is searched. For example, TemparatureSource_Gen5 = 1 with
                // TemperaturePollingSlot = 0 and PollingControlCode1 = 0 shows the message and
                // returns false.
                if (item_tempsource != null && item_tempsource.IsHot == true)
                {
                    if ((Convert.ToInt16(_DeviceWidget.GetItem("TemparatureSource_Gen5").Value) == 1) && DontPollMessage(Convert.ToInt16(item_temppoll.Value)) == false)
                    { return false; }
                }
                // Same check for the pressure source against the pressure slot, then for the
                // calorific value source against its slot.
                if (item_SourcePres != null && item_SourcePres.IsHot == true)
                {
                    if ((Convert.ToInt16(_DeviceWidget.GetItem("PressureSource").Value) == 1) && DontPollMessage(Convert.ToInt16(item_prepoll.Value)) == false)
                    { return false; }
                }
                if (item_SourceCV != null && item_SourceCV.IsHot == true)
                {
                    if ((Convert.ToInt16(_DeviceWidget.GetItem("CalorificValueSource").Value) == 1) && DontPollMessage(Convert.ToInt16(item_calpoll.Value)) == false)
                    { return false; }
                }
            }

            // Only the first hot slot item in this order is checked, and its result is returned at
            // once. If both the calorific value and water cut slots are hot, only the calorific
            // value slot is examined.
            if (item_calpoll != null && item_calpoll.IsHot == true)
                return PollingSlotFinder(item_calpoll);
            // For device type 0x34 the pressure slot is passed over, so the search continues with
            // the water cut item.
            if (item_prepoll != null && item_prepoll.IsHot == true && Device.Identity.DeviceTypeCode != 0x34)
                return PollingSlotFinder(item_prepoll);
            if (item_wcpoll != null && item_wcpoll.IsHot == true)
                return PollingSlotFinder(item_wcpoll);
            if (item_extwc != null && item_extwc.IsHot == true)
                return PollingSlotFinder(item_extwc);
            if (item_temppoll != null && item_temppoll.IsHot == true)
                return PollingSlotFinder(item_temppoll);
            if (item_exttemppoll != null && item_exttemppoll.IsHot == true)
                return PollingSlotFinder(item_exttemppoll);
            if (item_massflowpoll != null && item_massflowpoll.IsHot == true)
                return PollingSlotFinder(item_massflowpoll);
            if(item_volpoll != null && item_volpoll.IsHot == true)
                return PollingSlotFinder(item_volpoll);
            if (item_densitypoll != null && item_densitypoll.IsHot == true)
                return PollingSlotFinder(item_densitypoll);
            if (item_GasDensitypoll != null && item_GasDensitypoll.IsHot == true)
                return PollingSlotFinder(item_GasDensitypoll);
            // No hot slot item means there is nothing to check.
            return true;
        }

        /// <summary>
        /// A slot index of 0 or 1 reads PollingControlCode1 or PollingControlCode2. If that code is
        /// 0, an information message is shown and the method returns false. Any other index, such
        /// as 2, 3 or -1, returns true without reading anything.
        /// </summary>
        public bool DontPollMessage(int PollValue)
        {
            switch (PollValue)
            {
                case 0:
                    if (Convert.ToInt16(_DeviceWidget.GetItem("PollingControlCode1").Value) == 0)
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("DontPollMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        {
                            return false;
                        }
                    }
                    break;
                case 1:
                    if (Convert.ToInt16(_DeviceWidget.GetItem("PollingControlCode2").Value) == 0)
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("DontPollMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        {
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Source.Value is taken as a slot index from 0 to 3. Any other value, such as -1, matches
        /// no case and leaves the result true. The polled variable code held for that slot picks
        /// the path: 0xfb (and, for slots 0 and 1, also 0xfa) goes to DuplicatedMessage, and any
        /// other code goes to SlotInUseMessage.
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
                    // A null polled variable item fails the first test and falls through to
                    // DuplicatedMessage.
                    if ((pc1 != null && (Convert.ToInt16(pc1.Value) != 0xfb)) && (Convert.ToInt16(pc1.Value) != 0xfa))
                    {
                        temVALUE = SlotInUseMessage(Source, pc1);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    }
                    break;
                case 1:
                    if (pc2 != null && (Convert.ToInt16(pc2.Value) != 0xfb) && (Convert.ToInt16(pc2.Value) != 0xfa))
                    {
                        temVALUE = SlotInUseMessage(Source, pc2);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    }
                    break;
                case 2:
                    // Slots 2 and 3 compare against 0xfb only. For example, a
                    // DEN_PolledVariable_Code3 of 0xfa leads to SlotInUseMessage here, not
                    // DuplicatedMessage.
                    if (pc3 != null && (Convert.ToInt16(pc3.Value) != 0xfb))
                    {
                        temVALUE = SlotInUseMessage(Source, pc3);
                    }
                    else
                    {
                        temVALUE = DuplicatedMessage(Source);
                    } break;
                case 3:
                    if (pc4 != null && (Convert.ToInt16(pc4.Value) != 0xfb))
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
        /// Runs up to two prompts in sequence. The first is an OK/Cancel reassignment prompt, shown
        /// only when the slot item's device value differs from its edited value and is not -1. For
        /// example, device value 0 with edited value 2 shows it. Cancel returns false at once. The
        /// Yes/No warning then follows every time.
        /// </summary>
        public bool SlotInUseMessage(DataItem PollingItem, DataItem PolledVariable)
        {
            if (Convert.ToInt16(PollingItem.DeviceValue) != Convert.ToInt16(PollingItem.Value) && Convert.ToInt16(PollingItem.DeviceValue) != -1)
            {
                if(ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResults.OK)
                {
                    // This device type list is narrower than the one Execute uses: 0x48, 0x4a and
                    // 0x4b are absent.
                    if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x49 || Device.Identity.DeviceTypeCode == 0x4c || Device.Identity.DeviceTypeCode == 0x4f || Device.Identity.DeviceTypeCode == 0x52)
                    {
                        // The switch is on the slot being left, taken from DeviceValue, so that
                        // slot's polling control code is written as 0. A previous slot of 2 or 3
                        // writes nothing. This write is sent before the warning below, so
                        // answering No there does not undo it.
                        switch (Convert.ToInt16(PollingItem.DeviceValue))
                        {
                            case 0:
                                Device.Write("PollingControlCode1", 0);
                                break;
                            case 1:
                                Device.Write("PollingControlCode2", 0);
                                break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            // Yes returns true. For type 0x3d at software revision 0x11 or later, where the slot's
            // polled variable code is 0x35, PressureSource is first written as 2. No returns
            // false.
            if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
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
        /// Runs only the reassignment check: it returns false on Cancel and writes nothing to the
        /// device. An unchanged item, or one whose device value is -1, returns true without a
        /// prompt.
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
