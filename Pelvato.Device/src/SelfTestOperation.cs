/*
 * Runs a device self-test from the UI. It asks the device to read the SelfTest item, and if the
 * device accepts, it warns the user, waits, and then reads a fixed list of status flags. Execute
 * re-reads those flags while IsDeviceBusy reports the assembled command-status byte as 0x20, up to
 * five reads in all. It then reports an abort, the active failure flags, or success. If the device
 * rejects the SelfTest read, each line of its reply is translated and shown as an error, and the
 * SelfTest control, disabled for the run, is enabled again before every return.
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
    /// Operation tied to the device widget given to the base constructor; Execute does all the work
    /// and keeps no state between calls.
    /// </summary>
    class SelfTestOperation : OperationBase
    {
        public SelfTestOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        /// <summary>
        /// Returns false only when the device rejects the SelfTest read. A busy abort, a reported
        /// failure and a clean pass all return true, so the return value alone does not say whether
        /// the test passed.
        /// </summary>
        public override bool Execute()
        {
            object message;
            // A null Message on the returned status is treated as acceptance; any non-null
            // Message, even an empty string, goes to the rejection branch.
            StatusCode result = Device.Read("SelfTest", out message);
            IProLinkControl SelfTest = _DeviceWidget.GetControl("SelfTest");
            // Disabled so the test cannot be started again while this method runs; each return
            // path below enables it again.
            SelfTest.Enabled = false;
            if (result.Message == null)
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                // Blocks the calling thread for 5000 ms after the warning box is shown, before the
                // first status read.
                Thread.Sleep(5000);
                // All these items are requested in one read. IsDeviceBusy looks up the eight
                // CommandStatusBit entries by name, and the failure checks after the loop look up
                // nine of the flags by name.
                string[] ParamList = { "ElectronicsTempSenFailure_byStatus01_0", "CoprocCoeffErr_byStatus00_3", "OutputBoardElectronicsFailure_byStatus00_5", "DigitalFilterErr_byStatus00_4", "ElectronicsFailure_byStatus00_7", 
								     "FactoryNonVolatileMemErr_byStatus02_0", "NVMemoryErr_byStatus00_1", "ProcTempElectFailure_byStatus03_7", "RAMTestError_byStatus00_2", "ROMChecksumErr_byStatus00_0", 
                                     "InternalCommFault_byStatus02_2", "InternalSignalFault_byStatus02_1", "SWDetectedError_byStatus00_6", "TempConvErr_byStatus01_2", "ThermocoupleFailure_byStatus01_1", 	
								     "ElectronicsTempOutOfLimits_byStatus01_4", "ElectronicsTempAboveSensLimits_byStatus03_3", "ElectronicsTempBelowSensLimits_byStatus03_2", 	
								     "FixedProcessTempActive_byStatus03_1", "LFCutoffOverrange_byStatus01_5", "LowLoopVoltage_byStatus02_3", "LPFilterOverrange_byStatus01_6",   	
								     "InvalidConfiguration_byStatus01_3", "TriggerOverrange_byStatus01_7", "PVOutOfLimits_byDeviceStatus_0", "PVAnalogOutputSat_byDeviceStatus_2", 	
								     "FlowSimulationMode_byStatus02_5", "FlowSignalInjection_byStatus02_4", "ProcessTempAboveSatSteamLimits_byStatus03_5",     	
								     "ProcessTempBelowSatSteamLimits_byStatus03_4", "ProcessTempOutOfRange_byStatus03_6", "PVFixed_byDeviceStatus_3", "CommandStatusBit0", 
                                     "CommandStatusBit1", "CommandStatusBit2", "CommandStatusBit3", "CommandStatusBit4", "CommandStatusBit5", "CommandStatusBit6", "CommandStatusBit7"};

                ItemCollection parameters = new ItemCollection();
                ItemValueResultCollection ResultCollection = null;
                DiagnosticInfoCollection DiagnosticInfo = null;
                foreach (String Parameter in ParamList)
                {
                    parameters.Add(new Item(Parameter));
                }
                // The do-while makes at least one read and at most five: after the fifth read
                // retryCount is 5 and the condition fails even if the device is still busy. Reads
                // follow each other with no wait between them.
                int retryCount = 0;
                do
                {
                    // Each pass reuses the same parameters collection and replaces
                    // ResultCollection with the newest reply.
                    result = Device.Read(new OperationContext(), parameters, out ResultCollection, out DiagnosticInfo);
                    retryCount = retryCount + 1;
                }
                while (IsDeviceBusy(ResultCollection) && (retryCount < 5));

                // Still busy after the last read, so the user sees the abort message and true is
                // returned without checking any failure flag.
                if (IsDeviceBusy(ResultCollection))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    SelfTest.Enabled = true;
                    return true;
                }
                else
                {
                    // Each active flag below appends its localized text and a newline, in a fixed
                    // order. For example, with only the RAM and NV memory flags set, the NV memory
                    // line comes first and the RAM line second.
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
                    // An empty accumulator means none of the nine flags was set, so the success
                    // message is shown instead.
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
                // Rejection branch: builds a header line, then one line per segment of the
                // device's message, then a timestamp, and shows them in an error box.
                StringBuilder successRejectBuilder = new StringBuilder();
                successRejectBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                successRejectBuilder.Append("\r\n");
                // An empty Message skips the loop, so the box holds only the header and the
                // timestamp.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    string WriteMessageKeyPrefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool isFirstIteration = true;
                    // Each segment between "\r\n" separators is used as a resource key, and its
                    // localized text is shown.
                    foreach (string message1 in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        successRejectBuilder.Append(WriteMessageKeyPrefix);
                        successRejectBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message1));
                        successRejectBuilder.Append("\r\n");
                        // Only the first line carries the device prefix. Later lines get the same
                        // number of spaces so they line up under it; for example, an 8-character
                        // prefix such as "Device: " becomes 8 spaces.
                        if (isFirstIteration)
                        {
                            WriteMessageKeyPrefix = new string(' ', WriteMessageKeyPrefix.Length);
                            isFirstIteration = false;
                        }
                    }
                }
                // The current local time, formatted by the current culture, closes the message.
                successRejectBuilder.Append(DateTime.Now.ToString());
                ProlinkMessageBox.Show(successRejectBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                SelfTest.Enabled = true;
                return false;
            }
        }

        /// <summary>
        /// Rebuilds one byte from the eight CommandStatusBit flags, with bit N taken from
        /// CommandStatusBitN, and reports busy only when the byte equals 0x20, that is when bit 5
        /// alone is set. Bits 5 and 0 together give 0x21 and count as not busy, and no bits set
        /// gives 0, also not busy.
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
