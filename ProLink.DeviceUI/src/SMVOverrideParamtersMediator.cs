/*
 * Fills nine override-parameter fields from a spreadsheet row chosen by sensor model. Setup maps
 * each field to a register address string and reads the SSCParams sheet into per-sensor lists of
 * name, address and value records. It then reads the device's sensor type, removes plus and slash
 * characters, and finds the enumeration entry whose alternate name matches. That entry's name
 * selects the sheet row, and each field takes the value at its mapped address. When the user picks
 * another model, the fields are refilled and flagged hot if the pick differs from the device
 * value.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Text;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class SMVOverrideParamtersMediator : WidgetMediatorBase, IWidgetMediator            
    {        

        /// <summary>
        /// These row numbers index the UsedRange array, which is one-based and relative to the
        /// range's top-left cell. Row 11 supplies register names, row 16 register addresses, and
        /// each row from 17 down holds one sensor model in column 1.
        /// </summary>
        private int Row_RegiterAddressInfofromUserDataFile = 16;    // base address
        private int Row_RegiterNameInfofromUserDataFile = 11;       // regiter names
        private int Row_SensorModelInfofromUserDataFile = 17;       // sensor model type

        /// <summary>
        /// Per-sensor records keyed by the column-1 text of each sensor row; each list holds one
        /// record per used column, in column order.
        /// </summary>
        private Dictionary<string, List<UserDataInfo>> _DicUserDataInfo = new Dictionary<string, List<UserDataInfo>>();
        /// <summary>
        /// Maps item definition names to the address strings compared against row 16 of the sheet;
        /// GetUserDataValue throws KeyNotFoundException for any name missing here.
        /// </summary>
        private Dictionary<string, string> _DicRegisterInfo = new Dictionary<string, string>();


        public SMVOverrideParamtersMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Returns the input with every plus and slash removed and all other characters kept in
        /// order; for example AB+12/C becomes AB12C. A null input makes the Length access throw,
        /// which the catch turns into an empty result.
        /// </summary>
        private string EscapeSpecialCharacter(string valueWithoutWildcards)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                for (int i = 0; i < valueWithoutWildcards.Length; i++)
                {
                    char currentCharacter = valueWithoutWildcards[i];
                    switch (currentCharacter)
                    {
                        // skip these characters
                        case '+':
                        case '/':
                            continue;
                        // default case or any characters not skipped
                        default:
                            sb.Append(currentCharacter);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return sb.ToString();
        }
        /// <summary>
        /// This method is used to Initialize  Subscription of SMVOverrideParamtersMediator
        /// </summary>
        public override void InitializeSubscription()
        {            
            base.InitializeSubscription();

            // Uses the indexer rather than Add, so running initialisation again overwrites the
            // same nine entries instead of throwing on duplicate keys.
            _DicRegisterInfo["ToneLevelNewvalue"] = "3083";
            _DicRegisterInfo["RampNewValue"] = "3085";
            _DicRegisterInfo["BLTempCoeffNewValue"] = "3087";
            _DicRegisterInfo["DriveSPFCFNewValue"] = "3089";
            _DicRegisterInfo["PuckPFCFNewValue"] = "3091";
            _DicRegisterInfo["dFToneSpacingNewValue"] = "3159";
            _DicRegisterInfo["FreqDriftLimitNewValue"] = "3161";
            _DicRegisterInfo["MaxSensorCurrentNewValue"] = "3163";
            _DicRegisterInfo["KFQ2NewValue"] = "3165";

            // Must run before any SetScreenItems call below, because those lookups read the table
            // it fills.
            LoadUserData();

            // Trim is applied to this value directly, so a null sensor type would throw before
            // escaping.
            string SensorModelType = this.Device.ReadValue<string>("SensorType_Str16");

            // Escaping special character
            SensorModelType = this.EscapeSpecialCharacter(SensorModelType.Trim());

            EnumDataItem EnumDataItemEntityItem = this._DeviceWidget.GetItem("SensorModelType") as EnumDataItem;
            // Default shown in the selector when no enumeration entry matches the device's sensor
            // text.
            string lookUpName = this.Device.Context.ResourceProvider.GetString("LookSensor");

            if (EnumDataItemEntityItem != null)
            {
                // Compares the escaped device text exactly with each entry's alternate name; if
                // several entries share it, only the first is used.
                List<EnumItem> simpleEnum = EnumDataItemEntityItem.Enumeration.Where(e => e.EnumItemDefinition.AlternateName == SensorModelType).ToList();

                if (simpleEnum.Count > 0)
                {
                    EnumItem commValue = simpleEnum[0];
                    // From here the enumeration name, not the device text, keys the sheet table,
                    // so enumeration names must equal the sheet's column-1 sensor texts for any
                    // value to be found.
                    lookUpName = commValue.Name;

                    string[] itemArray = { "ToneLevelNewvalue", "RampNewValue", "BLTempCoeffNewValue", "DriveSPFCFNewValue", "PuckPFCFNewValue", "dFToneSpacingNewValue", "FreqDriftLimitNewValue", "MaxSensorCurrentNewValue", "KFQ2NewValue" };                   

                    foreach (var item in itemArray)
                    {                        
                        // IsHot is false for this initial fill; UserValueChanged sets it true only
                        // when the user's pick differs from the device value.
                        this.SetScreenItems(item, commValue.Name, false);

                    }

                }

            }

            // Written whether or not a match was found, so the selector shows either the matched
            // entry name or the default text.
            this._DeviceWidget.SetValue("SensorModelType", lookUpName);

        }

        /// <summary>
        /// Leaves the item unchanged when no value is found; otherwise formats the value with the
        /// device's Float formatter and sets it together with the hot flag. GetItem's result is
        /// used without a null check, so every name passed must exist on the widget.
        /// </summary>
        private void SetScreenItems(string controlname, string CurrentSensorModelName, bool IsHot)
        {
            var item = this._DeviceWidget.GetItem(controlname);
            object value = this.GetUserDataValue(item.Definition.Name, CurrentSensorModelName);
            if (value != null)
            {
                var formatter = this._DeviceWidget.Device.GetFormatter("Float");
                var formattedValue = formatter.Format(value, "");
                item.SetValue(formattedValue);
                item.IsHot = IsHot;
            }
        }

        /// <summary>
        /// Returns the value of the first record in the sensor's list whose address equals the one
        /// mapped for the item, or null when the sensor or the address is absent. An empty cell is
        /// stored as an empty string, not null, so it still goes to the formatter.
        /// </summary>
        private object GetUserDataValue(string ControlName, string CurrentSensorModelName)
        {
            var RegisterAddress = this._DicRegisterInfo[ControlName];
            if (this._DicUserDataInfo.ContainsKey(CurrentSensorModelName))
            {

                List<UserDataInfo> UserDataInfoList = _DicUserDataInfo[CurrentSensorModelName];
                var events = UserDataInfoList.Where(lst => lst.RegisterAddress == RegisterAddress).FirstOrDefault();
                if (events != null)
                {
                    return events.Value;
                }
            }

            return null;
        }
        /// <summary>
        /// Reads the SSCParams sheet of a workbook in the application folder through Excel interop
        /// and fills _DicUserDataInfo. The finally block releases each COM reference obtained, from
        /// the range up to the workbooks collection, then quits Excel and releases the application
        /// object. This cleanup runs even when opening or reading throws.
        /// </summary>
        private void LoadUserData()
        {

            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
            Microsoft.Office.Interop.Excel.Workbooks ExcelWorkbooks = null;
            Microsoft.Office.Interop.Excel.Workbook Workbook = null;
            Microsoft.Office.Interop.Excel.Worksheet Worksheet = null;
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
            excel.Visible = false;
            ExcelWorkbooks = excel.Workbooks;
            // The path is the application folder plus a fixed file name; if Open throws, the
            // finally block below still runs.
            Workbook = ExcelWorkbooks.Open(ProLinkPath.ApplicationPath + "\\" + "Meter Verification Engineering Document_ER-20018334_AA.xlsx", Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value,
                                                         Missing.Value, Missing.Value, Missing.Value);
            if (Workbook != null)
            {
                // Selects appropriate worksheet.
                Worksheet = (Microsoft.Office.Interop.Excel.Worksheet)Workbook.Sheets["SSCParams"];
                if (Worksheet != null)
                {
                    // Determines size of range (number of populated rows and columns).
                    xlRange = Worksheet.UsedRange;
                    if (xlRange != null)
                    {
                        // Retrieves contents of each cell (column by one-based index and row by one-based index respectively).
                        // Index order is dictated by left-to-right, top-down sort order.
                        object[,] values = xlRange.Rows.Value2;
                        // Walks sensor rows from row 17 to the last used row; for example, with 40
                        // used rows it visits rows 17 to 40.
                        for (int rowIndex = Row_SensorModelInfofromUserDataFile; rowIndex <= xlRange.Rows.Count; rowIndex++)
                        {
                            string sensorTypeValue = (values[rowIndex, 1] == null) ? "" : values[rowIndex, 1].ToString();
                            // Blank sensor cells are skipped. A repeated sensor text keeps the
                            // first row's records, including records loaded by an earlier call,
                            // because existing keys are never replaced.
                            if (!string.IsNullOrWhiteSpace(sensorTypeValue) && !this._DicUserDataInfo.ContainsKey(sensorTypeValue))
                            {                                
                                List<UserDataInfo> values2List = new List<UserDataInfo>();                                
                                // Builds one record for every used column, column 1 included, so
                                // each list has as many entries as the range has columns.
                                for (int colIndex = 1; colIndex <= xlRange.Columns.Count; colIndex++)
                                {
                                    UserDataInfo RegiterNameUserData = new UserDataInfo();
                                    RegiterNameUserData.RegisterName = (values[Row_RegiterNameInfofromUserDataFile, colIndex] == null) ? "" : values[Row_RegiterNameInfofromUserDataFile, colIndex].ToString();
                                    RegiterNameUserData.RegisterAddress = (values[Row_RegiterAddressInfofromUserDataFile, colIndex] == null) ? "" : values[Row_RegiterAddressInfofromUserDataFile, colIndex].ToString();
                                    RegiterNameUserData.SensorBaseModel = sensorTypeValue;
                                    // Keeps the raw cell object, so numeric cells reach the
                                    // formatter as numbers; empty cells become an empty string.
                                    RegiterNameUserData.Value = (values[rowIndex, colIndex] == null) ? "" : values[rowIndex, colIndex];
                                    values2List.Add(RegiterNameUserData);
                                }

                                if (!string.IsNullOrWhiteSpace(sensorTypeValue))
                                {
                                    this._DicUserDataInfo[sensorTypeValue] = values2List;
                                }

                            }
                        }
                    }
                }
                Workbook.Close(true, Missing.Value, Missing.Value);
            }
            }
            finally
            {
            if (xlRange != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlRange);
            }
            if (Worksheet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Worksheet);
            }
            if (Workbook != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Workbook);
            }
            if (ExcelWorkbooks != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ExcelWorkbooks);
            }
            if (excel != null)
            {
                // Quit is called before the application object's COM reference is released below.
                excel.Quit();
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excel);
            }
        }

        /// <summary>
        /// Refills all nine fields whenever the sensor model selector changes, using the newly
        /// selected enumeration entry's name as the key into the sheet table.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {       
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "SensorModelType")
            {
                // Assumes the sender is the selector's EnumDataItem; any other sender leaves this
                // null and the member accesses below throw.
                EnumDataItem enumDataItem = sender as EnumDataItem;
                bool IsHot = false;
                // Fields are marked hot only when DeviceValue and UserValue compare unequal with
                // the != operator.
                if (enumDataItem.DeviceValue != enumDataItem.UserValue)
                {
                    IsHot = true;
                }
                string[] itemArray = { "ToneLevelNewvalue", "RampNewValue", "BLTempCoeffNewValue", "DriveSPFCFNewValue", "PuckPFCFNewValue", "dFToneSpacingNewValue", "FreqDriftLimitNewValue", "MaxSensorCurrentNewValue", "KFQ2NewValue" };

                foreach (var item in itemArray)
                {                                        
                    this.SetScreenItems(item, enumDataItem.CurrentEnumDataValue.Name, IsHot);                  

                }

            }

        }


    }

}
