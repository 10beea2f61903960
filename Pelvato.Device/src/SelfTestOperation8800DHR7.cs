/*
 * Runs the device self test and reports its result to the user. Execute disables the "SelfTest"
 * control, reads the "SelfTest" item, warns the user and waits five seconds. It then polls a batch
 * of eighteen status items until the command status bits stop matching IsDeviceBusy's pattern or
 * five reads have been made. Next it shows an abort message, a list of active error alarms, or a
 * success message, and re-enables the control on every returning path. A first read whose status
 * carries a message is shown as a rejection and returns false; every other path returns true.
 */
using System;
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
    /// Self Test operation for Looptest
    /// </summary>
    public class SelfTestOperation8800DHR7 : OperationBase, IOperation
    {
        #region Constructor

        /// <summary>
        /// Constructor for SelfTestOperation8800DHR7
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public SelfTestOperation8800DHR7(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        #endregion

        #region Private Methods

       /// <summary>
        /// Checks BusyStatus
       /// </summary>
       /// <param name="ResultCollection"></param>
       /// <returns>Status of device busy</returns>
        private bool IsDeviceBusy(ItemValueResultCollection ResultCollection)

        {
            // Packs the eight CommandStatusBit items into one value, with bit n taken from
            // CommandStatusBitn.
            int bit0 = Convert.ToBoolean(ResultCollection["CommandStatusBit0"].Value) ? 1 : 0;
            int bit1 = Convert.ToBoolean(ResultCollection["CommandStatusBit1"].Value) ? 1 << 1 : 0 << 1;
            int bit2 = Convert.ToBoolean(ResultCollection["CommandStatusBit2"].Value) ? 1 << 2 : 0 << 2;
            int bit3 = Convert.ToBoolean(ResultCollection["CommandStatusBit3"].Value) ? 1 << 3 : 0 << 3;
            int bit4 = Convert.ToBoolean(ResultCollection["CommandStatusBit4"].Value) ? 1 << 4 : 0 << 4;
            int bit5 = Convert.ToBoolean(ResultCollection["CommandStatusBit5"].Value) ? 1 << 5 : 0 << 5;
            int bit6 = Convert.ToBoolean(ResultCollection["CommandStatusBit6"].Value) ? 1 << 6 : 0 << 6;
            int bit7 = Convert.ToBoolean(ResultCollection["CommandStatusBit7"].Value) ? 1 << 7 : 0 << 7;

            // Counts as busy only when the packed value is exactly 32, which means bit 5 alone is
            // set. With bits 5 and 0 set the value is 33, so the method returns false and polling
            // stops.
            if ((bit0 | bit1 | bit2 | bit3 | bit4 | bit5 | bit6 | bit7) == (1 << 5))

                return true;
            return false;
        }
        #endregion

        #region IOperation Members

        /// <summary>
        /// Performs Self test status check for looptest
        /// </summary>
        /// <returns>Self Test status</returns>
        public override bool Execute()
        {
            object value;
            StatusCode Code = Device.Read("SelfTest", out value);
            // The control stays disabled for the whole test. Each path below that returns sets
            // Enabled back to true before doing so.
            IProLinkControl NewSelfTestCtrl = this._DeviceWidget.GetControl("SelfTest");
            NewSelfTestCtrl.Enabled = false;
            // The branch depends on whether the status carries a message, not on
            // StatusCode.IsGood. A null message is treated as the device accepting the request.
            if (Code.Message == null)
            {
              
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Exclamation);
                // Blocks the calling thread for five seconds before the first poll. The warning
                // box is shown first.
                System.Threading.Thread.Sleep(5000);
                #region Creating Items
                // The batch holds the nine error flags reported below, the PVFixed flag, and the
                // eight command status bits that IsDeviceBusy inspects. IsDeviceBusy and the alarm
                // checks read these names from the results collection.
                string[] olditems = new string[] 
                { 
                    "COPR_COEFF_BAD",
                    "COPROC_ERR",
                    "DIGITAL_FILT_NOT_RPRT",
                    "EE_FACTRY_AREA_BAD",
                    "RAM_TEST_ERROR",
                    "ROM_CHKSUM_ERROR",
                    "SW_DETECTED_ERR",
                    "PVFixed_byDeviceStatus_3",
                    "NVMEM_ERROR",
                    "ELECTRONIC_FAILURE",
                    "CommandStatusBit0",
                    "CommandStatusBit1",
                    "CommandStatusBit2",
                    "CommandStatusBit3",
                    "CommandStatusBit4",
                    "CommandStatusBit5",
                    "CommandStatusBit6",
                    "CommandStatusBit7"};
                #endregion Creating Items

                #region Reading SelfTest Code

                ItemCollection Items = new ItemCollection();
                ItemValueResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                foreach (string item in olditems)
                {
                    Items.Add(new Item(item));
                }

                int count = 0; // just to make sure it will not go into infinite loop if there is any problem in device.
               
                // Each pass reads the whole batch again. Polling continues only while the packed
                // bits equal 32 and fewer than five reads have been made.
                do
                {                    
                    Code = Device.Read(new OperationContext(), Items, out results, out diagnosticInfos);
                    count++;
                    // An empty result set ends the test at once with the abort message, and
                    // Execute still returns true.
                    if (results.Count == 0)
                    {
                        ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Exclamation);
                        NewSelfTestCtrl.Enabled = true;
                        return true;
                    }
                }
                while (IsDeviceBusy(results) && count < 5);
               

                // If all five reads still show the pattern, the test is treated as unfinished and
                // the abort message is shown instead of results.
                if (IsDeviceBusy(results))
                {
                   
                    ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"),
                    this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Exclamation);
                    NewSelfTestCtrl.Enabled = true;
                }
                else
                {

                    string exists = string.Empty;
                   
                    // Alarm texts are added in this fixed order, each followed by a newline,
                    // whatever their order in olditems. PVFixed_byDeviceStatus_3 and the command
                    // bits add no alarm text.
                    if (Convert.ToBoolean(results["ROM_CHKSUM_ERROR"].Value))
                    {

                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A000_ROMChecksumErr_Active") + "\n";
                    }

                    if (Convert.ToBoolean(results["NVMEM_ERROR"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A001_NVMemoryErr_Active") + "\n";
                    }
                    if (Convert.ToBoolean(results["RAM_TEST_ERROR"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A002_RAMTestError_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["COPR_COEFF_BAD"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A003_CoprocCoeffErr_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["DIGITAL_FILT_NOT_RPRT"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A004_DigitalFilterErr_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["COPROC_ERR"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A005_OutputBoardElectronicsFailure_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["SW_DETECTED_ERR"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A006_SWDetectedError_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["ELECTRONIC_FAILURE"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A007_ElectronicsFailure_Active") + "\n"; 
                    }
                    if (Convert.ToBoolean(results["EE_FACTRY_AREA_BAD"].Value)) 
                    {
                        exists = exists + this._DeviceWidget.ResourceProvider.GetString("A020_FactoryNonVolatileMemErr_Active") + "\n"; 
                    }


                  

                    // Any flagged alarm produces the failure box listing the collected lines after
                    // the heading. No flag produces the success box. Both use the Asterisk icon.
                    if (!(string.IsNullOrWhiteSpace(exists)))
                    {
                        ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelftestFailedMessge") + "\n" + exists,
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Asterisk);
                        NewSelfTestCtrl.Enabled = true;
                    }
                    else 
                    {     
                        ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestSuccessfulMessage"),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Asterisk);
                        NewSelfTestCtrl.Enabled = true;
                    }
                }
                // Abort, failure and success all return true here, so the return value reflects
                // only whether the test request was accepted.
                return true;
                #endregion Read SelfTest Code

            }
            else
            {

                System.Text.StringBuilder message = new System.Text.StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(Code.Message))
                {
                    string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // Device message lines are each translated as resource keys and aligned under
                    // the Device label. The timestamp is appended last.
                    foreach (string m in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        message.Append(preMessage);
                        message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                        message.Append("\r\n");
                        if (first)
                        {
                            preMessage = new string(' ', preMessage.Length);
                            first = false;
                        }
                    }
                }
                message.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(message.ToString(),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.None,
                        System.Windows.MessageBoxImage.Hand);
                NewSelfTestCtrl.Enabled = true;                
                return false;
            }
        }
        #endregion
    }
}
