/*
 * Defines print-screen items that each derive one printable Value from device reads and then hand
 * off to the base GetPrintableItem. Many test one bit of a device bitmask, either the feature key
 * code or the print request flags. Others map enumerated codes or polled-variable slots to small
 * display codes, split a packed hexadecimal word into byte fields, join two 16-bit words, or
 * compute a value from a calibration string. Each override sets Value before calling the base. In
 * several classes a null read or an unmatched code leaves Value as it was.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Value becomes true when mask 2048 is set in FeatureKeyCode; for example, a code of 2050
    /// (2048 + 2) gives true. If the read returns null, Value is not assigned and keeps its
    /// previous content, as in the other feature-key classes.
    /// </summary>
    public class MeterVerificationFreaturePrint : PrintScreenItemBase
   {
       public override PrintItem GetPrintableItem()
       {
           object tempValue = null;
           Context.Device.Read("FeatureKeyCode", out tempValue);
           if (tempValue != null)
           {
               Value = ((Convert.ToInt32(tempValue) & 2048) == 2048);
           }
           return base.GetPrintableItem();
       }
   }
    public class ConcentrationFeaturePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 16. A code of 24 (16 + 8) gives true here and also in
                // PetroleumMeasurementPrint, which tests mask 8.
                Value = ((Convert.ToInt32(tempValue) & 16) == 16);
            }
            return base.GetPrintableItem();
        }
    }

    public class PetroleumMeasurementPrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                Value = ((Convert.ToInt32(tempValue) & 8) == 8);
            }
            return base.GetPrintableItem();
        }
    }

    /// <summary>
    /// Tests mask 32 of FeatureKeyCode.
    /// </summary>
    public class DiscreteBatcherPrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                Value = ((Convert.ToInt32(tempValue) & 32) == 32);
            }
            return base.GetPrintableItem();
        }
    }
    public class NOOCFeaturePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 1024 of FeatureKeyCode.
                Value = ((Convert.ToInt32(tempValue) & 1024) == 1024);
            }
            return base.GetPrintableItem();
        }
    }
    public class TMRFeaturePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 4096 of FeatureKeyCode.
                Value = ((Convert.ToInt32(tempValue) & 4096) == 4096);
            }
            return base.GetPrintableItem();
        }
    }
    public class PVRFeaturePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                Value = ((Convert.ToInt32(tempValue) & 1024) == 1024);
            }
            return base.GetPrintableItem();
        }
    }
    public class TBRFeaturePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 8192 of FeatureKeyCode.
                Value = ((Convert.ToInt32(tempValue) & 8192) == 8192);
            }
            return base.GetPrintableItem();
        }
    }
    public class CustodyTransferPrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests the lowest bit (mask 1), so any odd FeatureKeyCode gives true.
                Value = ((Convert.ToInt32(tempValue) & 1) == 1);
            }
            return base.GetPrintableItem();
        }
    }
    public class FlowOnlyDevicePrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 2, so a code of 3 sets this item and CustodyTransferPrint together.
                Value = ((Convert.ToInt32(tempValue) & 2) == 2);
            }
            return base.GetPrintableItem();
        }
    }
    public class PIDFunctionBlockPrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 256 of FeatureKeyCode.
                Value = ((Convert.ToInt32(tempValue) & 256) == 256);
            }
            return base.GetPrintableItem();
        }
    }
    public class MarineBunkeringPrint : PrintScreenItemBase
    {
        /// <summary>
        /// Holds the raw FeatureKeyCode from the last read; as a field it keeps that object between
        /// calls.
        /// </summary>
        object value ;
        /// <summary>
        /// Updates Value from mask 16384 of FeatureKeyCode, and only when the read is non-null.
        /// </summary>
        private void setValue()
        {

            Context.Device.Read("FeatureKeyCode", out value);
            if (value != null)
            {
                Value = ((Convert.ToInt32(value) & 16384) == 16384);
            }
        }
        public override PrintItem GetPrintableItem()
        {
            // Device type 65 at software revision 78 or later reads the feature bit without the
            // license check. Every other device shows false unless the VelledexService license is
            // valid.
            if (Context.Device != null && Context.Device.Identity.DeviceTypeCode == 65 && Context.Device.Identity.SoftwareRevision >= 78)
            {
                setValue();

            }
            else
                if (Context.LicenseService.IsValid("VelledexService") == false)
                {
                   Value = false;
                }
                else
                {
                   setValue();

                }

            
            return base.GetPrintableItem();
        }
    }

    public class FrequencyInputPrint : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            object tempValue = null;
            Context.Device.Read("FeatureKeyCode", out tempValue);
            if (tempValue != null)
            {
                // Tests mask 128 of FeatureKeyCode.
                Value = ((Convert.ToInt32(tempValue) & 128) == 128);
            }
            return base.GetPrintableItem();
        }
    }
    public class ResponseTimeFreaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            double freqFilterValue = 0.1;
            double phaseFilterValue = 0.1;
            string freqFilterStr = Context.Device.ReadValue<string>("ChainFrequencyFilter");
            string phaseFilterStr = Context.Device.ReadValue<string>("ChainPhaseFilter");
            // Value is 1 only when both filter strings equal 0.1 as formatted by the current
            // culture's ToString, for example "0.1" under a culture that uses a period. Any other
            // text, including "0.10", gives 0. A UInt32 is stored here, not a bool.
            Value = ((freqFilterStr == freqFilterValue.ToString()) && (phaseFilterStr == phaseFilterValue.ToString())) ? Convert.ToUInt32(1) : Convert.ToUInt32(0);
            
            return base.GetPrintableItem();
        }
    }
    public class EntrainedGasHandlingFreaturePrint : PrintScreenItemBase
    {

        /// <summary>
        /// These codes are compared against device reads in IsEntrainAirHandlingEnabled.
        /// </summary>
        const int FAULT_CODE_NONE = 4;
        const int FAULT_ACT_NONE = 5;
        const int UPDATE_SPECIAL = 100;
        const int UPDATE_HART_SPECIAL = 2;
        const int PV_MASS_FLOW_RATE = 0;

        public override PrintItem GetPrintableItem()
        {
            ShowOrHideEnatrainedGasControls();
            return base.GetPrintableItem();
        }

        /// <summary>
        /// For device type 37 at software revision 43 or 44, EnableDiscreteBatcher is read. If that
        /// setting is true, or the enhanced-core feature is enabled, Value is not set here and
        /// keeps its previous content.
        /// </summary>
        private void ShowOrHideEnatrainedGasControls()
        {
            int deviceType = Context.Device.Identity.DeviceTypeCode;
            bool discreteBatcherFeatureInSpecialSoft = false;

            if ((Context.Device.Identity.DeviceTypeCode == 37
                && Context.Device.Identity.SoftwareRevision >= 43 && Context.Device.Identity.SoftwareRevision <= 44))
            {
                discreteBatcherFeatureInSpecialSoft = Context.Device.ReadValue<bool>("EnableDiscreteBatcher");

            }

            if (!Context.Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !discreteBatcherFeatureInSpecialSoft)
            {
                Value = IsEntrainAirHandlingEnabled(deviceType);
            }
        }

        /// <summary>
        /// Combines two checks. The first needs the primary and frequency output fault codes equal
        /// to FAULT_CODE_NONE and the digital-communication fault action equal to FAULT_ACT_NONE.
        /// Device types other than 37, 41 and 42 also need the secondary output fault code to
        /// match. The second needs the core update rate to match the special value (2 on HART
        /// devices, 100 otherwise) or the 100 Hz variable assignment to equal PV_MASS_FLOW_RATE.
        /// For example, a HART device with all fault codes 4, action 5 and update rate 2 returns
        /// true.
        /// </summary>
        private bool IsEntrainAirHandlingEnabled(int deviceTypeCode)
        {
            int primaryOutFaultCode = Context.Device.ReadValue<int>("PrimaryOutputFaultCode");
            int secondaryOutFaultCode = Context.Device.ReadValue<int>("SecondaryOutputFaultCode");
            int freqOutFaultCode = Context.Device.ReadValue<int>("FrequencyOutputFaultCode");
            int hartDigComAction = Context.Device.ReadValue<int>("DigitalCommFaultActionCode");
            int hartVarSpecialUpdatevariable = Context.Device.ReadValue<int>("100HzUpdateRateVariableAssignment");
            int coreVarSpecialUpate = Context.Device.ReadValue<int>("DSPBasicCalcUpdateRate");
            bool condition1 = false;
            bool condition2 = false;
            condition1 = primaryOutFaultCode == FAULT_CODE_NONE &&
                         freqOutFaultCode == FAULT_CODE_NONE && hartDigComAction == FAULT_ACT_NONE;
            if (deviceTypeCode != 42 && deviceTypeCode != 41 && deviceTypeCode != 37 ) 
            {
                if (condition1)
                    condition1 = secondaryOutFaultCode == FAULT_CODE_NONE;
            }
            if (Context.Device.IsFeatureEnabled("IsHart"))
            {

                condition2 = (coreVarSpecialUpate == UPDATE_HART_SPECIAL || hartVarSpecialUpdatevariable == PV_MASS_FLOW_RATE);
            }
            else
                condition2 = (coreVarSpecialUpate == UPDATE_SPECIAL || hartVarSpecialUpdatevariable == PV_MASS_FLOW_RATE) ;

            return condition1 & condition2;
        }
    }
    public class EnableDisplayTotalizerResetCTFreaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // Codes 0 and 2 give 0 and codes 1 and 3 give 1, which follows the low bit. The
            // matching flag is also written to the device, so producing this print item changes
            // device configuration. Any other code leaves both Value and the device untouched.
            var value = Context.Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            switch (value)
            {
                case "0":
                case "2":
                    Value = 0;
                    Context.Device.Write("EnableDisplayTotalizerReset", false);
                    break;
                case "1":
                case "3":
                    Value = 1;
                    Context.Device.Write("EnableDisplayTotalizerReset", true);
                    break;
                default:
                    break;
            }
            return base.GetPrintableItem();
        }
    }
    public class ProductiontypeAdancedPhaseManagementII : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // OutputType 1 or 2 gives 0, and 3 to 5 give 1; any other value leaves Value as it
            // was.
            var value = Context.Device.ReadValue<ushort>("OutputType");
            switch (value)
            {
                case 1:
                case 2:
                    Value = 0;
                    break;
                case 3:
                case 4:
                case 5:
                    Value = 1;
                    break;
                default:
                    break;
            }

            return base.GetPrintableItem();
        }
    }
    public class EnableDisplayTotalizerResetViaDigitalcommunicationFreaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // Reads the same option code as the CT item but follows the other bit: codes 2 and 3
            // give 1, and 0 and 1 give 0. Nothing is written to the device.
            var value = Context.Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            switch (value)
            {
                case "0":
                case "1":
                    Value = 0;
                    break;
                case "2":
                case "3":
                    Value = 1;
                    break;
                default:
                    break;
            }
            return base.GetPrintableItem();
        }
    }
    public class TemparatureResistance0FreaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // The string holds slope and offset separated by 'T'. Trailing NUL padding is trimmed
            // first, and an empty or whitespace result returns without setting Value. Parsing uses
            // en-US formatting, so a period is the decimal separator whatever the machine culture.
            var strValues = Context.Device.ReadValue<string>("TemperatureCalSlopeAndOffset_Str16").Trim('\0');
            if (String.IsNullOrWhiteSpace(strValues)) return base.GetPrintableItem();

            string[] arrValues = strValues.Split('T');
            Double slope = 0, offset = 0, Result;
            var currentCulture = new System.Globalization.CultureInfo("en-US");
            // A string with no 'T' leaves no second field, so arrValues[1] throws
            // IndexOutOfRangeException; a malformed number throws FormatException. Both are
            // logged, and the item is returned with Value unchanged.
            try
            {
                slope = Convert.ToDouble(arrValues[0], currentCulture);
                offset = Convert.ToDouble(arrValues[1], currentCulture);
            }
            catch (Exception x)
            { log.Error("Exception Occured during Printing Temperature screen while calucating Resitance 0 ", x); return base.GetPrintableItem(); }

            // A zero slope is replaced by 1 so the division below stays finite.
            if (slope == 0) slope = 1;
            Double C0 = 0;
            // With C0 at 0, Result is just -offset. For "1.0T0.5", Result = -0.5 and Value = -0.5
            // / 2.564 + 100 ≈ 99.805.
            Result = (C0 / slope) - offset;
            Value = ((Result - 0.0) / 2.564) + 100.0;
            return base.GetPrintableItem();
        }
    }
    public class TemparatureResistance100FreaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var strValues = Context.Device.ReadValue<string>("TemperatureCalSlopeAndOffset_Str16").Trim('\0');
            if (String.IsNullOrWhiteSpace(strValues)) return base.GetPrintableItem();

            string[] arrValues = strValues.Split('T');
            Double slope = 0, offset = 0, Result;
            System.Globalization.CultureInfo currentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                slope = Convert.ToDouble(arrValues[0],currentCulture);
                offset = Convert.ToDouble(arrValues[1], currentCulture);
            }
            catch (Exception x)
            { log.Error("Exception Occured during Printing Temperature screen while calucating Resitance 100 ", x); return base.GetPrintableItem(); }

            if (slope == 0) slope = 1;
            // Uses the same parsing as the 0-point item, with 100 in place of 0. For "1.0T0.5",
            // Result = 100 - 0.5 = 99.5 and Value = (99.5 - 100) / 2.632 + 138.5 ≈ 138.31.
            Result = 100.0 / slope - offset;
            Value = ((Result-100.0) / 2.632) + 138.5;
            return base.GetPrintableItem();
            
        }
    }
    public class PressureSourceFreaturePrint : PrintScreenItemBase
    {
        int pressureVariableCode = 53;

        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // The two ifs are exact complements, so Value ends as 1 when either polled slot holds
            // code 53 and 0 otherwise.
            if (polledcodeforslot3 != pressureVariableCode && polledcodeforslot4 != pressureVariableCode)
            {
                Value = 0;
            }
            if (polledcodeforslot3 == pressureVariableCode || polledcodeforslot4 == pressureVariableCode)
            {
                Value = 1;
            }

            return base.GetPrintableItem();
        }
    }
    public class NOCSourceFreaturePrint : PrintScreenItemBase
    {

        int NOCVariableCode = 71;

        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // Uses the same two-slot test as PressureSourceFreaturePrint, with code 71.
            if (polledcodeforslot3 != NOCVariableCode && polledcodeforslot4 != NOCVariableCode)
            {
                Value = 0;
            }
            if (polledcodeforslot3 == NOCVariableCode || polledcodeforslot4 == NOCVariableCode)
            {
                Value = 1;
            }

            return base.GetPrintableItem();
        }
    }
    public class TemperatureSourceFreaturePrint : PrintScreenItemBase
    {

        int temperatureVariableCode = 55;

        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // ExternalTemperatureInput is read only when neither slot polls 55; it gives 0 when
            // true and 2 when false. A match in either slot gives 1.
            if (polledcodeforslot3 != temperatureVariableCode && polledcodeforslot4 != temperatureVariableCode)
            {
                if (Context.Device.ReadValue<bool>("ExternalTemperatureInput"))
                    Value = 0;
                else
                    Value = 2;
            }
            if (polledcodeforslot3 == temperatureVariableCode || polledcodeforslot4 == temperatureVariableCode)
            {
                Value = 1;
            }
            return base.GetPrintableItem();


        }
    }

    public class TicketProcessMonitorAllScreen : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.ProcessMonitor;
            // Value is true only when every bit of the ProcessMonitor code is set in
            // DIPrintRequestConfigFlags. PrintBatchTicket and the other Ticket classes repeat this
            // test, each with its own PrinterConfigCode member.
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class PrintBatchTicket : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.BatchTicket;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketAllConfigurationData : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.AllConfigurationData;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketAlarmHistory : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.AlarmHistory;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketActiveAlarmLog : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.ActiveAlarmLog;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketAuditTrailEventLog : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.AuditTrailEventLog;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketEnablePrinterTest : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.EnablePrinterTest;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketMonitorScreen1 : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.MonitorScreen1;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketMonitorScreen2 : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.MonitorScreen2;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketMonitorScreen3 : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.MonitorScreen3;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketMonitorScreen4 : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.MonitorScreen4;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketMonitorScreen5 : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.MonitorScreen5;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class TicketAlarmEventLog : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int printRequestConfigFlags = Context.Device.ReadValue<int>("DIPrintRequestConfigFlags");
            int selectedItem = (int)PrinterConfigCode.AlarmEventLog;
            Value = (selectedItem & printRequestConfigFlags) == selectedItem;
            return base.GetPrintableItem();
        }
    }
    public class ResourceBlkNormal : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // ResourceModeBlk is formatted as lowercase hex and padded to eight digits. This class
            // and the three after it each take one byte: digits 0–1 here, then 2–3, 4–5 and 6–7.
            // For 0x1A2B3C4D this item gives 0x1A = 26, and the others give 43, 60 and 77.
            var Actual = Convert.ToString(Context.Device.ReadValue<uint>("ResourceModeBlk"), 16);
            // A result shorter than eight digits gets leading zeros.
            if (Actual.Length < 8)
            {
                Actual = Actual.PadLeft(8, '0');
            }
                string MasterActual = Actual.Substring(0, 2);
                Value = Convert.ToInt32(MasterActual, 16);
            return base.GetPrintableItem();
        }
    }
    public class ResourceBlkPermitted : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var Actual = Convert.ToString(Context.Device.ReadValue<uint>("ResourceModeBlk"), 16);
            // For a raw value of 0xFF the padded string is "000000ff", so this item gives 0 and
            // ResourceBlkTarget gives 255.
            if (Actual.Length < 8)
            {
                Actual = Actual.PadLeft(8, '0');
            }

            {
                string Permitted = Actual.Substring(2, 2);
                Value = Convert.ToInt32(Permitted, 16);
            }
            return base.GetPrintableItem();
        }
    }
    public class ResourceBlkActual : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var Actual = Convert.ToString(Context.Device.ReadValue<uint>("ResourceModeBlk"), 16);
            if (Actual.Length < 8)
            {
                Actual = Actual.PadLeft(8, '0');
            }

            {
                string ActualValue = Actual.Substring(4, 2);
                Value = Convert.ToInt32(ActualValue, 16);
            }
            return base.GetPrintableItem();
        }
    }
    public class ResourceBlkTarget : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var Actual = Convert.ToString(Context.Device.ReadValue<uint>("ResourceModeBlk"), 16);
            if (Actual.Length < 8)
            {
                Actual = Actual.PadLeft(8, '0');
            }

            {
                string ActualTarget = Actual.Substring(6, 2);
                Value = Convert.ToInt32(ActualTarget, 16);
            }
            return base.GetPrintableItem();
        }
    }

    public class TemperaturePollingSlot : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // Gives 0 when the first polled slot holds code 55, 1 when only the second does, and
            // 251 when neither does. The first slot wins if both match.
            if (polledcodeforslot3 == 55)
                Value = 0;
            else if (polledcodeforslot4 == 55)
                Value = 1;
            else
                Value = 251;
            return base.GetPrintableItem();
        }
    }
    public class PressurePollingSlot : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // Uses the same slot ranking as TemperaturePollingSlot, for code 53.
            if (polledcodeforslot3 == 53)
                Value = 0;
            else if (polledcodeforslot4 == 53)
                Value = 1;
            else
                Value = 251;
            return base.GetPrintableItem();
        }
    }
    public class SupplyTransmitterPollingSlot : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            // Checks only the first slot, against code 250.
            if (polledcodeforslot3 == 250)
                Value = 0;
            else
                Value = 251;

            return base.GetPrintableItem();
        }
    }
    public class NOCPollingSlot : PrintScreenItemBase
    {

        public override PrintItem GetPrintableItem()
        {
            int polledcodeforslot3 = Context.Device.ReadValue<int>("PolledVariableCode1");
            int polledcodeforslot4 = Context.Device.ReadValue<int>("PolledVariableCode2");
            // Uses the same slot ranking as TemperaturePollingSlot, for code 71.
            if (polledcodeforslot3 == 71)
                Value = 0;
            else if (polledcodeforslot4 == 71)
                Value = 1;
            else
                Value = 251;
            return base.GetPrintableItem();
        }
    }
    public class StartNumberBOLHARTPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var startNumberLoWord = Context.Device.ReadValue<int>("StartNumber_LoWord");
            var startNumberHiWord = Context.Device.ReadValue<int>("StartNumber_HiWord");
            // The low word is masked to 16 bits and the high word is shifted up 16, then the two
            // are ORed. For hi = 2 and lo = 3, val = 0x20003 = 131075. The shift happens on the
            // int before the cast to long.
            var val = ((long)(startNumberHiWord << 16)) | ((long)startNumberLoWord & 0xFFFF);
            Value = (long)val;
            return base.GetPrintableItem();
        }
    }

    public class APIChapterATablesOrionPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            object value = null;
            Context.Device.Read("API2540CTLTableType", out value);

            // A null read becomes -1, and so does any value whose text is not an integer, through
            // TryParse. Case -1 then leaves Value unchanged. Several raw codes share one print
            // value, for example 17, 49 and 81 all give 1, and any other integer gives -1.
            if (value == null)
            {
                value = -1;
            }

            int tempValue;
            int actualValue = int.TryParse(value.ToString(), out tempValue) ? tempValue : -1;

            switch (actualValue)
            {

                case 17:
                case 49:
                case 81:
                    Value = 1;
                    break;
                case 18:
                case 50:
                case 82:
                    Value = 2;
                    break;
                case 36:
                case 68:
                case 100:
                    Value = 3;
                    break;
                case 19:
                case 51:
                case 83:
                    Value = 4;
                    break;
                case 53:
                    Value = 5;
                    break;
                case 69:
                    Value = 21;
                    break;
                case -1:
                    break;
                default:
                    Value = -1;
                    break;
            }

            return base.GetPrintableItem();
        }
    }

    public class APIChapterATablesPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            object value = null;
            Context.Device.Read("API2540CTLTableType", out value);
            // Unlike the Orion variant, a null read becomes -1 and falls into default, which sets
            // Value to -1 rather than leaving it as it was.
            if(value==null)
            {
                value = -1;
            }
            int tempValue;
            int actualValue;
            // When the text is not an integer, Convert.ToInt32 converts the original object
            // instead. A double 17.5, whose text "17.5" fails TryParse, rounds to even and becomes
            // 18. A non-numeric string throws FormatException out of this method.
            if (int.TryParse(Convert.ToString(value), out tempValue))
            {
                actualValue = tempValue;
            }
            else
            {
                actualValue = Convert.ToInt32(value);
            }

            switch (actualValue)
            {

                case 17:
                case 49:
                    Value = (int)Constants.APICHAPTERATABLESORION.B;
                    break;
                case 18:
                case 50:
                    Value = (int)Constants.APICHAPTERATABLESORION.D;
                    break; 
                case 36:
                case 19:
                    Value = (int)Constants.APICHAPTERATABLESORION.C;
                    break;
                case 108:
                case 51:
                case 64:
                case 52:
                case 81:
                case 82:
                case 68:
                case 100:
                case 113:
                case 114:
                case 129:
                case 130:
                    Value = (int)Constants.APICHAPTERATABLESORION.C;
                    break;
                case 83:
                case 115:
                case 131:
                    Value = (int)Constants.APICHAPTERATABLESORION.D;
                    break;
                case 53:
                    // Code 53 depends on the device: Gen5 devices and the WAFER product type get
                    // TABLE69, and others get E.
                    Value = (Context.Device.IsGen5Device|| Context.Device.Identity.DeviceTypeCode == (int)Constants.PRODUCT_TYPE.WAFER)?(int)Constants.APICHAPTERATABLESORION.TABLE69: (int)Constants.APICHAPTERATABLESORION.E;
                    break;
                case 69:
                case 85:
                case 117:
                case 133:
                    Value = (int)Constants.APICHAPTERATABLESORION.TABLE69;
                    break;
                default:
                    Value = -1;
                    break;
            }

            return base.GetPrintableItem();
        }
    }
}
