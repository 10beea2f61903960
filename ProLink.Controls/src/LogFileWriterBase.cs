/*
 * Builds a delimited log file line by line through a StreamWriter that Open creates, with separate
 * CSV and plain-text formats for the header, the data rows and notes. Subclasses pick a format by
 * overriding the virtual writer methods, which throw in this class. Header and metadata lines are
 * written only when the writer is already open, while data rows call Open themselves if it is not.
 * Notes are not written when they arrive; they wait in LogQueue and are appended to the end of the
 * next data row, and Close drops any still queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using NLog;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.Controls
{
    public abstract class LogFileWriterBase : ILogWriter
    {
        #region Fields
        //file stream writer
        protected StreamWriter _Writer;
        //log variables with their labels
        protected LogVariableModelList _Variables;
        //path to save the file
        protected string _FilePath;
        //column separator
        protected string _Delimiter;
        //flag used to determine if data is appended to an existing file
        protected bool _Append;
        //used for giving DataExport file start time value
        public DateTime StartTime { get; set; }
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        //used for writing header in log file
        private readonly System.Text.StringBuilder stringVariableUnits = new System.Text.StringBuilder();
        /// <summary>
        /// Holds note strings, each already ending in the delimiter, until the next data row drains
        /// them in enqueue order; it is a non-generic Queue exposed as a public field and is not
        /// synchronized.
        /// </summary>
        public Queue LogQueue = new Queue();
        //flag used to determine if DataExport has started
        protected bool _IsExportStarted = false;


        #endregion
        #region Constructors

        /// <summary>
        /// Only stores the settings; no file is touched until Open or the first data row.
        /// </summary>
        public LogFileWriterBase(string filePath, string delimiter, bool append)
        {
            _FilePath = filePath;
            _Delimiter = delimiter;
            _Append = append;
        }


        #endregion
        #region Methods

        #region ILogWriter Members
        /// <summary>
        /// Creates and opens the DataExport file. Or if the append flag is set, appends data to the existing DataExport file.
        /// </summary>
        public bool Open()
        {
            try
            {
                // With a blank or whitespace path no writer is created, and the method still
                // returns true.
                if (!string.IsNullOrWhiteSpace(_FilePath))
                {
                    // Encoding.Unicode is UTF-16 little endian; with append false an existing file
                    // is overwritten, and with append true new lines are added to its end.
                    _Writer = new StreamWriter(_FilePath, _Append, System.Text.Encoding.Unicode);
                }
            }
            catch (System.IO.IOException e)
            {
                // The error is shown on the UI thread through the application dispatcher, and
                // Invoke waits for that delegate to finish before false is returned.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => // message is invoked to open in UI thread in for internalization
               {
                   ProlinkMessageBox.Show(e.Message, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
               }));
                return false;
            }
            catch (Exception e)
            {
                // Any failure other than an IOException propagates to the caller.
                throw e;
            }

            return true;
        }

        public void WriteLogSubSession(LogSubSessionModel subSession)
        {
        }

        public void WriteDeviceInfo(LogDeviceModel deviceInfo)
        {
        }


        /// <summary>
        /// The base has no format of its own: CSVFileWriter and TXTFileWriter override this,
        /// WriteLogHeader and WriteLogNotes, and any other subclass must do the same or these calls
        /// throw NotImplementedException.
        /// </summary>
        public virtual void WriteLogData(LogVariableCollection variableCollection, string statusText, string ellapsedTime)
        {
            throw new NotImplementedException();
        }


        public virtual void WriteLogHeader(LogVariableCollection variableCollection)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteMetaDataForDataLog(System.Text.StringBuilder stringBuilder)
        {
            // Before Open succeeds the metadata is discarded; after that, the builder's text goes
            // out as one line and is flushed at once.
            if (_Writer != null)
            {
                _Writer.WriteLine(stringBuilder);
                _Writer.Flush();
            }
        }

        /// <param name="noteTime">The time the note was created</param>
        /// <param name="noteText">Note text</param>
        public virtual void WriteLogNotes(DateTime noteTime, string noteText)
        {
            throw new NotImplementedException();
        }



        /// <summary>
        /// Writes CSV  data
        /// </summary>
        /// <param name="variableCollection"></param>
        /// <param name="statusText"></param>
        /// <param name="ellapsedTime"></param>
        protected void WriteCSVLogData(LogVariableCollection variableCollection, string statusText, string ellapsedTime)
        {
            try
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                DateTime now = DateTime.Now;
                // The timestamp uses DateTime's default current-culture format and is quoted, so
                // spaces or separators inside it stay in one field.
                stringBuilder.Append(string.Format("\"{0}\"{1}", now, this._Delimiter));
                stringBuilder.Append(string.Format("\"{0}\"{1}", ellapsedTime, this._Delimiter));


                // Every variable yields exactly one field followed by the delimiter, and a null
                // value leaves that field empty, so columns stay aligned with the header. Example
                // with a comma delimiter, values 5.2 and null, an empty status and one queued note
                // check: the row ends with "5.2",,,check, after the two leading time fields.
                foreach (var var in variableCollection)
                {
                    if (var.Value != null)
                    {
                        stringBuilder.Append(string.Format("\"{0}\"", var.Value));
                    }
                    stringBuilder.Append(this._Delimiter);
                }


                // statusText must not be null because its Length is read; an empty status still
                // gets its delimiter, so the notes start in the Notes column.
                if (statusText.Length > 0)
                {
                    stringBuilder.Append(string.Format("\"{0}\"", statusText));
                }
                stringBuilder.Append(this._Delimiter);

                // Notes are appended unquoted, each already ending in the delimiter, and are
                // dequeued here, so a note is consumed by the first row built after it was queued.
                if (LogQueue.Count > 0)
                {
                    while (LogQueue.Count != 0)
                    {
                        stringBuilder.Append(LogQueue.Dequeue());
                    }
                }

                // if file writer does not exist then open
                if (_Writer == null) { this.Open(); }

                this._Writer.WriteLine(stringBuilder);
                // Flushing after each row pushes it to the file stream immediately instead of
                // leaving it in the writer's buffer.
                this._Writer.Flush();

            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes Text as tab delimited file
        /// </summary>
        /// <param name="variableCollection"></param>
        /// <param name="statusText"></param>
        /// <param name="ellapsedTime"></param>
        protected void WriteTXTLogData(LogVariableCollection variableCollection, string statusText, string ellapsedTime)
        {
            try
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                DateTime dt = DateTime.Now;

                // Date and time go in separate unquoted columns: first the current culture's short
                // date pattern, then a 12-hour time with an AM/PM designator, for example 03:07:45
                // PM.
                stringBuilder.Append(string.Format("{0}{1}", dt.ToString("d", CultureInfo.CurrentCulture), _Delimiter));
                stringBuilder.Append(string.Format("{0}{1}", dt.ToString("hh:mm:ss tt"), _Delimiter));
                stringBuilder.Append(string.Format("{0}{1}", ellapsedTime, _Delimiter));

                // Values are written unquoted; a null value still contributes a delimiter, which
                // keeps the columns aligned with the header.
                foreach (var var in variableCollection)
                {
                    if (var.Value != null)
                    {
                        stringBuilder.Append(string.Format("{0}", var.Value));
                    }
                    stringBuilder.Append(_Delimiter);
                }

                if (statusText.Length > 0)
                {
                    stringBuilder.Append(string.Format("{0}", statusText));
                }
                stringBuilder.Append(_Delimiter);

                if (LogQueue.Count > 0)
                {
                    while (LogQueue.Count != 0)
                    {
                        stringBuilder.Append(LogQueue.Dequeue());
                    }
                }

                // if file writer does not exist then open
                if (_Writer == null) { this.Open(); }

                _Writer.WriteLine(stringBuilder);
                _Writer.Flush();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writes CSV Log Header
        /// </summary>
        /// <param name="variableCollection"></param>
        protected void WriteCSVLogHeader(LogVariableCollection variableCollection)
        {
            try
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                stringBuilder.Append("\"DateTime\"");
                stringBuilder.Append(_Delimiter);
                // The units row is built alongside the labels and is always tab-separated,
                // whatever _Delimiter is; this leading tab leaves the DateTime column without a
                // unit, and the next entry puts sec under the elapsed time.
                this.stringVariableUnits.Append("\t");


                stringBuilder.Append("\"Elapse Time\"");
                stringBuilder.Append(_Delimiter);
                this.stringVariableUnits.Append("sec\t");

                foreach (var var in variableCollection)
                {
                    // Blank units are written as N/A so every variable keeps its slot in the units
                    // row.
                    if (string.IsNullOrWhiteSpace(var.Unit))
                    {
                        this.AppendLoggedUnits("N/A");
                    }
                    else
                    {
                        this.AppendLoggedUnits(var.Unit);
                    }

                    // When a Modbus value exists it is joined to the label with a comma inside the
                    // quotes; for example, label Mass Flow with Modbus 247 gives "Mass Flow,247"
                    // as a single field.
                    if (!string.IsNullOrEmpty(var.Modbus))
                    {
                        stringBuilder.Append(string.Format("\"{0},{1}\"", var.Label, var.Modbus));
                    }
                    else
                    {
                        stringBuilder.Append(string.Format("\"{0}\"", var.Label));
                    }
                    stringBuilder.Append(_Delimiter);
                }
                // Status Report and Notes close the header, and Notes has no trailing delimiter;
                // this matches where queued notes land in data rows.
                stringBuilder.Append("\"Status Report\"");
                stringBuilder.Append(_Delimiter);
                stringBuilder.Append("\"Notes\"");


                //Append 2nd row with units
                stringBuilder.Append("\n" + this.stringVariableUnits?.ToString());

                // The header, including its embedded newline and units row, is written only if
                // Open already succeeded; unlike data rows, this method does not open the file
                // itself.
                if (_Writer != null)
                {
                    this._Writer.WriteLine(stringBuilder);
                    this._Writer.Flush();
                }


            }
            catch (Exception e)
            {
                // Header failures are logged and swallowed, whereas failures in data rows and
                // notes propagate to the caller.
                log.Error(@"WriteLogFileheader Failed", e);
            }
        }


        /// <summary>
        /// Writes Text Log Header
        /// </summary>
        /// <param name="logVariableswithUnits"></param>
        protected void WriteTXTLogHeader(LogVariableCollection logVariableswithUnits)
        {
            try
            {
                // Date, Time and Elapse Time(sec) match the three leading columns written by
                // WriteTXTLogData.
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("Date");

                stringBuilder.Append(_Delimiter);
                stringBuilder.Append("Time");

                stringBuilder.Append(_Delimiter);
                stringBuilder.Append("Elapse Time(sec)");

                foreach (var variable in logVariableswithUnits)
                {
                    // Here the delimiter comes before each variable rather than after it, so one
                    // more delimiter is added after the loop, before Status Report.
                    stringBuilder.Append(_Delimiter);

                    // Units go inside the quoted label in parentheses, with Modbus after a comma,
                    // for example "Mass Flow(g/s),247"; text logs get no separate units row.
                    if (string.IsNullOrWhiteSpace(variable.Unit))
                    {
                        if (!string.IsNullOrEmpty(variable.Modbus))
                        {
                            stringBuilder.Append(string.Format("\"{0},{1}\"", variable.Label, variable.Modbus));
                        }
                        else
                        {
                            stringBuilder.Append(string.Format("\"{0}\"", variable.Label));
                        }

                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(variable.Modbus))
                        {
                            stringBuilder.Append(string.Format("\"{0}({1}),{2}\"", variable.Label, variable.Unit, variable.Modbus));
                        }
                        else
                        {
                            stringBuilder.Append(string.Format("\"{0}({1})\"", variable.Label, variable.Unit));
                        }

                    }
                }
                stringBuilder.Append(_Delimiter);
                stringBuilder.Append("Status Report");
                stringBuilder.Append(_Delimiter);
                stringBuilder.Append("Notes");

                if (_Writer != null)
                {
                    this._Writer.WriteLine(stringBuilder);
                    this._Writer.Flush();

                }
            }
            catch (Exception e)
            {
                this.log.Error(@"Exception Captured", e);
            }
        }


        /// <summary>
        /// Queues notes to be written with the next CSV log entry
        /// </summary>
        /// <param name="noteTime">The time the note was created</param>
        /// <param name="noteText">Note text</param>
        protected void WriteCSVLogNotes(DateTime noteTime, string noteText)
        {
            try
            {

                // noteTime is not used; the trailing delimiter gives each note its own column when
                // several notes are drained into the same row.
                this.LogQueue.Enqueue(noteText + _Delimiter);
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Queues notes to be written with the next Text log entry
        /// </summary>
        /// <param name="noteTime">The time the note was created</param>
        /// <param name="noteText">Note text</param>
        protected void WriteTXTLogNotes(DateTime noteTime, string noteText)
        {
            try
            {
                // Text notes are queued exactly as CSV notes are.
                this.LogQueue.Enqueue(noteText + _Delimiter);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Disposes resources
        /// </summary>
        public void Close()
        {
            try
            {
                if (_Writer != null)
                {
                    this._Writer.Close();
                }
                // Clearing the queue discards notes that no data row has picked up yet.
                if (LogQueue != null)
                {
                    this.LogQueue.Clear();
                }
            }
            catch (Exception e)
            {
                // Errors while closing are logged rather than thrown.
                this.log.Error(@"LogFileWriterBase :: Close()", e);
            }
        }
        public void SetVariables(LogVariableModelList logVariables)
        {
            this._Variables = logVariables;
        }

        /// <summary>
        /// function used to store the unit of the variable appended as string
        /// </summary>
        /// <param name="unit"></param>
        public void AppendLoggedUnits(string unit)
        {
            // Each call adds one tab-terminated column to the units row emitted by the next CSV
            // header write, including calls made from outside this class.
            this.stringVariableUnits.Append(unit + "\t");
        }

        #endregion
        #endregion
    }
}
