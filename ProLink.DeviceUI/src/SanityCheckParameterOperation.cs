/*
 * Runs a pre-check and returns false after showing a warning when any problem is found. It flags
 * Damping, MassLPO or MassRPO values of zero. It compares nine device-value items with nine
 * columns of the sheet row for the sensor model selected on another widget, and it flags a
 * non-zero AbortCode. All findings are gathered into one message. Excel is opened hidden for the
 * comparison and is quit on the success, warning and exception paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using ProLink.Core.Util;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class SanityCheckParameterOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Class-wide log4net logger; zero-valued items, a missing workbook or sheet, an unmatched
        /// sensor model and a failed check are written to it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SanityCheckParameterOperation));

        /// <summary>
        /// SanityCheckParameterOperation Constructor
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device Widget</param>
        public SanityCheckParameterOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// This operation is executed as part of  Operation Execute event
        /// </summary>
        /// <returns>true or false</returns>
        public override bool Execute()
        {
            DataItem dataItem;
            IProLinkControl control;
            List<IProLinkControl> IProlinkControlList = new List<IProLinkControl>();
            // Shared by the zero-value check and the sheet comparison; either one sets it, and
            // either adds the configuration header to the message.
            bool flag = false;
            bool isAbortCodesNotEquaToZero = false;
            // Number of zero-valued items, used below to put a line break between their labels but
            // not after the last.
            byte controlsCount = 0;
            int count = 0;
            IResourceProvider ResourceProvider = this._DeviceWidget.Context.ResourceProvider;
            StringBuilder errorMessages = new StringBuilder();

            string[] itemArr = { "Damping", "MassLPO", "MassRPO" };

            // A null value on any of the three items ends the check with false before Excel is
            // started. The test is on text, so only a value whose string form is exactly 0 counts
            // as zero.
            foreach (String item in itemArr)
            {
                dataItem = this._DeviceWidget.GetItem(item);
                if (dataItem.Value != null)
                {
                    if (dataItem.Value.ToString() == "0")
                    {
                        control = this._DeviceWidget.GetControl(item);
                        IProlinkControlList.Add(control);
                        flag = true;
                        controlsCount++;
                        log.Error("Item is zero " + control.Definition.Name);
                    }
                }
                else
                    return false;
            }

            //Lets verify whether Sanity Check param screen Values are correct or not
            string[] itemArray = { "ToneLevelDeivicevalue", "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue", "PuckPFCFDeviceValue", "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue", "KFQ2DeviceValue" };
            Byte SSCParamsarrayrow = 0;
            // The sensor model comes from the Step2EnterOrverifyWidget widget and is read without
            // null checks, so that widget, its SensorModelType item and the item's value must
            // exist.
            IDeviceWidget EnterOrVerifayWidget = this.Device.Context.GetWidget("Step2EnterOrverifyWidget") as IDeviceWidget;
            DataItem SensorModelTypeItem = EnterOrVerifayWidget.GetItem("SensorModelType");
            // Compared later, unmodified, with column 1 of the sheet, so it must equal the sheet
            // text exactly, including case and spacing.
            string sensormodelType = SensorModelTypeItem.Value.ToString();
            string BaseResisterNames = string.Empty;
            Byte RowIndex = 0;

            // Open Engineering Document
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
            excel.Visible = false;
            Microsoft.Office.Interop.Excel.Workbook Workbook = null;
            try
            {
            // Everything from here is wrapped so that an exception closes the workbook without
            // saving, quits Excel and is rethrown.
            Workbook = excel.Workbooks.Open(ProLinkPath.ApplicationPath + "\\" + "ER-20018334_AE.xlsx", Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value);

            if (Workbook == null)
            {
                log.Error("ER-20018334_AE.xlsx is not found in installation path");
                return false; ;
            }

            // Selects appropriate worksheet.
            Microsoft.Office.Interop.Excel.Worksheet Worksheet = (Microsoft.Office.Interop.Excel.Worksheet)Workbook.Sheets["SSCParams"];

            if (Worksheet == null)
            {
                log.Error("ER-20018334_AE.xlsx has no SSCParams");
            }

            if (Worksheet != null)
            {
                // Determines size of range (number of populated rows and columns).
                Microsoft.Office.Interop.Excel.Range xlRange = Worksheet.UsedRange;
                if (xlRange != null)
                {
                    // Retrieves contents of each cell (column by one-based index and row by one-based index respectively).
                    // Index order is dictated by left-to-right, top-down sort order.
                    object[,] values = xlRange.Rows.Value2;

                    // identify sensorModelType
                    for (Byte sensorRow = 16; sensorRow <= xlRange.Rows.Count; sensorRow++)
                    {
                        // Scans sensor rows from row 16 of the UsedRange array and stops at the
                        // first one whose column-1 text equals the selected model.
                        string sensorTypeValue = (values[sensorRow, 1] == null) ? "" : values[sensorRow, 1].ToString();
                        if (sensorTypeValue == sensormodelType)
                        {
                            RowIndex = sensorRow;
                            break;
                        }
                    }

                    // When no row matches, RowIndex stays 0 and the comparison loop below is skipped.
                    if (RowIndex == 0)
                    {
                        log.InfoFormat("No row found for SensorModelTypeValueStoreItem:{0}", sensormodelType);
                    }

                    object[,] values2 = xlRange.Rows.Value2;

                    // Columns 26 to 34 map in order onto itemArray entries 0 to 8 through
                    // SSCParamsarrayrow; for example, column 30 is compared with
                    // PuckPFCFDeviceValue.
                    for (Byte SanityParamsarrayColumn = 26; RowIndex != 0 && SanityParamsarrayColumn <= 34; SanityParamsarrayColumn++) // arraycolumn 26 -34
                    {

                        UserDataInfo RegiterNameUserData = new UserDataInfo();
                        if (RowIndex > 160)
                        {
                            log.Error("Possible exception since row value > 160");
                        }
                        // RegisterName only carries the cell text for parsing here; the record is
                        // not stored.
                        RegiterNameUserData.RegisterName = (values2[RowIndex, SanityParamsarrayColumn] == null) ? "" : values2[RowIndex, SanityParamsarrayColumn].ToString();

                        DataItem currentData = this._DeviceWidget.GetItem(itemArray[SSCParamsarrayrow]);
                        // Both sides are parsed as doubles; an empty cell or non-numeric text
                        // counts as a mismatch.
                        double deviceValue, sheetValue;
                        // Parsing uses the current culture. Each mismatched label is placed before
                        // the earlier ones, so labels come out in reverse column order: mismatches
                        // in columns 26 and then 28 give the column-28 label, a newline, the
                        // column-26 label and a trailing newline.
                        if (!double.TryParse(currentData.Text, out deviceValue) || !double.TryParse(RegiterNameUserData.RegisterName, out sheetValue) || deviceValue != sheetValue)
                        {
                            // This means that displayValues and excel data  Values are different and hence  data to be set.                    
                            flag = true;
                            //Marking Items which requires configuraiton
                            if (!string.IsNullOrEmpty(BaseResisterNames))
                                BaseResisterNames = this._DeviceWidget.ResourceProvider.GetString(currentData.Definition.Label) + "\n" + BaseResisterNames;
                            else
                                BaseResisterNames = this._DeviceWidget.ResourceProvider.GetString(currentData.Definition.Label) + "\n";
                        }

                        SSCParamsarrayrow = (Byte)(SSCParamsarrayrow + 1);
                    }
                }
            }

            // The header and the mismatched labels are added whenever flag is set, which also
            // happens when only zero-valued items were found.
            if (flag == true)
            {
                errorMessages.Append(this.ResourceProvider.GetString("ItemsHasToBeConfigured"));
                errorMessages.Append("\n");
                errorMessages.Append(BaseResisterNames);
            }

            // Zero-valued labels follow the mismatches. With two zero items, count is 1 after the
            // first label, which is below controlsCount 2, so one newline separates them and none
            // follows the last.
            foreach (IProLinkControl item in IProlinkControlList)
            {
                DataItem _dataItem = this._DeviceWidget.GetItem(item.Definition.Name);
                errorMessages.Append(this._DeviceWidget.ResourceProvider.GetString(_dataItem.Definition.Label));
                count = count + 1;
                if (count < controlsCount)
                {
                    errorMessages.Append("\n");
                }
            }

            //Code related to Abortcode validation
            dataItem = this._DeviceWidget.GetItem("AbortCode");
            // AbortCode is read without a null check; any value whose text is not exactly 0 adds a
            // CRLF and the abortNonZero message.
            if (dataItem.Value.ToString() != "0")
            {
                GetMeterVerificationStausString("AbortCodeMessage", dataItem.Value.ToString());
                errorMessages.Append("\r\n");
                errorMessages.Append(ResourceProvider.GetString("abortNonZero"));
                isAbortCodesNotEquaToZero = true;
            }



            // On any finding, the warning shows the collected text followed by the current local
            // time, then Excel is closed and quit and the method returns false.
            if (flag || isAbortCodesNotEquaToZero)
            {
                ProlinkMessageBox.Show(errorMessages.ToString() + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Warning);
                log.Error("Sanity Check failed");
                Workbook.Close(true, Missing.Value, Missing.Value);
                excel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
                return false;
            }

            // Success path: no zero items, no sheet mismatch and a zero AbortCode. A sensor model
            // with no sheet row also ends here, because its comparison was skipped.
            Workbook.Close(true, Missing.Value, Missing.Value);

            if (excel != null)
            {
                excel.Quit();
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);


            return true;
            }
            catch
            {
                // Exception path: the workbook, if it was opened, is closed without saving before
                // Excel is quit, its reference released and the exception rethrown.
                if (Workbook != null)
                {
                    Workbook.Close(false, Missing.Value, Missing.Value);
                }
                excel.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
                throw;
            }
        }

        /// <summary>
        /// Turns a code into the localized label of the matching item in the named enumeration of
        /// the device configuration, or an empty string when the enumeration or a matching item is
        /// missing.
        /// </summary>
        private string GetMeterVerificationStausString(string groupName, string code)
        {
            EnumerationDefinition enumDefinition = this.Device.NDDADeviceConfiguration.GetEnumeration(groupName);
            if (enumDefinition != null)
            {
                EnumItemDefinition enumItemDef = enumDefinition.GetItemMatchingValue(code);

                if (enumItemDef != null)
                    return this.ResourceProvider.GetString(enumItemDef.Label);
            }

            return string.Empty;
        }

    }



    /// <summary>
    /// Plain container of three string properties with no behaviour of its own.
    /// </summary>
    public class BaseLineDataDictionary
    {
        public string DataKey { get; set; }
        public string DataValue { get; set; }
        public string DataValueResult { get; set; }
    }


}
