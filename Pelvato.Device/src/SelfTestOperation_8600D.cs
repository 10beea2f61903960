/*
 * Runs a device self-test from the UI, for a widget whose status list also includes a
 * NonPVOutOfLimits flag. After the device accepts the SelfTest read, it warns the user, pauses,
 * and polls a fixed set of status items. Polling stops once IsDeviceBusy no longer sees the
 * command-status byte equal to 0x20, after five reads, or at once when a read comes back with no
 * items. It then shows an abort, the active failure flags, or success. A rejected SelfTest read is
 * turned into an error box built from the device's reply lines, and the SelfTest control stays
 * disabled for the whole run.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System.Threading;

namespace Pelvato.Device
{
    /// <summary>
    /// Operation built on the widget passed to its constructor; it holds no fields of its own, and
    /// all work happens inside Execute.
    /// </summary>
    class SelfTestOperation_8600D : OperationBase
    {
         public SelfTestOperation_8600D(IDeviceWidget DeviceDataConfiguration)
              : base(DeviceDataConfiguration)
        { }
        /// <summary>
        /// True means the test ran to some outcome: abort, empty reply, failure list or pass. False
        /// is returned only when the device rejected the initial SelfTest read.
        /// </summary>
        public override bool Execute()
        {
            object message;
            // Acceptance is judged only by a null Message on this status; an empty but non-null
            // Message still counts as rejection.
            StatusCode result = Device.Read("SelfTest", out message);
            IProLinkControl SelfTest = _DeviceWidget.GetControl("SelfTest");
            // Kept disabled until one of the return paths below enables it again, so the test
            // cannot be started twice from the UI.
            SelfTest.Enabled = false;
            if (result.Message == null)
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                // Holds the calling thread for 5000 ms between the warning box and the first
                // status read.
                Thread.Sleep(5000);

                // Requested together in a single read. The nine failure flags checked later and
                // the eight CommandStatusBit entries used by IsDeviceBusy are fetched from the
                // reply by name.
                string[] ParamList = { "ElectronicsTempSenFailure_byStatus01_0", "CoprocCoeffErr_byStatus00_3", "OutputBoardElectronicsFailure_byStatus00_5", "DigitalFilterErr_byStatus00_4", "ElectronicsFailure_byStatus00_7", 
								     "FactoryNonVolatileMemErr_byStatus02_0", "NVMemoryErr_byStatus00_1", "ProcTempElectFailure_byStatus03_7", "RAMTestError_byStatus00_2", "ROMChecksumErr_byStatus00_0", 
                                     "InternalCommFault_byStatus02_2", "InternalSignalFault_byStatus02_1", "SWDetectedError_byStatus00_6", "TempConvErr_byStatus01_2", "ThermocoupleFailure_byStatus01_1", 	
								     "ElectronicsTempOutOfLimits_byStatus01_4", "ElectronicsTempAboveSensLimits_byStatus03_3", "ElectronicsTempBelowSensLimits_byStatus03_2", 	
								     "FixedProcessTempActive_byStatus03_1", "LFCutoffOverrange_byStatus01_5", "LowLoopVoltage_byStatus02_3", "LPFilterOverrange_byStatus01_6",   	
								     "InvalidConfiguration_byStatus01_3", "TriggerOverrange_byStatus01_7", "PVOutOfLimits_byDeviceStatus_0", "PVAnalogOutputSat_byDeviceStatus_2", 
                                     "NonPVOutOfLimits_byDeviceStatus_1", "FlowSimulationMode_byStatus02_5", "FlowSignalInjection_byStatus02_4", "ProcessTempAboveSatSteamLimits_byStatus03_5",     	
								     "ProcessTempBelowSatSteamLimits_byStatus03_4", "ProcessTempOutOfRange_byStatus03_6", "PVFixed_byDeviceStatus_3", "CommandStatusBit0", 
                                     "CommandStatusBit1", "CommandStatusBit2", "CommandStatusBit3", "CommandStatusBit4", "CommandStatusBit5", "CommandStatusBit6", "CommandStatusBit7"};

                ItemCollection parameters = new ItemCollection();
                ItemValueResultCollection ResultCollection = null;
                DiagnosticInfoCollection DiagnosticInfo = null;
                foreach (String Parameter in ParamList)
                {
                    parameters.Add(new Item(Parameter));
                }
                // At most five reads: the counter reaches 5 on the fifth pass, which ends the loop
                // whether or not the device is still busy.
                int retryCount = 0;
                do
                {
                    // Each pass replaces ResultCollection with the latest reply, using the same
                    // parameters collection.
                    result = Device.Read(new OperationContext(), parameters, out ResultCollection, out DiagnosticInfo);
                    retryCount = retryCount + 1;
                    // An empty reply ends the run with the abort message and true before
                    // IsDeviceBusy looks items up by name. The check runs on every pass, so an
                    // empty reply on a later retry also aborts.
                    if (ResultCollection.Count == 0)
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                        SelfTest.Enabled = true;
                        return true;
                    }
                }
                while (IsDeviceBusy(ResultCollection) && (retryCount < 5));

                // Busy after the last allowed read: the abort message is shown, and no failure
                // flags are examined.
                if (IsDeviceBusy(ResultCollection))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    SelfTest.Enabled = true;
                    return true;
                }
                else
                {
                    // Collects one localized line per active flag, in the order tested below. For
                    // example, if the ROM and electronics flags are set, the message is the ROM
                    // line followed by the electronics line, each ending in a newline.
                    string selfTestMsg = string.Empty;
                    if (Convert.ToBoolean(ResultCollection["ROMChecksumErr_byStatus00_0"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A000_ROMChecksumErr_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["NVMemoryErr_byStatus00_1"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A001_NVMemoryErr_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["RAMTestError_byStatus00_2"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A002_RAMTestError_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["CoprocCoeffErr_byStatus00_3"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A003_CoprocCoeffErr_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["DigitalFilterErr_byStatus00_4"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A004_DigitalFilterErr_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["OutputBoardElectronicsFailure_byStatus00_5"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A005_OutputBoardElectronicsFailure_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["SWDetectedError_byStatus00_6"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A006_SWDetectedError_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["ElectronicsFailure_byStatus00_7"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A007_ElectronicsFailure_Active") + "\n";
                    }
                    if (Convert.ToBoolean(ResultCollection["FactoryNonVolatileMemErr_byStatus02_0"].Value))
                    {
                        selfTestMsg += _DeviceWidget.ResourceProvider.GetString("A020_FactoryNonVolatileMemErr_Active") + "\n";
                    }
                    // Any collected text means at least one of the nine flags was active; it is
                    // shown below the failure heading. Otherwise the success message is shown.
                    if (!string.IsNullOrWhiteSpace(selfTestMsg))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelftestFailedMessge") + "\n" + selfTestMsg, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        SelfTest.Enabled = true;
                    }
                    else
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestSuccessfulMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        SelfTest.Enabled = true;
                    }
                    return true;
                }
            }
            else
            {
                // The error text starts with the rejection heading, lists each part of the
                // device's message, and ends with the local time.
                StringBuilder successRejectBuilder = new StringBuilder();
                successRejectBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                successRejectBuilder.Append("\r\n");
                // With an empty Message nothing is listed, and only the heading and the timestamp
                // appear.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    string WriteMessageKeyPrefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool isFirstIteration = true;
                    // Splits only on "\r\n" and keeps empty segments; each segment is passed to
                    // the resource provider as a key.
                    foreach (string message1 in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        successRejectBuilder.Append(WriteMessageKeyPrefix);
                        successRejectBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message1));
                        successRejectBuilder.Append("\r\n");
                        // After the first line the prefix becomes spaces of equal length, so
                        // continuation lines are indented to match. For example, "Device: " (8
                        // characters) turns into 8 spaces.
                        if (isFirstIteration)
                        {
                            WriteMessageKeyPrefix = new string(' ', WriteMessageKeyPrefix.Length);
                            isFirstIteration = false;
                        }
                    }
                }
                successRejectBuilder.Append(DateTime.Now.ToString());
                ProlinkMessageBox.Show(successRejectBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                SelfTest.Enabled = true;
                return false;
            }
        }

        /// <summary>
        /// Packs CommandStatusBit0 through CommandStatusBit7 into bits 0 to 7 and returns true only
        /// for the exact value 0x20, with bit 5 set and every other bit clear. A byte of 0x60 (bits
        /// 5 and 6) is therefore not busy.
        /// </summary>
        private bool IsDeviceBusy(ItemValueResultCollection ResultCollection)
        {
            int byte0 = Convert.ToBoolean(ResultCollection["CommandStatusBit0"].Value) ? 0x01 : 0x00;
            int byte1 = (Convert.ToBoolean(ResultCollection["CommandStatusBit1"].Value) ? 0x01 : 0x00) << 1;
            int byte2 = (Convert.ToBoolean(ResultCollection["CommandStatusBit2"].Value) ? 0x01 : 0x00) << 2;
            int byte3 = (Convert.ToBoolean(ResultCollection["CommandStatusBit3"].Value) ? 0x01 : 0x00) << 3;
            int byte4 = (Convert.ToBoolean(ResultCollection["CommandStatusBit4"].Value) ? 0x01 : 0x00) << 4;
            int byte5 = (Convert.ToBoolean(ResultCollection["CommandStatusBit5"].Value) ? 0x01 : 0x00) << 5;
            int byte6 = (Convert.ToBoolean(ResultCollection["CommandStatusBit6"].Value) ? 0x01 : 0x00) << 6;
            int byte7 = (Convert.ToBoolean(ResultCollection["CommandStatusBit7"].Value) ? 0x01 : 0x00) << 7;

            if ((byte0 | byte1 | byte2 | byte3 | byte4 | byte5 | byte6 | byte7) == 0x20)
                return true;

            return false;
        }
    }
}
