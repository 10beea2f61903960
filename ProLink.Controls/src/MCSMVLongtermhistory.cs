/*
 * Reads a comma-separated history file of SMV runs and turns each data row into a record of 25
 * text fields plus a derived Pass/Fail result. ParseSMVHistoryData finds the header rows, passes
 * each following row to ProcessData, and wraps each record it gets back in an SMVHistoryLog that
 * holds only the time and result. SMVHistoryParsedValues keys each full record by its formatted
 * time, and lstSMVHistory gives the view its list. Both collections are created once in the
 * constructor and keep growing across calls, so parsing the same file again adds only times not
 * already seen. After each parse the list is sorted newest first and the view is told to refresh.
 */
using NLog;
using System.ComponentModel;
using ProLink.Core.Client;
using ProLink.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ProLink.Controls
{
    /// <summary>
    /// class to acquire and display the filtered result.
    /// </summary>
    internal class MCSMVHistoryViewModel
    {
        #region public members

        /// <summary>
        /// The device whose widget collection is checked after parsing, to pass the last run date
        /// to the device info widget.
        /// </summary>
        public ClientNDDADevice Device;
        public MCSMVHistory View;
        public  event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
       
        /// <summary>
        /// The setter swaps in a new list without raising PropertyChanged. The view reads this list
        /// when UpdateDataSource is called.
        /// </summary>
        public List<SMVHistoryLog> lstSMVHistory
        {
            get
            {
                return _lstSMVHistory;
            }
            set
            {
               
                 _lstSMVHistory = value;
               
            }
        }

        List<SMVHistoryLog> _lstSMVHistory;
        /// <summary>
        /// Full parsed rows, keyed by the DateandTime.ToString() text of each row's time. Each key
        /// matches exactly one entry in lstSMVHistory.
        /// </summary>
        public Dictionary<string, SMVHistoryLogTable> SMVHistoryParsedValues;
        #endregion
        #region protected class members
        private readonly Logger log = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// Indicates whether the widget hosting the view-model is active or has been deactivated.
        /// </summary>
        public bool IsWidgetActive = true;
       

        #endregion

        #region constructor

        /// <summary>
        /// Constructs the widget's view-model.
        /// </summary>
        public MCSMVHistoryViewModel(ClientNDDADevice _Device, MCSMVHistory _MCSMVHistoryView)
        {
            Device = _Device;
            View = _MCSMVHistoryView;
            SMVHistoryParsedValues = new Dictionary<string, SMVHistoryLogTable>();
            _lstSMVHistory = new List<SMVHistoryLog>();

        }

        #endregion

           
        
      
        #region public methods

        
        /// <summary>
        /// Data rows are read only after a line whose first field contains "Date Time". A blank
        /// line ends that block, and the outer loop then looks for the next header. So a file can
        /// hold several header-plus-rows sections, and every one is read.
        /// </summary>
        internal void ParseSMVHistoryData(string _Filepath)
        {
            // The file is opened with FileShare.ReadWrite, so it can be read while another handle
            // holds it open for writing. It is decoded as ISO-8859-1, one byte per character.
            using(FileStream fs = new FileStream(_Filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("iso-8859-1")))
            {
                while (sr.Peek() != -1)
                {
                   var line = sr.ReadLine();
                   var SplitResults = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                   if (SplitResults.Count() != 0 && !string.IsNullOrEmpty(line))
                   {
                       if (SplitResults[0].ToString().Contains("Date Time"))
                       {
                           while (sr.Peek() != -1)
                           {
                               var lineresults = sr.ReadLine();
                               string[] itemsplits = lineresults.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                               // Split drops empty fields, so a blank line or a line of only
                               // commas yields no items and closes the current block.
                               if (itemsplits.Count() == 0 || string.IsNullOrEmpty(lineresults))
                                   break;
                               SMVHistoryLogTable CurrentSMVHistoryLog = ProcessData(itemsplits);
                               if (CurrentSMVHistoryLog != null)
                               {
                                   SMVHistoryLog CurrentSMVHistory = new SMVHistoryLog(CurrentSMVHistoryLog.DateTime, CurrentSMVHistoryLog.SMVResult);
                                   // Rows whose times format to the same text count as duplicates,
                                   // and the first one read is kept. The default format has no
                                   // fractions of a second, so two rows in the same second
                                   // collide.
                                   if (!(SMVHistoryParsedValues.ContainsKey(CurrentSMVHistory.DateandTime.ToString())))
                                   {
                                       lstSMVHistory.Add(CurrentSMVHistory);
                                       SMVHistoryParsedValues.Add(CurrentSMVHistory.DateandTime.ToString(), CurrentSMVHistoryLog);
                                   }
                               }

                           }
                       }
                  }
                   
                        
                    
                }
            }
            // This sends the last list entry before sorting to the widget. On a first parse, that
            // is the last new row in file order.
            if (Device.Context.WidgetCollection.Contains("DeviceInfoWidgetScreen"))
            {
                IDeviceWidget widget = Device.Context.WidgetCollection["DeviceInfoWidgetScreen"];

                if (widget != null && lstSMVHistory.Count > 0)
                    widget.SetObject(@"OldSMVRunDate", lstSMVHistory[lstSMVHistory.Count - 1].DateandTime);
            }
            // Sorting ascending and then reversing leaves the newest run at index 0.
            lstSMVHistory = lstSMVHistory.OrderBy(x => x.DateandTime).ToList();
            lstSMVHistory.Reverse();
            
            View.UpdateDataSource();
        }

        /// <summary>
        /// Expects at least 25 fields in column order and ignores any extra. A shorter row is
        /// logged and returned with the remaining fields null; a row whose date cannot be read
        /// gives null.
        /// </summary>
        public SMVHistoryLogTable ProcessData(string[] itemArray)
        {
            SMVHistoryLogTable CurrentSMVHistoryLog = new SMVHistoryLogTable();
            try
                        {
                DateTime dateValue;
                string fileDateTime = itemArray[0].ToString();
                // Removes every "\0-" pair from the date text before parsing. The cleaned text is
                // what gets stored and later turned back into a DateTime.
                fileDateTime = fileDateTime.Replace("\0-", string.Empty);
                // TryParse uses the current culture. A header or malformed row fails here and
                // returns null, so it is skipped without being logged.
                if (!DateTime.TryParse(fileDateTime, out dateValue))
                    return null;
                CurrentSMVHistoryLog.DateTime = fileDateTime;
                CurrentSMVHistoryLog.LPOStiffness = itemArray[1];
                CurrentSMVHistoryLog.RPOStiffness = itemArray[2];
                CurrentSMVHistoryLog.LPOMass = itemArray[3];
                CurrentSMVHistoryLog.RPOMass = itemArray[4];
                CurrentSMVHistoryLog.Damping = itemArray[5];
                CurrentSMVHistoryLog.DRVMa = itemArray[6];
                CurrentSMVHistoryLog.DeltaT = itemArray[7];
                CurrentSMVHistoryLog.Temperature = itemArray[8];
                CurrentSMVHistoryLog.Density = itemArray[9];
                CurrentSMVHistoryLog.LPOAmplitude = itemArray[10];
                CurrentSMVHistoryLog.RPOAmplitude = itemArray[11];
                CurrentSMVHistoryLog.DRVFreq = itemArray[12];
                CurrentSMVHistoryLog.LPOExpo = itemArray[13];
                CurrentSMVHistoryLog.RPOExpo = itemArray[14];
                CurrentSMVHistoryLog.LPOConf = itemArray[15];
                CurrentSMVHistoryLog.RPOConf = itemArray[16];
                CurrentSMVHistoryLog.LPOFlex = itemArray[17];
                CurrentSMVHistoryLog.RPOFlex = itemArray[18];
                CurrentSMVHistoryLog.AbortCode = itemArray[19];
                CurrentSMVHistoryLog.AbortStatus = itemArray[20];
                CurrentSMVHistoryLog.LPOPF = itemArray[21];
                CurrentSMVHistoryLog.RPOPF = itemArray[22];
                CurrentSMVHistoryLog.SensorTemp = itemArray[23];
                CurrentSMVHistoryLog.SensorSN = itemArray[24];

            }
            catch (Exception ex)
            {
                // This is reached when the row has fewer than 25 fields. Fields up to the bad
                // index are already set, so the record still comes back and gets added. With
                // AbortCode unset, its result is "Fail".
                log.Error(string.Format("Error while Proccessing SMV long term data:MCSMVHistoryViewModel- {0}", ex));
            }
            return CurrentSMVHistoryLog;

        }
       
        #endregion
    }
     /// <summary>
     /// A summary of one run, holding its time and its "Pass" or "Fail" text, as shown in the list.
     /// </summary>
     class SMVHistoryLog
    {
        public string Result { get; set; }
        public DateTime DateandTime { get; set; }


        public SMVHistoryLog(string datetime, string catagory)
        {
            Result = catagory;
            // The text here is the same string that ProcessData has already accepted with
            // DateTime.TryParse.
            DateandTime = Convert.ToDateTime(datetime);
        }

    }
    /// <summary>
    /// One data row with every column kept as raw text, in the same order as the file's columns.
    /// </summary>
    class SMVHistoryLogTable
    {

        public string DateTime { get; set; }
        public string LPOStiffness { get; set; }
        public string RPOStiffness { get; set; }
        public string LPOMass { get; set; }
         public string RPOMass { get; set; }
        public string Damping { get; set; }
       public string DRVMa { get; set; }
        public string DeltaT { get; set; }
        public string Temperature { get; set; }
        public string Density { get; set; }
        public string LPOAmplitude { get; set; }
        public string RPOAmplitude { get; set; }
        public string DRVFreq { get; set; }
        public string LPOExpo { get; set; }
        public string RPOExpo { get; set; }
        public string LPOConf { get; set; }
        public string RPOConf { get; set; }
        public string LPOFlex { get; set; }
        public string RPOFlex { get; set; }
        public string AbortCode { get; set; }
        public string AbortStatus { get; set; }
        public string LPOPF { get; set; }
        public string RPOPF { get; set; }
        public string SensorTemp { get; set; }
        public string SensorSN { get; set; }
        public string SMVResult 
        { 
            get
        {
                // These are substring checks, not equality checks. For example, AbortCode "10"
                // with AbortStatus "160" gives "Pass", while AbortCode "1" gives "Fail" whatever
                // the status is.
                if(AbortCode != null && AbortStatus != null && AbortCode.Contains("0") && AbortStatus.Contains("16"))
                {
                    return "Pass";
                }
                else
                {
                    return "Fail";
                }
            }
        }
         




    }
    }
