/*
 * Writes 0xfb to polled variable codes on the device in response to edits of the pressure source
 * and three enable items. First, for one device type and revision, a pressure source edited to 1
 * or 2 clears the first of the four slots whose device code is 0x35. Then each enable item edited
 * to 0 clears the slot named by its matching polling slot item. Execute returns true in every
 * path.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    public class PressureSourceEnableOperation : OperationBase, IOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public PressureSourceEnableOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            try
            {
                DataItem pc1 = _DeviceWidget.GetItem("PollingControlCode1");
                DataItem pc2 = _DeviceWidget.GetItem("PollingControlCode2");
                DataItem pc3 = _DeviceWidget.GetItem("DEN_HARTPollControlCode3");
                DataItem pc4 = _DeviceWidget.GetItem("DEN_HARTPollControlCode4");
                // This requires type 0x3D, software revision 17 (0x11, the same threshold the
                // slot-check operations use) or later, and none of the three named features
                // enabled.
                if (Device.Identity.DeviceTypeCode == 0x3D && Device.Identity.SoftwareRevision >= 17 && !Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
                {
                    var item_srcpre = _DeviceWidget.GetItem("PressureSource");
                    if (item_srcpre != null && item_srcpre.IsHot == true)
                    {
                        if (Convert.ToInt16(item_srcpre.Value) == 1 || Convert.ToInt16(item_srcpre.Value) == 2)
                        {
                            // The current codes are read from the device, not from the widget
                            // items. The else-if chain clears only the first slot holding 0x35, in
                            // order 1 to 4: if codes 2 and 4 both hold 0x35, only code 2 is
                            // written. A code of 0xfb is what PollingSlotFinder sends to
                            // DuplicatedMessage rather than SlotInUseMessage.
                            if (Convert.ToInt16(Device.ReadValue<UInt16>("PolledVariableCode1")) == 0x35)
                            {
                                Device.Write("PolledVariableCode1", 0xfb);
                            }
                            else if (Convert.ToInt16(Device.ReadValue<UInt16>("PolledVariableCode2")) == 0x35)
                            {
                                Device.Write("PolledVariableCode2", 0xfb);
                            }
                            else if (Convert.ToInt16(Device.ReadValue<UInt16>("DEN_PolledVariable_Code3")) == 0x35)
                            {
                                Device.Write("DEN_PolledVariable_Code3", 0xfb);
                            }
                            else if (Convert.ToInt16(Device.ReadValue<UInt16>("DEN_PolledVariable_Code4")) == 0x35)
                            {
                                Device.Write("DEN_PolledVariable_Code4", 0xfb);
                            }
                        }
                    }
                }
                // The slot value is matched as a string, so only "0" to "3" cause a write, and a
                // value such as "-1" writes nothing. The three enable blocks run independently, so
                // one call can clear several slots, and a slot named by two blocks is written
                // twice.
                var item_corr = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
                if ((item_corr != null) && item_corr.IsHot == true)
                {
                    if (Convert.ToInt16(item_corr.Value) == 0)
                    {
                        switch (Convert.ToString(_DeviceWidget.GetItem("PressurePollingSlot").Value))
                        {
                            case "0":
                                Device.Write("PolledVariableCode1", 0xfb);
                                break;
                            case "1":
                                Device.Write("PolledVariableCode2", 0xfb);
                                break;
                            case "2":
                                Device.Write("DEN_PolledVariable_Code3", 0xfb);
                                break;
                            case "3":
                                Device.Write("DEN_PolledVariable_Code4", 0xfb); 
                                break;
                        }
                    }
                }
                // Follows the same pattern for mass flow, with the slot taken from
                // MassFlowPollingSlot.
                var item_massflow = _DeviceWidget.GetItem("EnableMassFlowCalcFrmHART");
                if (item_massflow != null && item_massflow.IsHot == true)
                {
                    if (Convert.ToInt16(item_massflow.Value) == 0)
                    {
                        switch (Convert.ToString(_DeviceWidget.GetItem("MassFlowPollingSlot").Value))
                        {
                            case "0":
                                Device.Write("PolledVariableCode1", 0xfb);
                                break;
                            case "1":
                                Device.Write("PolledVariableCode2", 0xfb);
                                break;
                            case "2":
                                Device.Write("DEN_PolledVariable_Code3", 0xfb);
                                break;
                            case "3":
                                Device.Write("DEN_PolledVariable_Code4", 0xfb);
                                break;
                        }
                    }
                }
                // Follows the same pattern for corrected volume, with the slot taken from
                // VolumeFlowPollingSlot.
                var item_vol = _DeviceWidget.GetItem("EnableCorrectedVolFrmHART");
                if (item_vol != null && item_vol.IsHot == true)
                {
                    if (Convert.ToInt16(item_vol.Value) == 0)
                    {
                        switch (Convert.ToString(_DeviceWidget.GetItem("VolumeFlowPollingSlot").Value))
                        {
                            case "0":
                                Device.Write("PolledVariableCode1", 0xfb);
                                break;
                            case "1":
                                Device.Write("PolledVariableCode2", 0xfb);
                                break;
                            case "2":
                                Device.Write("DEN_PolledVariable_Code3", 0xfb);
                                break;
                            case "3":
                                Device.Write("DEN_PolledVariable_Code4", 0xfb);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed read or write ends the remaining steps here, but Execute still returns
                // true.
                log.Error("Exception Captured", ex);
            }
            return true;
        }
    }

}
