/*
 * Keeps application settings in a single Settings.ini file through static members. A static
 * constructor opens the file under the application path, and most properties read through
 * GetValue, which trims the text and falls back to a default when it is empty, and write through
 * SetValue. Nested static classes group keys by INI section, and some setters raise the static
 * PropertyChanged event. Search stores its recent-search list as hex-encoded UTF-8. The small
 * INotifyPropertyChanged classes at the end hold values in memory only and never touch the file.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Management;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

namespace ProLink.Core
{
    /// <summary>
    /// All members are static and share one iniFile. Any first access, including one from a nested
    /// class, triggers the static constructor before the member runs.
    /// </summary>
    public class ProLinkSettings
    {
        /// <summary>
        /// This is a static event, so the sender passed to handlers is always null. Handlers stay
        /// subscribed until they remove themselves.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribers receive only the property name. Several setters pass the INI key rather than
        /// the property name, for example ShowDatalogMsg5700C for DatalogMsg5700C.
        /// </summary>
        private static void OnPropertyChanged(string name)
        {

            if (PropertyChanged != null)
                PropertyChanged(null, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// This is the single INI handle used by every getter and setter here and by the nested
        /// classes. It is assigned once, in the static constructor.
        /// </summary>
        static IniFile iniFile;

        /// <summary>
        /// Created empty by the static constructor and never written to the INI file.
        /// </summary>
        public static List<string> lstTempFile { get; set; }

        /// <summary>
        /// Runs once, before the first use of any static member, so iniFile is set before GetValue
        /// or SetValue can run.
        /// </summary>
        static ProLinkSettings()
        {
            iniFile = new IniFile(System.IO.Path.Combine(ProLink.Core.Util.ProLinkPath.ApplicationPath, "Settings.ini"));
            lstTempFile = new List<string>();
        }

        #region General Settings
        /// <summary>
        /// Represents the flag for Enabling Inventory Totals Reset button general settings
        /// </summary>
        public static bool EnableInventoryTotalsReset
        {
            // Any stored text that contains "false", in any case, gives false, and anything else
            // gives true. For example, "False" gives false, while "0" or "no" gives true. An
            // absent or blank key uses the default "False", which gives false.
            get
            {
                if (GetValue("General", "EnableInventoryTotalsReset", "False").ToLower().Contains("false"))
                    return false;
                else
                    return true;
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter's test reads back
                // correctly. The event fires after the write, so handlers already see the new
                // value.
                SetValue("General", "EnableInventoryTotalsReset", value.ToString());
                OnPropertyChanged("EnableInventoryTotalsReset");
            }
        }


        /// <summary>
        /// Represents the flag for Tube Stiffness Graph general settings
        /// </summary>
        public static bool TubeStiffnessGraph
        {
            get
            {
                // The default is "True", so a missing key means the graph is enabled. Only text
                // containing "false" turns it off.
                if (GetValue("General", "TubeStiffnessGraph", "True").ToLower().Contains("false"))
                    return false;
                else
                    return true;
            }
            set
            {
                SetValue("General", "TubeStiffnessGraph", value.ToString());
                OnPropertyChanged("TubeStiffnessGraph");
            }
        }

        /// <summary>
        /// Represents the flag for Tube Stiffness Confidence Intervals general settings
        /// </summary>
        public static bool TubeStiffnessConfidenceIntervals
        {
            get
            {
                // This uses the same "contains false" test, but with a default of "False", so it
                // is off until set.
                if (GetValue("General", "TubeStiffnessConfidenceIntervals", "False").ToLower().Contains("false"))
                    return false;
                else
                    return true;
            }
            set
            {
                SetValue("General", "TubeStiffnessConfidenceIntervals", value.ToString());
                OnPropertyChanged("TubeStiffnessConfidenceIntervals");
            }
        }
        
        /// <summary>
        /// Represents the flag for Customer Signature general settings
        /// </summary>
        public static bool CustomerSignature
        {
            get
            {
                // The default is "True"; only stored text containing "false" returns false.
                if (GetValue("General", "CustomerSignature", "True").ToLower().Contains("false"))
                    return false;
                else
                    return true;
            }
            set
            {
                SetValue("General", "CustomerSignature", value.ToString());
                OnPropertyChanged("CustomerSignature");
            }
        }

        /// <summary>
        /// Represents the flag for Witness Signature general settings
        /// </summary>
        public static bool WitnessSignature
        {
            get
            {
                // The default is "True"; only stored text containing "false" returns false.
                if (GetValue("General", "WitnessSignature", "True").ToLower().Contains("false"))
                    return false;
                else
                    return true;
            }
            set
            {
                SetValue("General", "WitnessSignature", value.ToString());
                OnPropertyChanged("WitnessSignature");
            }
        }

        /// <summary>
        /// Represents the Alert settings
        /// </summary>
        public static string IsCheckForUpdate
        {
            // This is kept as raw text with a default of "0". Callers interpret the value, and the
            // setter raises no event.
            get { return GetValue("General", "IsCheckForUpdate", "0"); }
            set { SetValue("General", "IsCheckForUpdate", value); }
        }

        /// <summary>
        /// Represents the flag for ProLink Report Format general settings
        /// </summary>
        public static string ProlinkSmvReportFormat
        {
            // The INI key is SMVReportFormat, not the property name. An empty key yields
            // NewSmvReport.
            get { return GetValue("General", "SMVReportFormat", "NewSmvReport"); }
            set { SetValue("General", "SMVReportFormat", value.ToString()); }
        }
        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg5700C
        {
            // These values are returned as text ("True" by default), not parsed into bool. The
            // event name is the INI key ShowDatalogMsg5700C rather than the property name, so
            // handlers must match on that key.
            get { return GetValue("General", "ShowDatalogMsg5700C", "True"); }
            set { SetValue("General", "ShowDatalogMsg5700C", value.ToString()); OnPropertyChanged("ShowDatalogMsg5700C"); }
        }
        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg5700E
        {
            get { return GetValue("General", "ShowDatalogMsg5700E", "True"); }
            // This follows the same pattern: string value, default "True", and the event is named
            // after the INI key.
            set { SetValue("General", "ShowDatalogMsg5700E", value.ToString()); OnPropertyChanged("ShowDatalogMsg5700E"); }
        }

        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg1600E
        {
            get { return GetValue("General", "ShowDatalogMsg1600E", "True"); }
            set { SetValue("General", "ShowDatalogMsg1600E", value.ToString()); OnPropertyChanged("ShowDatalogMsg1600E"); }
        }

        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg5700P
        {
            get { return GetValue("General", "ShowDatalogMsg5700P", "True"); }
            set { SetValue("General", "ShowDatalogMsg5700P", value.ToString()); OnPropertyChanged("ShowDatalogMsg5700P"); }
        }

        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg5700F
        {
            get { return GetValue("General", "ShowDatalogMsg5700F", "True"); }
            set { SetValue("General", "ShowDatalogMsg5700F", value.ToString()); OnPropertyChanged("ShowDatalogMsg5700F"); }
        }


        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg5700IS
        {
            get { return GetValue("General", "ShowDatalogMsg5700IS", "True"); }
            set { SetValue("General", "ShowDatalogMsg5700IS", value.ToString()); OnPropertyChanged("ShowDatalogMsg5700IS"); }
        }


        /// <summary>
        /// Represents the flag for Displaying DataLog Message windows
        /// </summary>
        public static string DatalogMsg4700
        {
            get { return GetValue("General", "ShowDatalogMsg4700", "True"); }
            set { SetValue("General", "ShowDatalogMsg4700", value.ToString()); OnPropertyChanged("ShowDatalogMsg4700"); }
        }

        public static string Language
        {
            // The culture name is returned as stored, with en-US when the key is absent or blank.
            get { return GetValue("General", "Language", "en-US"); }
            set { SetValue("General", "Language", value); OnPropertyChanged("Language"); }
        }

        public static string Curve1
        {
            // The four curve keys share the Curve section, and each falls back to the text
            // "Curve".
            get { return GetValue("Curve", "Curve1", "Curve"); }
            set { SetValue("Curve", "Curve1", value); OnPropertyChanged("Curve1"); }
        }

        public static string Curve2
        {
            get { return GetValue("Curve", "Curve2", "Curve"); }
            set { SetValue("Curve", "Curve2", value); OnPropertyChanged("Curve2"); }
        }

        public static string Curve3
        {
            get { return GetValue("Curve", "Curve3", "Curve"); }
            set { SetValue("Curve", "Curve3", value); OnPropertyChanged("Curve3"); }
        }

        public static string Curve4
        {
            get { return GetValue("Curve", "Curve4", "Curve"); }
            set { SetValue("Curve", "Curve4", value); OnPropertyChanged("Curve4"); }
        }

        #endregion

        /// <summary>
        /// Reads the raw INI text and trims it, so a value that is only whitespace counts as empty
        /// and returns defaultValue. For example, "  True " returns "True", and "   " with a
        /// default of "False" returns "False".
        /// </summary>
        public static string GetValue(string section, string key, string defaultValue = "")
        {
            string retVal = iniFile.ReadValue(section, key);

            retVal = retVal.Trim();

            if (string.IsNullOrEmpty(retVal))
                retVal = defaultValue;

            return retVal;
        }


        /// <summary>
        /// Convert.ToString on a string returns the same string, so the value is written unchanged.
        /// </summary>
        public static void SetValue(string section, string key, string value)
        {
            iniFile.WriteValue(section, key, Convert.ToString(value));
        }

        /// <summary>
        /// Chooses the dialog's starting folder in this order: the folder saved under DialogPath
        /// for widgetname, then the folder of userpath, then the user's Personal folder. It returns
        /// the same dialog instance that was passed in.
        /// </summary>
        public static FileDialog CreateOrSaveDialogPath(FileDialog dialog, string widgetname, string userpath = null)
        {
            string initialdirectory = GetValue("DialogPath", widgetname, "");
            if (!string.IsNullOrEmpty(initialdirectory))
            {
                // A saved folder takes priority, and the method returns at once without looking at
                // userpath.
                dialog.InitialDirectory = initialdirectory;
                return dialog;
            }
            else
            {
                // Writes an empty entry so the widget's key exists in the file. A later GetValue
                // still treats it as empty and returns "".
                iniFile.WriteValue("DialogPath", widgetname, "");
            }

            // For example, userpath "C:\Data\log.txt" gives InitialDirectory "C:\Data", and a null
            // or blank userpath gives the Personal folder.
            if (userpath == null || string.IsNullOrWhiteSpace(userpath))
            {
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal); // for known : GetFolderPath(SpecialFolder.MyDocuments);
            }
            else
            {
                // GetDirectoryName returns the containing folder. A bare file name yields an empty
                // string, and a root path yields null.
                string path = Path.GetDirectoryName(userpath); //For file name return Directory path
                dialog.InitialDirectory = path;
            }
            return dialog;
        }
        /// <summary>
        /// Remembers the folder of the file the user picked. For example, with "C:\Data" stored,
        /// picking "C:\Data\b.txt" writes nothing, while picking "D:\Out\c.csv" stores "D:\Out".
        /// The comparison is ordinal and case-sensitive, so "c:\data" would also be written.
        /// </summary>
        public static void DialogPathUpdate(string widgetname, string path)
        {
            string initialdirectory = GetValue("DialogPath", widgetname, "");

            string userdir = Path.GetDirectoryName(path);

            if (userdir != initialdirectory) // To minimum => if any changes is there in existing path only we are going to update the ini file
                //Else no need to update the ini file
                SetValue("DialogPath", widgetname, userdir);
        }

        #region Zero Check Default Settings

        /// <summary>
        /// To get or Set the Delta T Threshhold
        /// </summary>
        public static class ZeroCheck
        {
            /// <summary>
            /// Parsing and formatting use en-US, so decimals are always written and read with a dot
            /// whatever the machine's locale. For example, 0.006 is stored as "0.006", not "0,006".
            /// </summary>
            private static CultureInfo _EnglishCulteralInfo = new CultureInfo("en-US");

            private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

            /// <summary>
            /// On first use of ZeroCheck, writes defaults for the two thresholds whose keys are
            /// missing or blank, using the property setters. No other ZeroCheck key is seeded.
            /// </summary>
            static ZeroCheck()
            {
                if (string.IsNullOrEmpty(iniFile.ReadValue("ZeroCheck", "DeltaTAverageThreshold").Trim()))
                    DeltaTAverageThreshold = 3.0f;
                if (string.IsNullOrEmpty(iniFile.ReadValue("ZeroCheck", "CurrentZeroThreshold").Trim()))
                    CurrentZeroThreshold = 0.006f;
            }

            /// <summary>
            /// Get the Delta T Average Threshhold
            /// </summary>
            public static float DeltaTAverageThreshold
            {
                // An empty or non-numeric value makes Convert.ToSingle throw FormatException. The
                // exception is logged and 3.0 is returned, so a bad entry never escapes to the
                // caller.
                get
                {
                    float retval = 3.0f;
                    try
                    {
                        retval = Convert.ToSingle(GetValue("ZeroCheck", "DeltaTAverageThreshold", ""), _EnglishCulteralInfo);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in DeltaTAverageThreshold", ex);
                    }
                    return retval;
                }

                set
                {
                    // The value is formatted with en-US, so the getter's en-US parse reads it
                    // back. For example, 3.5f is stored as "3.5".
                    SetValue("ZeroCheck", "DeltaTAverageThreshold", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set CurrentZero Threshhold
            /// </summary>
            public static float CurrentZeroThreshold
            {
                // The fallback is 0.006 when the stored text cannot be parsed. An empty key cannot
                // normally reach here, because the static constructor seeds it.
                get
                {
                    float retval = 0.006f;
                    try
                    {
                        retval = Convert.ToSingle(GetValue("ZeroCheck", "CurrentZeroThreshold", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in CurrentZeroThreshold", ex);
                    }
                    return retval;

                }
                set
                {
                    SetValue("ZeroCheck", "CurrentZeroThreshold", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set DSPBasicCalcUpdateRate
            /// </summary>
            public static ushort DSPBasicCalcUpdateRate
            {
                // This key is not seeded. A missing key throws FormatException, which is logged on
                // every read and returns 0. A value outside 0 to 65535, such as "70000", throws
                // OverflowException and also returns 0.
                get
                {
                    ushort retval = 000;
                    try
                    {
                        retval = Convert.ToUInt16(GetValue("ZeroCheck", "DSPBasicCalcUpdateRate", ""), _EnglishCulteralInfo);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in DSPBasicCalcUpdateRate", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "DSPBasicCalcUpdateRate", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set DSPMode
            /// </summary>
            public static ushort DSPMode
            {

                // This follows the same pattern: parse failures and missing keys are logged and
                // return 0.
                get
                {
                    ushort retval = 000;
                    try
                    {
                        retval = Convert.ToUInt16(GetValue("ZeroCheck", "DSPMode", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in DSPMode", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "DSPMode", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set FlowRateInternalDamping
            /// </summary>
            public static float FlowRateInternalDamping
            {

                // Parse failures are logged and return 0.006. This key is not seeded, so an empty
                // key takes this path on every read.
                get
                {
                    float retval = 0.006f;
                    try
                    {
                        retval = Convert.ToSingle(GetValue("ZeroCheck", "FlowRateInternalDamping", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in FlowRateInternalDamping", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "FlowRateInternalDamping", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set MassFlowCutoffForDigitalOutputs
            /// </summary>
            public static float MassFlowCutoffForDigitalOutputs
            {
                // Parse failures are logged and return 0.006. This key is not seeded either.
                get
                {
                    float retval = 0.006f;
                    try
                    {
                        retval = Convert.ToSingle(GetValue("ZeroCheck", "MassFlowCutoffForDigitalOutputs", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in MassFlowCutoffForDigitalOutputs", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "MassFlowCutoffForDigitalOutputs", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get or Set FlowDirectionCode
            /// </summary>
            public static ushort FlowDirectionCode
            {
                // A missing, non-numeric or out-of-range value is logged and returns 0.
                get
                {
                    ushort retval = 0;
                    try
                    {
                        retval = Convert.ToUInt16(GetValue("ZeroCheck", "FlowDirectionCode", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in FlowDirectionCode", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "FlowDirectionCode", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }

            /// <summary>
            /// To get Set FlowCalFactor_Str10
            /// </summary>
            public static string FlowCalFactor_Str10
            {
                // Returns the stored text unchanged, or an empty string when nothing is stored. No
                // numeric parsing happens here.
                get
                {
                    string retval = string.Empty;
                    try
                    {
                        retval = Convert.ToString(GetValue("ZeroCheck", "FlowCalFactor_Str10", ""), _EnglishCulteralInfo);

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred in FlowCalFactor_Str10", ex);
                    }
                    return retval;
                }
                set
                {
                    SetValue("ZeroCheck", "FlowCalFactor_Str10", Convert.ToString(value, _EnglishCulteralInfo));
                }
            }
        }

        #endregion

        /// <summary>
        /// Initial communication settings
        /// </summary>
        public static class Connection
        {

            /// <summary>
            /// Every value except ToggleRTS and ModbusTCPTimeout is returned as text, and callers
            /// do the parsing. Setters raise no events.
            /// </summary>
            public static string ConnectionType
            {
                get { return GetValue("Connection", "ConnectionType", "ServicePort"); }
                set { SetValue("Connection", "ConnectionType", value); }
            }
            public static string Port
            {
                get { return GetValue("Connection", "Port", "COM1"); }
                set { SetValue("Connection", "Port", value); }
            }

            public static string BaudRate
            {
                // The baud rate is kept as text with a default of "38400".
                get { return GetValue("Connection", "BaudRate", "38400"); }
                set { SetValue("Connection", "BaudRate", value); }
            }

            public static string Parity
            {
                get { return GetValue("Connection", "Parity", "None"); }
                set { SetValue("Connection", "Parity", value); }
            }

            public static string StopBits
            {
                get { return GetValue("Connection", "StopBits", "One"); }
                set { SetValue("Connection", "StopBits", value); }
            }

            public static bool ToggleRTS
            {
                get
                {
                    // This uses the same rule as the general flags: text containing "false" gives
                    // false, anything else gives true, and the default is "False".
                    if (GetValue("Connection", "ToggleRTS", "False").ToLower().Contains("false"))
                        return false;
                    else
                        return true;
                }
                set
                {
                    SetValue("Connection", "ToggleRTS", value.ToString());
                }
            }

            public static string MasterType
            {
                get { return GetValue("Connection", "MasterType", "Secondary"); }
                set { SetValue("Connection", "MasterType", value); }
            }

            public static string Address
            {
                // The default polling address here is "111"; GuidedConnection uses "1".
                get { return GetValue("Connection", "Address", "111"); }
                set { SetValue("Connection", "Address", value); }
            }



            public static string DeviceTag
            {
                get { return GetValue("Connection", "DeviceTag", "M. RESET"); }
                set { SetValue("Connection", "DeviceTag", value); }
            }

            //For Remote / Direct IP connection

            public static string IPAddress
            {
                get { return GetValue("Connection", "IPAddress", "192.168.1.1"); }
                set { SetValue("Connection", "IPAddress", value); }
            }

            public static string IPPort
            {
                // The default of "502" is the standard Modbus TCP port.
                get { return GetValue("Connection", "IPPort", "502"); }
                set { SetValue("Connection", "IPPort", value); }
            }

            public static string ModbusAddress
            {
                get { return GetValue("Connection", "ModbusAddress", "1"); }
                set { SetValue("Connection", "ModbusAddress", value); }
            }

            //for configurator poll scan
            public static string PollStartIPAddress
            {
                // The start and end defaults are the same address, so an unset scan range covers a
                // single host.
                get { return GetValue("Connection", "PollStartIPAddress", "192.168.1.1"); }
                set { SetValue("Connection", "PollStartIPAddress", value); }
            }

            public static string PollEndIPAddress
            {
                get { return GetValue("Connection", "PollEndIPAddress", "192.168.1.1"); }
                set { SetValue("Connection", "PollEndIPAddress", value); }
            }

            public static int ModbusTCPTimeout
            {
                // There is no try/catch here. Non-numeric text throws FormatException to the
                // caller, and an absent or blank key gives 5000.
                get { return Convert.ToInt32(GetValue("Connection", "ModbusTCPTimeout", "5000")); }
                set { SetValue("Connection", "ModbusTCPTimeout", value.ToString()); }
            }
        }
        /// <summary>
        /// Application Specific Settings
        /// </summary>
        public static class Application
        {
            /// <summary>
            /// The value is returned as stored, or as an empty string when absent.
            /// </summary>
            public static string SerialNumber
            {
                get { return GetValue("Application", "SerialNumber", ""); }
                set { SetValue("Application", "SerialNumber", value); }
            }
        }

        /// <summary>
        /// Homepage search settings
        /// </summary>
        public static class Search
        {
            /// <summary>
            /// Used only to log failures of the hex conversion in SearchTexts.
            /// </summary>
            private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
            /// <summary>
            /// Moves text to the front of the stored list: it decodes the list, removes every copy
            /// of text and every empty entry, inserts text at index 0, and stores the joined
            /// result. For example, with "b,a,c" stored, adding "a" gives "a,b,c". The list has no
            /// length cap, and text containing commas splits into separate entries when read back.
            /// </summary>
            public static void AddRecentSearch(string text)
            {

                List<String> recentSearches = SearchTexts.Split(',').ToList();

                // List.Remove drops only the first match, so the loop repeats until no duplicate
                // remains.
                while (recentSearches.Contains(text))
                    recentSearches.Remove(text);
                // Splitting an empty stored value yields one empty string. That entry is removed
                // so the list does not gain a blank item.
                while (recentSearches.Contains(String.Empty))
                    recentSearches.Remove(String.Empty);


                recentSearches.Insert(0, text);
                SearchTexts = text;
                SearchTexts = string.Join(",", recentSearches.ToArray());
            }

            /// <summary>
            /// With nothing stored, the split returns an array holding one empty string rather than
            /// an empty array.
            /// </summary>
            public static String[] GetRecentSearches()
            {
                return SearchTexts.Split(',');
            }

            public static bool SearchWhileTyping
            {
                // Always returns true and is not stored in the INI file.
                get { return true; }
            }

            /// <summary>
            /// Uses the same read rule as GetValue: the text is trimmed, and blank text returns
            /// defaultValue.
            /// </summary>
            public static string GetValues(string section, string key, string defaultValue = "")
            {
                string retVal = ProLinkSettings.iniFile.ReadValue(section, key);
                retVal = retVal.Trim();

                if (string.IsNullOrEmpty(retVal))
                    retVal = defaultValue;

                return retVal;
            }

            public static bool HighlightTheWords
            {
                get
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case. Other text, such as
                    // "1" or "yes", throws FormatException to the caller, unlike the flags that
                    // only look for "false".
                    string retVal = GetValues("SearchOptions", "HighlightTheWords", "true");
                    if (string.IsNullOrEmpty(retVal))
                        retVal = "true";
                    return Convert.ToBoolean(retVal);

                }
                set { SetValue("SearchOptions", "HighlightTheWords", value.ToString()); }
            }

            public static string HighlightColor
            {
                // The color name is returned as text; callers turn it into a color.
                get { return GetValues("SearchOptions", "HighlightColor", "Yellow"); }
                set { SetValue("SearchOptions", "HighlightColor", value.ToString()); }
            }

            public static string SearchType
            {
                // The search type is kept as text with a default of "0".
                get { return GetValues("SearchOptions", "SearchType", "0"); }
                set { SetValue("SearchOptions", "SearchType", value.ToString()); }
            }

            /// <summary>
            /// The list is stored as uppercase hex of its UTF-8 bytes, two characters per byte, so
            /// commas and non-ASCII text never appear raw in the file. For example, "ab" is stored
            /// as "6162". The getter takes the pairs at even offsets, "61" and "62", and decodes
            /// them back. An odd length or a non-hex character throws, is logged, and returns "",
            /// which drops the whole list.
            /// </summary>
            public static string SearchTexts
            {
                get
                {
                    string encodedString = GetValues("SearchOptions", "RecentSearchs", "");
                    try
                    {
                        byte[] array = Enumerable.Range(0, encodedString.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(encodedString.Substring(x, 2), 16)).ToArray();
                        return new UTF8Encoding().GetString(array);
                    }
                    catch (Exception ex) { log.Error("Converter error ...", ex); }
                    return "";
                }
                set
                {
                    // A null value makes GetBytes throw ArgumentNullException. The catch logs it
                    // and clears the stored list instead of letting it propagate.
                    try { var array = new UTF8Encoding().GetBytes(value);
                        StringBuilder strb = new StringBuilder(array.Length);
                        foreach (var b in array)
                        { strb.AppendFormat("{0:X2}", b); }
                        // Goes through ProLinkSettings.SetValue, so the encoded text is written
                        // unchanged.
                        ProLinkSettings.SetValue("SearchOptions", "RecentSearchs", strb.ToString());
                    }

                    catch (Exception ex)
                    {
                        log.Error("Converter error ...", ex);
                        ProLinkSettings.SetValue("SearchOptions", "RecentSearchs", "");
                    }
                }
            }
        }

        /// <summary>
        /// Remember window size
        /// </summary>
        public static class WindowSize
        {
            public static double Width
            {
                get { return Convert.ToDouble(GetValue("WindowSettings", "Width", "948")); }
                set { SetValue("WindowSettings", "Width", value.ToString()); }
            }

            public static double Height
            {
                get { return Convert.ToDouble(GetValue("WindowSettings", "Height", "700")); }
                set { SetValue("WindowSettings", "Height", value.ToString()); }
            }

            /// <summary>
            /// Only "true" or "false", in any case, parse; other text throws FormatException.
            /// </summary>
            public static bool IsMaximized
            {
                get { return Convert.ToBoolean(GetValue("WindowSettings", "IsMaximized", "false")); }
                set { SetValue("WindowSettings", "IsMaximized", value.ToString()); }
            }

            public static double Left
            {
                // Defaults of 175 and 155 are used for Left and Top when no position is stored.
                get { return Convert.ToDouble(GetValue("WindowSettings", "Left", "175")); }
                set { SetValue("WindowSettings", "Left", value.ToString()); }
            }

            public static double Top
            {
                get { return Convert.ToDouble(GetValue("WindowSettings", "Top", "155")); }
                set { SetValue("WindowSettings", "Top", value.ToString()); }
            }
        }

        /// <summary>
        /// Customer information to include on reports
        /// </summary>
        public static class CustomerInformation
        {
            /// <summary>
            /// Each report field is free text under CustomerInformation. It defaults to an empty
            /// string, and its setter raises no event.
            /// </summary>
            public static string InstrumentOwner
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "InstrumentOwner", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "InstrumentOwner", value); }
            }

            public static string Location
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "Location", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "Location", value); }
            }

            public static string Application_Service
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "Application_Service", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "Application_Service", value); }
            }

            public static string ContactName
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "ContactName", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "ContactName", value); }
            }

            public static string Company
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "Company", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "Company", value); }
            }

            public static string Telephone
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "Telephone", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "Telephone", value); }
            }

            public static string TestName
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "TestName", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "TestName", value); }
            }

            public static string Note
            {
                get { return ProLinkSettings.GetValue("CustomerInformation", "Note", ""); }
                set { ProLinkSettings.SetValue("CustomerInformation", "Note", value); }
            }
        }

        /// <summary>
        /// Engineering report sharing key
        /// </summary>
        public static class EngineeringDoc_Key
        {
            /// <summary>
            /// The value is read and written as plain text under its own section, and is empty when
            /// absent.
            /// </summary>
            public static string Enc_Key
            {
                get { return ProLinkSettings.GetValue("EngineeringDoc_Key", "Enc_Key", ""); }
                set { ProLinkSettings.SetValue("EngineeringDoc_Key", "Enc_Key", value); }
            }
        }

        /// <summary>
        /// The settings specific to Guided wizards
        /// </summary>
        public static class GuidedConnection
        {

            /// <summary>
            /// Mirrors Connection under a separate section with Guided-prefixed keys, so the guided
            /// wizards keep their own link settings. Defaults match except GuidedMasterType
            /// ("Primary") and GuidedAddress ("1").
            /// </summary>
            public static string GuidedConnectionType
            {
                get { return GetValue("GuidedConnection", "GuidedConnectionType", "ServicePort"); }
                set { SetValue("GuidedConnection", "GuidedConnectionType", value); }
            }
            public static string GuidedPort
            {
                get { return GetValue("GuidedConnection", "GuidedPort", "COM1"); }
                set { SetValue("GuidedConnection", "GuidedPort", value); }
            }

            public static string GuidedBaudRate
            {
                get { return GetValue("GuidedConnection", "GuidedBaudRate", "38400"); }
                set { SetValue("GuidedConnection", "GuidedBaudRate", value); }
            }

            public static string GuidedParity
            {
                get { return GetValue("GuidedConnection", "GuidedParity", "None"); }
                set { SetValue("GuidedConnection", "GuidedParity", value); }
            }

            public static string GuidedStopBits
            {
                get { return GetValue("GuidedConnection", "GuidedStopBits", "One"); }
                set { SetValue("GuidedConnection", "GuidedStopBits", value); }
            }

            public static bool GuidedToggleRTS
            {
                get
                {
                    // This uses the same rule as ToggleRTS: text containing "false" gives false,
                    // and the default is "False".
                    if (GetValue("GuidedConnection", "GuidedToggleRTS", "False").ToLower().Contains("false"))
                        return false;
                    else
                        return true;
                }
                set
                {
                    SetValue("GuidedConnection", "GuidedToggleRTS", value.ToString());
                }
            }

            public static string GuidedMasterType
            {
                get { return GetValue("GuidedConnection", "GuidedMasterType", "Primary"); }
                set { SetValue("GuidedConnection", "GuidedMasterType", value); }
            }

            public static string GuidedAddress
            {
                get { return GetValue("GuidedConnection", "GuidedAddress", "1"); }
                set { SetValue("GuidedConnection", "GuidedAddress", value); }
            }



            public static string GuidedDeviceTag
            {
                get { return GetValue("GuidedConnection", "GuidedDeviceTag", "M. RESET"); }
                set { SetValue("GuidedConnection", "GuidedDeviceTag", value); }
            }
        }
    }

    /// <summary>
    /// OnSet events for Floating Point drop down
    /// </summary>
    public class FloatingPointByteorderSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the byte-order choice in memory only; nothing is written to the INI file. The
        /// setter raises PropertyChanged even when the value does not change.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        int _floatingPointByteorder;

        public int FloatingPointByteorder
        {
            get { return _floatingPointByteorder; }
            set { _floatingPointByteorder = value; OnPropertyChanged("FloatingPointByteorder"); }
        }

        /// <summary>
        /// An exception thrown by a handler is caught and logged, so it never reaches the setter's
        /// caller. Handlers after the failing one in the invocation list are not called for that
        /// change.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// OnSetEvents for Double Floating Point
    /// </summary>
    public class DoubleFloatingPointByteorderSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps an in-memory int for the double byte order. It raises the event on every set, and
        /// handler exceptions are logged and swallowed.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        int _doublefloatingPointByteorder;

        public int DoubleFloatingPointByteorder
        {
            get { return _doublefloatingPointByteorder; }
            set { _doublefloatingPointByteorder = value; OnPropertyChanged("DoubleFloatingPointByteorder"); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// On Set events for ZeroVerification
    /// </summary>
    public class ZeroVerificationSettings : INotifyPropertyChanged
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both flags start as false, and ZVRLastRunTime is DateTime.MinValue until it is first
        /// set.
        /// </summary>
        bool _ZeroVerificationStatus;
        bool _stopWorkerThread;
        DateTime _ZVRLastRunTime;

        public bool ZeroVerificationStatus
        {
            get { return _ZeroVerificationStatus; }
            set { _ZeroVerificationStatus = value; OnPropertyChanged("ZeroVerificationStatus"); }
        }

        /// <summary>
        /// Setting the flag only stores it and notifies listeners. Any stopping is done by whoever
        /// handles the event or polls the flag.
        /// </summary>
        public bool StopWorkerThread
        {
            get { return _stopWorkerThread; }
            set { _stopWorkerThread = value; OnPropertyChanged("StopWorkerThread"); }
        }

        public DateTime ZVRLastRunTime
        {
            get { return _ZVRLastRunTime; }
            set { _ZVRLastRunTime = value; OnPropertyChanged("ZVRLastRunTime"); }
        }

        /// <summary>
        /// Handler exceptions are caught and logged here, so a failing subscriber does not break
        /// the setter.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }

    /// <summary>
    /// OnSet events for FileTransferOperation
    /// </summary>
    public class FileTransferOperationSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps a single in-memory status flag, false initially. It is not persisted and raises
        /// PropertyChanged on every set.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        bool _FileTransferOperationStatus;

        public bool FileTransferOperationStatus
        {
            get { return _FileTransferOperationStatus; }
            set { _FileTransferOperationStatus = value; OnPropertyChanged("FileTransferOperationStatus"); }
        }

        /// <summary>
        /// This follows the same notify pattern: exceptions from handlers are logged and not
        /// rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
