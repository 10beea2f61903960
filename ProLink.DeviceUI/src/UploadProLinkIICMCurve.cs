/*
 * Reads a concentration curve from a text file of lines tagged with [Address=n] and [Value=v] and
 * writes it to a ClientNDDADevice. StartUpload stores the path and runs Run on a background
 * thread. Run hands each line, by its address, to a handler that parses the value into shared
 * fields: a name-to-text map of single settings, a 6 by 5 matrix, and arrays of 6 temperatures, 5
 * concentrations, 6 densities and 6 concentration percentages. If every value parsed,
 * WriteToDevice writes the map first and then each array in a fixed order, moving the progress bar
 * between groups. A parse failure, the first write without a good status, or the end of all writes
 * raises Finished through OnUploadFinished, on the worker thread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Uploads a concentration measurement curve from a file to the device.
    /// </summary>
    public class UploadProLinkIICMCurve
    {
        #region class members

        /// <summary>
		/// Delegate variable for updating the LoadPiiCurveOffline status to GUI
		/// </summary>
        public event LoadPIICurveFinishDelegate Finished;

        private ILog log = LogManager.GetLogger(typeof(UploadProLinkIICMCurve));

        /// <summary>
		/// to hold total number of uncommon items.
		/// </summary>
		private int _TotalItemsCount;

        /// <summary>
        /// to hold file full path.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Row and column cursors for _UpperMatrix; the column runs 0 to 4 and each wrap moves the
        /// row down one.
        /// </summary>
        private int matrixRow; 
        private int matrixColumn;
        /// <summary>
        /// Next slot in _TempItems, _ConcentationItems, _DensItems and _ConcsItems; each wraps to 0
        /// at its array length, so a 7th temperature overwrites index 0.
        /// </summary>
        private int tempRow;
        private int concCol;
        private int DensRow;
        private int ConsRow;
        private double[,] _UpperMatrix = new double[6,5];
        private double[] _ConcsItems = new double[6];
        private double[] _DensItems = new double[6];
        private double[] _TempItems = new double[6];
        private double[] _ConcentationItems = new double[5];

        /// <summary>
        /// Maps a file address, with any single leading zero removed, to the device item name its
        /// value is written under.
        /// </summary>
        Dictionary<string, string> _IndividualItemsMap = new Dictionary<string, string>();
        /// <summary>
        /// Device item name to raw file text; a later line with the same address replaces the
        /// earlier value, and WriteToDevice writes these strings unconverted.
        /// </summary>
        Dictionary<string, string> _IndividualItemsWrite = new Dictionary<string, string>();
        
        /// <summary>
        /// Once true, _CulterInfo is fixed for the rest of the file; until then each value is
        /// examined again in ConvertDataToDouble.
        /// </summary>
        private bool _DetectFileLocale;
        private bool _ParseFailed;
        /// <summary>
        /// Addresses copied as single settings; every entry has a matching key in
        /// _IndividualItemsMap.
        /// </summary>
        private static int[] independentItems = new int[] { 557, 547, 545, 549, 555, 551, 553, 570, 573, 564 };
        private CultureInfo _CulterInfo = new CultureInfo("en-US");

        /// <summary>
        /// to hold reference to client device.
        /// </summary>
        private ClientNDDADevice _Device;

        // grag handler to update progress bar
        private ProLinkProgressBar _ProgressBar;

        #endregion

        #region constructor

        /// <summary>
		/// Constructor of the LoadPiiCurveOffline defining some variables.
		/// </summary>
        public UploadProLinkIICMCurve(ClientNDDADevice device, ProLinkProgressBar progressBar)
        {
            _Device = device; 
            _ProgressBar = progressBar;

            _IndividualItemsMap["557"] = "CurveNName_Str12";
            _IndividualItemsMap["547"] = "CurveNSGWaterRefTemp";
            _IndividualItemsMap["545"] = "CurveNRefTemp";
            _IndividualItemsMap["549"] = "CurveNSGWaterRefDensity";
            _IndividualItemsMap["555"] = "CurveNExtrapolationAlarmLimit";
            _IndividualItemsMap["551"] = "CurveNSlopeTrim";
            _IndividualItemsMap["553"] = "CurveNOffsetTrim";
            _IndividualItemsMap["570"] = "CurveNConcUnitsCode";
            _IndividualItemsMap["573"] = "CurveNConcUnits_Str8";
            _IndividualItemsMap["564"] = "MaxCurveFitOrder";
        }

        /// <summary>
        /// Sets FilePath to filePath, which Run then reads.
        /// </summary>
        public void StartUpload(string filePath)
        {
            FilePath = filePath;
            // IsBackground keeps the thread from holding the process open; Finished handlers and
            // progress bar calls therefore run on this thread, not the caller's.
            Thread t = new Thread(new ThreadStart(Run)) { IsBackground = true };
            t.Start();
        }

        /// <summary>
        /// Returns NaN for the text 1.#QNAN; otherwise parses with the culture chosen by the first
        /// value that shows a decimal separator.
        /// </summary>
        private double ConvertDataToDouble(string strData)
        {
            if (strData == "1.#QNAN")
            {
                return Double.NaN;
            }

            // Example with a current culture whose separator is a comma: "0,998" chooses that
            // culture, and "0.998" chooses en-US. "998" holds neither, so it is parsed with the
            // current culture and detection stays open for the next value.
            if (!_DetectFileLocale)
            {
                string currentCultureDecSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (strData.Contains(currentCultureDecSep))
                {
                    this._CulterInfo = CultureInfo.CurrentCulture;
                    _DetectFileLocale = true;
                    log.DebugFormat("Input file locale detected, locale = {0}", CultureInfo.CurrentCulture.Name);
                }
                else if (strData.Contains("."))
                {
                    this._CulterInfo = new CultureInfo("en-US");
                    _DetectFileLocale = true;
                    log.DebugFormat("Input file locale detected, locale = {0}", this._CulterInfo.Name);
                }
                else
                {
                    this._CulterInfo = CultureInfo.CurrentCulture;
                    log.Error("Unable to detect input file lcoale..., Setting culture to OS specific...");
                }
            }
            
            // Throws on text the chosen culture cannot read; each caller catches that and sets
            // _ParseFailed.
            return Convert.ToDouble(strData, this._CulterInfo);
        }

        /// <summary>
        /// function to update the status Linsk
        /// </summary>
        /// <param name="isLoaded">type bool</param>
        /// <returns>void</returns>
        public void OnUploadFinished(bool isLoaded)
        {
            // With no subscriber the outcome is only logged, or not reported at all.
            if (Finished != null)
            {
                LoadPIITransferEventArgs eventArgs = new LoadPIITransferEventArgs(isLoaded);
                Finished(eventArgs);
            }
        }

        #endregion

        #region private /Internal functions

        internal void Run()
        {
            // Only these two fields are reset; the cursors, arrays and write map keep what an
            // earlier run on the same instance left in them.
            _TotalItemsCount = 0;
            _ParseFailed = false;
            TextReader tr = new StreamReader(FilePath);
            string line;

            while ((line = tr.ReadLine()) != null)
            {                
                // A line is tested against every address in the list, and the address chain below
                // still runs for it.
                foreach (int independentItem in independentItems)
                {
                    // Matches both unpadded and zero-padded forms, e.g. Address=557 and
                    // Address=0557.
                    string withoutPaddingString = string.Format("Address={0}", independentItem);
                    string withPaddingString = string.Format("Address=0{0}", independentItem);
                    if (line.Contains(withoutPaddingString) || line.Contains(withPaddingString))
                    {
                        ProcessIndependentRegister(line);
                    }                    
                }

                // Upper Matrix Temp V/s Conc Calcs
                if (line.Contains(string.Format("Address={0}", 533)) || line.Contains(string.Format("Address=0{0}", 533)))
                {
                    ProcessUpperMatrixData(line);
                }
                else if (line.Contains(string.Format("Address={0}", 531)) || line.Contains(string.Format("Address=0{0}", 531)))
                {
                    ProcessTempValue(line);
                }
                else if (line.Contains(string.Format("Address={0}", 537)) || line.Contains(string.Format("Address=0{0}", 537)))
                {
                    ProcessConcValue(line);
                }
                else if (line.Contains(string.Format("Address={0}", (543)))
                    || line.Contains(string.Format("Address={0}", (543)))
                    || line.Contains(string.Format("Address=0{0}", 543)))
                {
                    ProcessLowerMatrixConsData(line);
                }
                else if (line.Contains(string.Format("Address={0}", (539)))
                      || line.Contains(string.Format("Address={0}", (539)))
                      || line.Contains(string.Format("Address=0{0}", 539)))
                {
                    ProcessLowerMatrixDensData(line);
                }
                else
                {
                    // Counts lines that matched none of the five curve addresses, single settings
                    // included.
                    _TotalItemsCount++;
                }
            }

            // Nothing is written if any value failed to parse, so the device never receives a
            // partly parsed curve.
            if (_ParseFailed)
            {
                log.Error("One or more curve values could not be parsed, upload aborted");
                this.OnUploadFinished(false);
                return;
            }

            WriteToDevice();
        }

        private void ProcessLowerMatrixDensData(string line)
        {
            string deviceOid;
            string value;
            if (ExtractAddressAndValue(line, out deviceOid, out value))
            {
                try
                {
                    // Values from address 539; the file order of these lines sets which density
                    // index each value goes to.
                    _DensItems[DensRow] = ConvertDataToDouble(value);
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured in ProcessLowerMatrixDensData", ex);
                    _ParseFailed = true;
                }

                // The cursor advances even when parsing failed, so later values keep their
                // positions.
                DensRow++;
                if (DensRow >= 6)
                {
                    DensRow = 0;
                }
            }
        }

        private void ProcessLowerMatrixConsData(string line)
        {
            string deviceOid;
            string value;
            if (ExtractAddressAndValue(line, out deviceOid, out value))
            {
                try
                {
                    // Values from address 543, stored by file order as concentration percentages.
                    _ConcsItems[ConsRow] = ConvertDataToDouble(value);
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured in ProcessLowerMatrixConsData", ex);
                    _ParseFailed = true;
                }

                ConsRow++;
                if (ConsRow >= 6)
                {
                    ConsRow = 0;
                }
            }
        }

        private void ProcessTempValue(string line)
        {
            string deviceOid;
            string value;
            if (ExtractAddressAndValue(line, out deviceOid, out value))
            {
                try
                {
                    // Values from address 531, written as CurveTemperatureIndex1Value through
                    // CurveTemperatureIndex6Value.
                    _TempItems[tempRow] = ConvertDataToDouble(value);
                }
                catch (Exception ex)
                {
                    log.Error("Exception occured in ProcessTempValue", ex);
                    _ParseFailed = true;
                }

                tempRow++;
                if (tempRow >= 6)
                {
                    tempRow = 0;
                }
            }
        }

        /// <summary>
        /// Pulls the digits after Address= and the text after Value= up to the last closing bracket
        /// on the line. Example: "[Address=0557] ... [Value=Brix]" gives address "557" and value
        /// "Brix".
        /// </summary>
        private bool ExtractAddressAndValue(string input, out string address, out string value)
        {
            address = null;
            value = null;
            Match m = Regex.Match(input, @"\[Address=(\d+)\].*\[Value=(.*)\]");
            if (m != null && m.Groups != null && m.Groups.Count >= 2)
            {
                address = m.Groups[1].Value;
                // Only one leading zero is removed, which matches the single zero the padded form
                // in Run adds.
                if (address.StartsWith("0"))
                {
                    address = address.Substring(1, address.Length - 1);
                }

                value = m.Groups[2].Value;
                return true;
            }

            return false;
        }

        private void ProcessConcValue(string line)
        {
            try
            {
                string deviceOid;
                string value;
                if (ExtractAddressAndValue(line, out deviceOid, out value))
                {
                    try
                    {
                        // Values from address 537, five per curve, written as
                        // CurveConcentrationIndex1Value through CurveConcentrationIndex5Value.
                        _ConcentationItems[concCol] = ConvertDataToDouble(value);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occured in ProcessConcValue", ex);
                        _ParseFailed = true;
                    }

                    concCol++;
                    if (concCol >= 5)
                    {
                        concCol = 0;
                    }
                }
            }
            catch (Exception)
            {
                //ok to eat this exception, go ahead
            }
        }

        private void ProcessUpperMatrixData(string line)
        {
            try
            {
                string deviceOid;
                string value;
                if (ExtractAddressAndValue(line, out deviceOid, out value))
                {
                    try
                    {
                        // Fills row by row, five values to a row: the 7th value lands at [1,1] and
                        // the 30th at [5,4]. A 31st would index row 6, throw inside this try, and
                        // mark the parse failed.
                        _UpperMatrix[matrixRow, matrixColumn] = ConvertDataToDouble(value);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occured in ProcessUpperMatrixData", ex);
                        _ParseFailed = true;
                    }

                    matrixColumn++;
                    if (matrixColumn >= 5)
                    {
                        matrixColumn = 0;
                        matrixRow++;
                    }
                }
            }
            catch (Exception)
            {
                //ok to eat this exception, go ahead
            }
        }

        private void ProcessIndependentRegister(string line)
        {
            string deviceOid;
            string value;
            if (ExtractAddressAndValue(line, out deviceOid, out value))
            {
                // The key comes from the address list in Run, so _IndividualItemsMap has an entry
                // for it.
                string dosKey = this._IndividualItemsMap[deviceOid];
                this._IndividualItemsWrite[dosKey] = value;
            }
        }

        public void WriteToDevice()
        {
            // Progress steps: 10 before the single settings, then 20, 50, 60, 70 and 80 before
            // each array group, and 100 at the end.
            _ProgressBar.UpdateProgressBarValue(10);
            StatusCode rc;
            // Single settings are written before any curve value; the first write without a good
            // status reports failure and stops, leaving earlier writes on the device.
            foreach (KeyValuePair<string, string> kvp in this._IndividualItemsWrite)
            {
                rc = this._Device.Write(kvp.Key, kvp.Value);
                if (!StatusCode.IsGood(rc))
                {
                    this.OnUploadFinished(false);
                    return;
                }
            }

            int i, j;
            // GetUpperBound gives the last index, 5 and 4 here, so the loops use <= and cover all
            // 30 cells.
            int maxRows = this._UpperMatrix.GetUpperBound(0);
            int maxCols = this._UpperMatrix.GetUpperBound(1);
            this._ProgressBar.UpdateProgressBarValue(20);
            for (i = 0; i <= maxRows; i++)
            {
                for (j = 0; j <= maxCols; j++)
                {
                    // Indexes are one-based in the item name: cell [2,3] is written as
                    // CurveTemperature3Concentration4.
                    string dosKey = string.Format("CurveTemperature{0}Concentration{1}", i + 1, j + 1);
                    double dosValue = this._UpperMatrix[i, j];
                    rc = this._Device.Write(dosKey, dosValue);
                    if (!StatusCode.IsGood(rc))
                    {
                        this.OnUploadFinished(false);
                        return;
                    }
                }
            }

            this._ProgressBar.UpdateProgressBarValue(50);
            maxRows = this._TempItems.GetUpperBound(0);
            for (i = 0; i <= maxRows; i++)
            {
                string dosKey = string.Format("CurveTemperatureIndex{0}Value", i + 1);
                double dosValue = this._TempItems[i];
                rc = this._Device.Write(dosKey, dosValue);
                if (!StatusCode.IsGood(rc))
                {
                    this.OnUploadFinished(false);
                    return;
                }
            }

            this._ProgressBar.UpdateProgressBarValue(60);
            maxRows = this._ConcentationItems.GetUpperBound(0);
            for (i = 0; i <= maxRows; i++)
            {
                string dosKey = string.Format("CurveConcentrationIndex{0}Value", i + 1);
                double dosValue = this._ConcentationItems[i];
                rc = this._Device.Write(dosKey, dosValue);
                if (!StatusCode.IsGood(rc))
                {
                    this.OnUploadFinished(false);
                    return;
                }
            }

            this._ProgressBar.UpdateProgressBarValue(70);
            maxRows = this._DensItems.GetUpperBound(0);
            for (i = 0; i <= maxRows; i++)
            {
                // Density and percentage arrays are written with indexes 1 to 6, matching their
                // six slots.
                string dosKey = string.Format("DensityAtConcentrationYValue{0}", i + 1);
                double dosValue = this._DensItems[i];
                rc = this._Device.Write(dosKey, dosValue);
                if (!StatusCode.IsGood(rc))
                {
                    this.OnUploadFinished(false);
                    return;
                }
            }

            maxRows = this._ConcsItems.GetUpperBound(0);
            this._ProgressBar.UpdateProgressBarValue(80);
            for (i = 0; i <= maxRows; i++)
            {
                string dosKey = string.Format("ConcentrationPercentageValue{0}", i + 1);
                double dosValue = this._ConcsItems[i];
                rc = this._Device.Write(dosKey, dosValue);
                if (!StatusCode.IsGood(rc))
                {
                    this.OnUploadFinished(false);
                    return;
                }
            }

            // Reached only when every write returned a good status, so success is reported just
            // once.
            this._ProgressBar.UpdateProgressBarValue(100);
            this.OnUploadFinished(true);
        }

        #endregion
    }
}
