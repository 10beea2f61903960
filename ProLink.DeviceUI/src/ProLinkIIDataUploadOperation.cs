/*
 * Loads a configuration file saved for an earlier tool and writes its values to the connected
 * device. Execute runs on the calling thread: it checks that the file chosen in the FileOpen
 * control exists and ends in .MODBUS or .HART, disables the LoadConfiguration button, and starts a
 * background STA thread. That thread compares the file's first line with a header built from the
 * device's identity and revisions, and asks whether to continue on a mismatch. It then parses
 * bracketed key/value lines into a dictionary and writes each pair, advancing the progress bar.
 * _FilePath, _SaveButton and _ProLinkProgressBar are set by Execute and shared with the thread,
 * which re-enables the button when it finishes, including after an exception.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;
using ProLink.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This is the upload operation for ProlinkII upload
    /// </summary>
    public class ProLinkIIDataUploadOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Empty until Execute runs; read afterwards by the upload thread and by GetFormateValue.
        /// </summary>
        private string _FilePath = string.Empty;
        private ProLinkButton _SaveButton;
        private ProLinkProgressBar _ProLinkProgressBar;

        public ProLinkIIDataUploadOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            try
            {
                // If the control is missing or is another type, the cast gives null and the next
                // line throws; the catch below logs this and Execute still returns true.
                ProLinkFileOpenControl fileOpenCtrl = _DeviceWidget.GetControl("FileOpen") as ProLinkFileOpenControl;
                _FilePath = fileOpenCtrl.FilePath;
                // This exit returns false before the button is disabled, so the button needs no
                // re-enabling here.
                if (string.IsNullOrEmpty(_FilePath) || !File.Exists(_FilePath))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("SelectDataFile"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return false;
                }

                IProLinkControl ctrl = _DeviceWidget.GetControl("LoadConfiguration");
                _SaveButton = ctrl as ProLinkButton;
                // The button stays disabled while the upload runs, and every later exit re-enables
                // it.
                _SaveButton.Enabled = false;

                IProLinkControl ctrlProgress = _DeviceWidget.GetControl("LoadConfigurationProgressBar");
                _ProLinkProgressBar = ctrlProgress as ProLinkProgressBar;

                string strExt = Path.GetExtension(_FilePath);

                // Contains is ordinal and case-sensitive, so a file ending ".MODBUS" passes and
                // one ending ".modbus" is rejected.
                if (!(strExt.Contains(".MODBUS") || strExt.Contains(".HART")))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("ProLinkIIDataUpload_WarningMeassage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    _SaveButton.Enabled = true;
                    return false;
                } 

                // A background thread keeps the UI responsive during the writes, and as a
                // background thread it does not keep the application alive on exit. It is STA
                // because it shows the upload's message boxes.
                Thread uploadfiles = new Thread(ProLinkIIUploadThread) { IsBackground = true };
                uploadfiles.SetApartmentState(ApartmentState.STA);
                // Execute returns true as soon as the thread starts, before any write; the
                // upload's outcome is reported only through message boxes.
                uploadfiles.Start();
            }
            catch (Exception ex)
            {
                // Exceptions are logged only, and Execute falls through to return true.
                log.Error(ex.Message);
            }
            return true;
        }

        private void ProLinkIIUploadThread()
        {
            try
            {
                Dictionary<string, string> dictFileContent = new Dictionary<string, string>();

                // Execute has already checked this path, so it is normally non-empty here.
                if (!string.IsNullOrEmpty(_FilePath))
                {
                    // The header is built first from device reads, then compared with the file's
                    // first line.
                    var buildHeaderLine = BuildHeaderLine();

                    StreamReader sr = File.OpenText(_FilePath);
                    string strLine;

                    // The first line is consumed as the header; the loop below starts parsing from
                    // the second line.
                    strLine = sr.ReadLine();

                    // An empty file gives a null first line, which never equals the header, so the
                    // mismatch question appears before the NoData message.
                    if (strLine != buildHeaderLine)
                    {
                        if (MessageBoxResults.Yes != ProlinkMessageBox.Show(ResourceProvider.GetString("MisMatchFile"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question))
                        {
                            // Answering anything but Yes ends the upload with nothing written.
                            _SaveButton.Enabled = true;
                            return;
                        }
                    }

                    if (strLine == null)
                    {
                        ProlinkMessageBox.Show(_FilePath + " " + ResourceProvider.GetString("NoData"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        // The read at the top of the loop skips the header line, and the final
                        // null read ends the loop.
                        while (strLine != null)
                        {
                            strLine = sr.ReadLine();

                            // Only lines containing "][" are parsed, and all other lines are
                            // ignored.
                            if (strLine != null && strLine.Contains("]["))
                            {
                                // Parentheses Parsing
                                string[] strtemp = strLine.Split('[');
                                // For "[X_Name][42]", splitting on '[' gives "", "X_Name]" and
                                // "42]"; the key becomes "X_Name", then "Name" after the first
                                // underscore; with no underscore IndexOf gives -1, so the whole
                                // name is kept.
                                string strKeyName = strtemp[1];
                                strKeyName = strKeyName.Split(']')[0];
                                strKeyName = strKeyName.Substring(strKeyName.IndexOf('_') + 1);

                                // A line with "][" but only one '[' has no third part, so the
                                // indexing throws and the outer catch ends the upload.
                                string strKeyValue = strtemp[2];
                                strKeyValue = strKeyValue.Split(']')[0];

                                if (strKeyName != null && strKeyValue != null)
                                {
                                    // Add throws on a repeated key, which the outer catch logs and
                                    // reports, ending the upload with the button enabled again.
                                    dictFileContent.Add(strKeyName, strKeyValue);
                                }
                            }
                        }

                        int countOfWriteVariable = 0; ;
                        int percentage = 0; ;

                        // A failed write is logged and the loop moves on, so one rejected item
                        // does not stop the rest.
                        foreach (var item in dictFileContent.Keys)
                        {
                            log.Error(item + " - to write");
                            if (!Device.Write(item, dictFileContent[item]).IsGood())
                            {
                                log.Error(item + " - Notable to write");
                            }

                            countOfWriteVariable++;

                            // Integer division: writing 3 of 8 items gives 300 / 8 = 37, and the
                            // last item always gives 100. An empty dictionary skips the loop, so
                            // nothing is divided by zero.
                            percentage = countOfWriteVariable * 100 / dictFileContent.Count;

                            // Set on the progress bar's own thread.
                            _ProLinkProgressBar.Dispatcher.Invoke(() => _ProLinkProgressBar.UpdateProgressBarValue(percentage));
                        }

                        // Shown after the loop whether or not individual writes failed.
                        ProlinkMessageBox.Show(ResourceProvider.GetString("FileUploadcompleted"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    }
                    sr.Close();
                    sr.Dispose();
                }
                else
                {
                    // Reached only when _FilePath is empty.
                    ProlinkMessageBox.Show(ResourceProvider.GetString("SelectafiletoUpload"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
                _SaveButton.Enabled = true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                _SaveButton.Enabled = true;
                // The exception text itself is shown to the user.
                ProlinkMessageBox.Show(ex.Message, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Builds "ConfigFile.&lt;model&gt;[.MODBUS|.HART], Software v&lt;revision&gt;, CP Version
        /// &lt;cp&gt;". For the listed type codes the CP part is the transmitter revision string;
        /// file700Version stays empty, so GetFormateValue passes that string through its default
        /// branch. Other types read TransmitterFirmwareChecksum, which is formatted through
        /// GetCPRevString.
        /// </summary>
        private string BuildHeaderLine()
        {
            string deviceName = GetDefaultDownloadName() + ", Software v";
            string file700Version = string.Empty;
            string fileXmtrVersion = GetTransmitterRevision();

            string filename = deviceName + fileXmtrVersion;
            object cpVersion = null;

            switch (Device.Identity.DeviceTypeCode)
            {
                case 52:
                case 54:
                case 53:
                case 55:
                case 57:
                case 59:
                case 998:
                case 22:
                case 21:
                case 7:
                case 33:
                    cpVersion = fileXmtrVersion;
                    break;
                default:
                    file700Version = "TransmitterFirmwareChecksum";
                    Device.Read(file700Version, out cpVersion);
                    if (fileXmtrVersion == null)
                    {
                        file700Version = "CoreProcessorFirmwareChecksum";
                        Device.Read(file700Version, out cpVersion);
                    }
                    break;
            }

           // A null read is replaced by 0.0; the checksum branch converts it to 0, and on the
           // one-decimal path that formats as ".0x", which GetFormateValue rewrites to "0.0x".
           if (cpVersion == null)
                cpVersion = 0.0;

            string strCPVersion = GetFormateValue(file700Version, cpVersion);

            return filename + ", CP Version " + strCPVersion;
        }

        /// <summary>
        /// Builds "ConfigFile.&lt;model&gt;" and adds an extension by connection type. For example,
        /// type 52 with output option 15 over Modbus RTU gives "ConfigFile.2400S IS
        /// Outputs.MODBUS", while a connection type outside the four listed gets no extension.
        /// </summary>
        private string GetDefaultDownloadName()
        {
            string model;
            string filename = "ConfigFile.";
            int devType = Device.Identity.DeviceTypeCode;
            object outputOptVal = null;
            Device.Read("OutputOptionBoard", out outputOptVal);

            if (outputOptVal != null)
            {
                // A value that Convert cannot turn into an int throws here, and the upload
                // thread's catch reports it.
                int outputOpt = Convert.ToInt32(outputOptVal);
                if (devType == 36)
                {
                    if (outputOpt == 5)
                    {
                        model = "2500";
                    }
                    else
                    {
                        model = ResourceProvider.GetString(Device.DeviceName);
                    }
                }
                else
                {
                    if (devType == 52)
                    {
                        if (outputOpt == 14)
                        {
                            model = "2400S Config IO";
                        }
                        else if (outputOpt == 15)
                        {
                            model = "2400S IS Outputs";
                        }
                        else
                        {
                            model = "2400S Analog";
                        }
                    }
                    else if (devType == 58)
                    {
                        if (outputOpt == 17)
                        {
                            model = "2200S";
                        }
                        else
                        {
                            model = ResourceProvider.GetString(Device.DeviceName);
                        }
                    }
                    else if (devType == 41)
                    {
                        model = "1700A";
                    }
                    else if (devType == 42)
                    {
                        model = "2700A";
                    }
                    else
                    {
                        model = ResourceProvider.GetString(Device.DeviceName);
                    } 
                }
            }
            else
            {
                // When OutputOptionBoard reads back null, only type 21 gets a fixed model name;
                // every other type uses the device name resource.
                if (devType == 21)
                {
                    model = "9739";
                }
                else
                {
                    model = ResourceProvider.GetString(Device.DeviceName);
                }
            }
            filename = filename + model;

            var connType = Device.Identity.ConnectionType;
            if (connType == "galravio.modbus.serial.rtu" || connType == "galravio.modbus.serial.ascii")
            {
                filename += ".MODBUS";
            }
            else if (connType == "galravio.hart.serial.bel202" || connType == "galravio.hart.serial.rs485")
            {
                filename += ".HART";
            }
            return filename;
        }

        /// <summary>
        /// Formats a read value according to its item name. "{0:#.00}" gives two decimals with no
        /// leading zero below 1 (0.5 gives ".50"), and "{0:#.0x}" gives one decimal plus a literal
        /// x (42 / 10 gives "4.2x"). A null value gives an empty string.
        /// </summary>
        private string GetFormateValue(String ItemName, Object value)
        {
            string strtempValue = string.Empty;

            if (value == null)
            {
                return strtempValue;
            }

            // The selected file's extension decides the TransmitterSoftwareRevision format for
            // types 21 and 52: a Modbus file shows 42 as "4.20", and any other file shows it as
            // "4.2x".
            string fileExt = Path.GetExtension(_FilePath);

            switch (ItemName)
            {
                case "Model700SoftwareRevision":                    
                case "TransmitterSoftwareVersionNumber":
                    if (Device.IsFeatureEnabled("Is8XX"))
                    {
                        strtempValue = string.Format("{0:#.00}", Convert.ToDouble(value) / 100);
                    }
                    else
                    {
                        strtempValue = string.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                    }
                    break;
                case "TransmitterSoftwareRevision":
                    if (Device.Identity.DeviceTypeCode == 21 || Device.Identity.DeviceTypeCode == 52)
                    {
                        if (fileExt.Contains(".MODBUS"))
                        {
                            strtempValue = string.Format("{0:#.00}", Convert.ToDouble(value) / 10);
                        }
                        else
                        {
                            strtempValue = string.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                        }
                    }
                    else
                    {
                        strtempValue = string.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                    }
                    break;
                case "TransmitterFirmwareChecksum":
                case "CoreProcessorFirmwareChecksum":
                    strtempValue = GetCPRevString(Convert.ToInt32(value));
                    break;
                // A value whose text is "0.0" becomes the NotAvailable resource string, and any
                // other value is passed through as its text.
                default:
                    if (value.ToString() == "0.0")
                    {
                        strtempValue = ResourceProvider.GetString("NotAvailable");
                    }
                    else
                    {
                         strtempValue = value.ToString(); 
                    }
                    break;
            }
            // Only the one-decimal zero form is given a leading zero; a two-decimal zero stays
            // ".00".
            if (strtempValue == ".0x")
            {
                strtempValue = "0.0x";
            }
            return strtempValue;
            
        }

        /// <returns>Either the new version number with two decimals, or the more common version number with one decimal.</returns>
        private string GetTransmitterRevision()
        {
            string strReturn = string.Empty;
            int softwareRevOld, softwareRevNew;

            // Both outputs are equal unless the device type qualifies for the separate version
            // number read.
            GetSoftwareRev(out softwareRevOld, out softwareRevNew);
            double softwareOldRevDbl = (double)softwareRevOld / 10;

            // Differing values mean a newer version number exists, shown with two decimals: new
            // 123 gives "1.23", while old 12 alone gives "1.2x".
            if (softwareRevNew != softwareRevOld)
            {
                strReturn = string.Format("{0:#.00}", (double)softwareRevNew / 100);
            }
            else
            {
                strReturn = string.Format("{0:#.0x}", softwareOldRevDbl);
            }

            // HART devices always use the one-decimal form of the old revision, overriding the
            // choice above.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                strReturn = string.Format("{0:#.0x}", softwareOldRevDbl);
            }

            // A zero revision formats without a leading digit, so both zero forms are given one
            // here.
            if (strReturn == ".0x")
            {
                strReturn = "0.0x";
            }

            if (strReturn == ".00")
            {
                strReturn = "0.00";
            }
            return strReturn;
        }

        /// <summary>
        /// Reads TransmitterSoftwareRevision into both outputs, and for the listed types also reads
        /// TransmitterSoftwareVersionNumber into the new one. Because &amp;&amp; binds tighter than
        /// ||, the last clause applies the 36 threshold only to the six types in parentheses: type
        /// 41 at revision 35 is not read, while at 36 it is. Types 43 and 40 use thresholds of 30
        /// and 31.
        /// </summary>
        private void GetSoftwareRev(out int softwareRevOld, out int softwareRevNew)
        {
            object objOld = 0.0;
            object objNew = 0.0;
            Device.Read("TransmitterSoftwareRevision", out objOld);
            // The 0.0 initial values are always replaced because Read assigns its out arguments;
            // Convert.ToInt32 turns a null result into 0.
            var retrieved = Convert.ToInt32(objOld);
            softwareRevOld = softwareRevNew = retrieved;
            int devType = Device.Identity.DeviceTypeCode;
            if (devType == 65 ||
                devType == 45 ||
                devType == 52 ||
                devType == 57 ||
                devType == 51 ||
                devType == 22 ||
                devType == 54 ||
                devType == 53 ||
                devType == 55 ||
                devType == 59 ||
                devType == 58 ||
                devType == 50 ||
                devType == 80 ||
                (retrieved >= 30 && devType == 43) ||
                devType == 44 || 
                (devType == 40 && retrieved >= 31) ||
                retrieved >= 36 && 
                (devType == 36 || devType == 37 || devType == 38 ||
                 devType == 39 || devType == 41 || devType == 42))
            {
                Device.Read("TransmitterSoftwareVersionNumber", out objNew);
                softwareRevNew = Convert.ToInt32(objNew);
            }
        }

        /// <summary>
        /// Returns "Not Available" for HART 8XX devices, HART devices without an enhanced core,
        /// 97XX devices, and type 65 with frequency input only. It uses two decimals for 8XX
        /// devices or type 40 at 310 and above (312 gives "3.12"), and one decimal plus x otherwise
        /// (42 gives "4.2x"). A non-HART 8XX device therefore gets the two-decimal form.
        /// </summary>
        private string GetCPRevString(int cpRev)
        {
            string strReturn;

            if ((Device.IsFeatureEnabled("IsHart") && Device.IsFeatureEnabled("Is8XX")) ||
                (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsEnhancedCoreConnected")) ||
                Device.IsFeatureEnabled("Is97XX") ||
                (Device.Identity.DeviceTypeCode == 65 && Device.IsFeatureEnabled("FrequencyInputOnly")))
            {
                strReturn = "Not Available";
            }
            else if (Device.IsFeatureEnabled("Is8XX") || (Device.Identity.DeviceTypeCode == 40 && cpRev >= 310))
            {
                strReturn = string.Format("{0:#.00}", Convert.ToDouble(cpRev) / 100);
            }
            else
            {
                strReturn = string.Format("{0:#.0x}", Convert.ToDouble(cpRev) / 10);
            }

            return strReturn;
        }
    }
}
