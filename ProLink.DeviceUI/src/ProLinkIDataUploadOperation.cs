using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using Section = ProLink.Core.Configuration.Section;

namespace ProLink.DeviceUI
{
   public partial class ProLinkIDataUploadOperation : OperationBase
    {
        /// <summary>
        /// Item definitions from the transfer section, set by the upload thread before the file is
        /// read. If the section is absent this is null, no line maps to a data item and nothing is
        /// written.
        /// </summary>
        private Section _Section;
        private ProLinkButton _SaveButton;
        /// <summary>
        /// The chosen file path, captured on the UI thread in Execute and read later by the upload
        /// thread and by GetFormateValue.
        /// </summary>
        private  string _FilePath = string.Empty ;
        private ProLinkProgressBar _ProLinkProgressBar;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public ProLinkIDataUploadOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }
        public override bool Execute()
        {
            try
            {
                var fileControl = _DeviceWidget.GetControl("FileOpen") as ProLinkFileOpenControl;
                // If the FileOpen control is missing, fileControl is null. The resulting exception
                // is caught below, and Execute still returns true.
                _FilePath = fileControl.FilePath;

                if (string.IsNullOrEmpty(_FilePath) || !File.Exists(_FilePath))
                {
                    ProlinkMessageBox.Show(this.ResourceProvider.GetString("SelectDataFile"), this.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    return false;
                }

                var saveButton = _DeviceWidget.GetControl("LoadConfiguration");
                _SaveButton = saveButton as ProLinkButton;
                _SaveButton.Enabled = false;

                var proLinkId = _DeviceWidget.GetControl("LoadConfigurationProgressBar");
                _ProLinkProgressBar = proLinkId as ProLinkProgressBar;

                // Path.GetExtension keeps the name's case and Contains compares ordinally, so
                // data.CFG passes while data.cfg is rejected.
                if (!Path.GetExtension(_FilePath).Contains(".CFG"))
                {
                    ProlinkMessageBox.Show(this.ResourceProvider.GetString("ProLinkIDataUpload_WarningMeassage"),
                                       this.ResourceProvider.GetString("ProLinkIII"),
                                       MessageBoxButtons.Ok, MessageBoxImage.Exclamation);
                    _SaveButton.Enabled = true;
                    return false;
                }

                // A background thread keeps the UI responsive and does not hold the process open
                // on exit. It is STA because it shows the load's message boxes.
                var thread = new Thread(ProLinkIUploadThread) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            // True means the load was started, not finished; its outcome is reported from the
            // upload thread.
            return true;
        }

        /// <summary>
        /// Turns a raw revision or checksum value into display text, and a null value into an empty
        /// string. On an 8XX device, 312 for TransmitterSoftwareVersionNumber gives 312/100 =
        /// "3.12". On other devices 31 gives 31/10 = "3.1x", with the x copied literally by the
        /// format.
        /// </summary>
        private String GetFormateValue(string ItemName, object value)
        {
            string valueDisplay = string.Empty;
            if (value == null)
            {
                return valueDisplay;
            }
            var extension = Path.GetExtension(_FilePath);
            switch (ItemName)
            {
                case "Model700SoftwareRevision":
                case "TransmitterSoftwareVersionNumber":
                    if (this.Device.IsFeatureEnabled(DeviceFeatures.Is8XX))
                        valueDisplay = String.Format("{0:#.00}", Convert.ToDouble(value) / 100);
                    else
                        valueDisplay = String.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                    break;
                case "TransmitterSoftwareRevision":
                    // Device type codes 21 and 52 with a .MODBUS extension show tenths with two
                    // decimals, so 65 gives "6.50". Every other case falls through to the "#.0x"
                    // form below.
                    if (Device.Identity.DeviceTypeCode == 21 || Device.Identity.DeviceTypeCode == 52)
                    {
                        if (extension.Contains(".MODBUS"))
                        {
                            valueDisplay = String.Format("{0:#.00}", Convert.ToDouble(value) / 10);
                            break;
                        }
                    }
                    valueDisplay = String.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                    break;
                case "TransmitterFirmwareChecksum":
                case "CoreProcessorFirmwareChecksum":
                    valueDisplay = GetCPRevString(Convert.ToInt32(value));
                    break;
                default:
                    // Other items show "Not Available" for zero. The value must fit Int16, or
                    // Convert.ToInt16 throws before anything is shown.
                    if (Convert.ToInt16(value) == 0)
                        valueDisplay = "Not Available";
                    else
                        valueDisplay = value.ToString();
                    break;

            }
            // The "#.0x" format drops the leading zero, so 0 formats as ".0x"; this line restores
            // it to "0.0x".
            if (valueDisplay ==".0x")
                valueDisplay = "0.0x";
            return valueDisplay;
        }
        /// <summary>
        /// Tries TransmitterSoftwareVersionNumber, then TransmitterSoftwareRevision, then
        /// Model700SoftwareRevision, stopping at the first read that yields a value. path is left
        /// on the item that answered, so GetFormateValue applies the matching format. If all three
        /// reads give null, the result is an empty string.
        /// </summary>
        private string GetTransmitterRevisionforPLI()
        {
            string path = string.Empty;
            object value = null;
            path = "TransmitterSoftwareVersionNumber";
            this.Device.Read(path, out value);
            if (value == null)
            {
                path = "TransmitterSoftwareRevision";
                this.Device.Read(path, out value);

            }
            if (value == null)
            {
                path = "Model700SoftwareRevision";
                this.Device.Read(path, out value);

            }
            value = GetFormateValue(path, value);
            return value.ToString();
        }
        /// <summary>
        /// Returns "Not Available" for HART devices that are 8XX or lack an enhanced core, for 97XX
        /// devices and for frequency-input-only RFT9739 units. 8XX devices, and RFT9739 at 310 or
        /// above, use hundredths, so 312 gives "3.12". All others use tenths, so 25 gives "2.5x".
        /// </summary>
        string GetCPRevString(int cpRev)
        {
            string version;
            if (((this.Device.IsFeatureEnabled(DeviceFeatures.IsHart) && this.Device.IsFeatureEnabled(DeviceFeatures.Is8XX)) ||
                 (this.Device.IsFeatureEnabled(DeviceFeatures.IsHart) && !this.Device.IsFeatureEnabled(DeviceFeatures.IsEnhancedCoreConnected))) ||
                (this.Device.IsFeatureEnabled(DeviceFeatures.Is97XX)) 
                || (this.Device.Identity.DeviceTypeCode == DeviceType.RFT9739_FrequencyInputOnly &&this.Device.IsFeatureEnabled(DeviceFeatures.FrequencyInputOnly)))
            {
                version = "Not Available";
            }
            else if ((this.Device.IsFeatureEnabled(DeviceFeatures.Is8XX)) || (this.Device.Identity.DeviceTypeCode == DeviceType.RFT9739 && cpRev >= 310) )
            {
                version = String.Format("{0:#.00}", Convert.ToDouble(cpRev) / 100);
            }
            else
            {
                version = string.Format("{0:#.0x}", Convert.ToDouble(cpRev) / 10);
            }
            return version;

        }
        void ProLinkIUploadThread()
        {
            try
            {
                var dataItem = new Dictionary<string, string>();

                var configration = new Core.Configuration.Configuration();
                // The mapping file is loaded afresh on each upload. Its
                // ConfigrationTransferSection links each file key to a data item name.
                var filepath = ProLinkPath.GetAbsoultePath( "ProLinkIUploadDataItem.xml");
                configration.Load(filepath);
                _Section = configration.GetSection("ConfigrationTransferSection");
                if (!string.IsNullOrEmpty(_FilePath))
                {
                    var sr = File.OpenText(_FilePath);
                    // The first line carries the device type and the second the hardware revision,
                    // each as name=value. A trailing dot is trimmed from the revision, so "3."
                    // reads as 3.
                    string input = sr.ReadLine();
                    string[] token = input.Split('=');

                    input = sr.ReadLine();
                    string[] hardware = input.Split('=');

                    // A line without "=" or with a non-numeric value throws here, and the load
                    // ends with a message and the button enabled again.
                    int deviceType = Convert.ToInt32(token[1]);
                   int hwRev = Convert.ToInt32(hardware[1].TrimEnd('.'));
                    // The device's revision is cut to its first character, so "3.12" becomes 3.
                    // With no readable revision the file's own hardware revision is used instead,
                    // so only the device type can mismatch.
                    var transrevision = GetTransmitterRevisionforPLI();
                    if (string.IsNullOrEmpty(transrevision))
                    {
                        transrevision = hwRev.ToString();

                    }
                    else
                    {
                        transrevision = transrevision.ToString().Substring(0, 1);
                    }
                    int currentDeviceRev = Convert.ToInt32(transrevision);

                    // Either mismatch asks the user. Any answer but Yes closes the file,
                    // re-enables the button and ends the load without writing anything.
                    if (this.Device.Identity.DeviceTypeCode != deviceType || hwRev != currentDeviceRev)
                    {
                        if (MessageBoxResults.Yes != ProlinkMessageBox.Show(ResourceProvider.GetString("MisMatchFile"),
                                                        ResourceProvider.GetString("ProLinkIII"),
                                                        MessageBoxButtons.YesNo, MessageBoxImage.Question))
                        {
                            sr.Close();
                            _SaveButton.Enabled = true;
                            return;
                        }
                    }

                    if (input == null)
                    {
                        ProlinkMessageBox.Show(_FilePath+" "+ResourceProvider.GetString("NoData"),
                                      ResourceProvider.GetString("ProLinkIII"),
                                      MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // Reads the remaining lines until end of file, ignoring keys the section
                        // does not define. A matching line without "=" throws on token1[1] and
                        // ends the whole load through the catch below. When several lines map to
                        // one data item, only the first value is kept.
                        while (input != null)
                        {
                            input = sr.ReadLine();
                            if (input != null)
                            {
                                string[] token1 = input.Split('=');
                                if (_Section != null)
                                {
                                    var element = _Section.GetElement(token1[0]) as ConfigrationItemDefinition;
                                    if (element != null && !string.IsNullOrEmpty(element.DataItemName))
                                    {
                                        var key = string.Empty;

                                        this.GetDataItemName(element.DataItemName, token1[1], out key);
                                        if (!dataItem.ContainsKey(element.DataItemName))
                                            dataItem.Add(element.DataItemName, key);
                                    }

                                }
                            }
                        }

                        // Writes go out in the dictionary's enumeration order. A rejected write is
                        // only logged, the loop continues, and the completion message is shown
                        // afterwards either way.
                        int i = 0;
                        int l = 0;
                        foreach (string item in dataItem.Keys)
                        {
                           log.Error(item + " - to write");
                            
                            if (!StatusCode.IsGood(Device.Write(item, dataItem[item])))
                            {
                                log.Error(item + " - Notable to write");
                            }
                            i++;
                            // Integer percentage, e.g. 3 of 8 items gives 37, set on the
                            // progress bar's own thread.
                            l = (i*100)/dataItem.Count;
                            _ProLinkProgressBar.Dispatcher.Invoke(() => _ProLinkProgressBar.UpdateProgressBarValue(l));
                        }
                        ProlinkMessageBox.Show(ResourceProvider.GetString("FileUploadcompleted"),
                                      ResourceProvider.GetString("ProLinkIII"),
                                      MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    }
                    sr.Close();
                    sr.Dispose();

                }
                else
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("SelectafiletoUpload"),
                                           ResourceProvider.GetString("ProLinkIII"),
                                           MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                }
                _SaveButton.Enabled = true;
            }
            catch (Exception ex)
            {
                // Any failure in the thread, such as a malformed header or an unreadable file, is
                // logged, re-enables the button and is shown to the user as a warning.
                log.Error(ex.Message);
                _SaveButton.Enabled = true;
                ProlinkMessageBox.Show(ex.Message, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The value to write to the data item for a file line's value: the file's own text, as
        /// ProLinkIIDataUploadOperation and ProLinkIConfigurationViewModel write it.
        /// </summary>
        private void GetDataItemName(string dataItemName, string fileValue, out string key)
        {
            // The file text passes through unchanged, so a line Key=12 writes the string "12".
            key = fileValue;
        }
    }
}
