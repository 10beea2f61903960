using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Read or write Tordatra support info into a ini file name Bunkering.ini
    /// </summary>
    public class TordatraSupport
    {
        #region private variables

        /// <summary>
        /// Filled field by field during initialization and handed out to callers, so they receive
        /// this same instance.
        /// </summary>
        private BunkerTordatraInfo _bunkerTordatraInfo;

        #endregion private variables

        #region private members

        //member declaration to support getting and setting ini data
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Every key this class reads or writes lives under this one ini section.
        /// </summary>
        private string _section = "Tordatra";
        /// <summary>
        /// Empty until InitializeTordatraSupportInfo runs, so WriteTordatraSupportInfo must not be
        /// called before it.
        /// </summary>
        private string _filePath = string.Empty;

        #endregion
        #region constructor

        /// <summary>
        /// Default TordatraSupport constructor
        /// </summary>
        public TordatraSupport()
        {
            _bunkerTordatraInfo = new BunkerTordatraInfo();
        }
        #endregion

        #region methods
        /// <summary>
        /// For initializing Tordatra support information when the device configuration has been initialized.
        /// </summary>
        /// <returns>Bool value indicating the status of enable Tordatra support</returns>
        public bool InitializeTordatraSupportInfo(out BunkerTordatraInfo bunkerTordatraInfo)
        {
            // On any failure the caller still gets the info object, possibly half filled, and
            // support reports as off.
            try
            {
                string decimalGroupingSymbol = ",";
                string decimalSymbol = ".";
                //default it to disable
                string enableTordatraSupport = "0";

                //Tordatra Data path.
                string priPath = ProLink.Core.Util.ProLinkPath.ApplicationPath;
                // The output folder sits beside the ini file under the application path and is
                // created when missing.
                string outputPath = string.Format("{0}\\{1}", priPath, "Tordatra Data");
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                // The ini file path is set before any ini call below, since each one targets this
                // path.
                _filePath = string.Format(@"{0}\{1}", priPath, "Bunkering.ini");

                //write to tordatra file
                WritePrivateProfileString(_section, "DecimalGroupingSymbol", decimalGroupingSymbol, _filePath);
                WritePrivateProfileString(_section, "DecimalSymbol", decimalSymbol, _filePath);

                //related to enablig Tordatra support
                var tordatraSection = new StringBuilder(255);
                // An empty default is used so that a missing key is told apart from a stored
                // value.
                GetPrivateProfileString(_section, "EnableTordatraSupport", "", tordatraSection, 255, _filePath);
                bool enableTordatraSupportStatus = false;
                if (tordatraSection.Length > 0)
                {
                    enableTordatraSupport = tordatraSection.ToString();

                    // A value that is not an integer throws here and ends in the catch, which
                    // reports support as off; any nonzero integer counts as enabled.
                    int enableTordatraSupportIntVal = Convert.ToInt32(enableTordatraSupport);
                    enableTordatraSupportStatus = Convert.ToBoolean(enableTordatraSupportIntVal);
                }
                else
                {
                    //to disable Tordatra support
                    enableTordatraSupport = "0";
                    // Stores the disabled state so the key exists on later runs.
                    WritePrivateProfileString(_section, "EnableTordatraSupport", enableTordatraSupport, _filePath);
                    enableTordatraSupportStatus = false;
                }

                //initialize 
                _bunkerTordatraInfo.DecimalGroupingSymbol = decimalGroupingSymbol;
                _bunkerTordatraInfo.DecimalSymbol = decimalSymbol;
                _bunkerTordatraInfo.TordatraSection = _section;
                _bunkerTordatraInfo.TordatraFile = _filePath;
                _bunkerTordatraInfo.OutputPath = outputPath;

                // Writes the flag back as read, or as 0 when it was missing.
                WriteTordatraSupportInfo(enableTordatraSupport);

                //write the Tordatra Data path to Bunkering.ini file
                WritePrivateProfileString(_section, "OutputPath", outputPath, _filePath);
                
                bunkerTordatraInfo = _bunkerTordatraInfo;
                return enableTordatraSupportStatus;
            }
            catch (Exception)
            {
                bunkerTordatraInfo = _bunkerTordatraInfo;
                return false;
            }
        }

        /// <summary>
        /// Write values into Ini section
        /// </summary>
        /// <param name="enableTordatraStatus"></param>
        public void WriteTordatraSupportInfo(string enableTordatraStatus)
        {
           // Only the enable flag is written; the other keys are set during initialization.
           WritePrivateProfileString(_section, "EnableTordatraSupport", enableTordatraStatus, _filePath);
        }

        private void GetTordatraSupportInfo()
        {
            //place holder
        }
        #endregion
    }
}
