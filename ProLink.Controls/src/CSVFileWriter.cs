/*
 * Writes data logs as delimited text with quoted fields by forwarding each writer call to the CSV
 * helpers in LogFileWriterBase. The file must be opened before the header is written, while data
 * rows open it themselves when needed.
 */
using System;

namespace ProLink.Controls
{
    public class CSVFileWriter : LogFileWriterBase
    {
        public CSVFileWriter(string filePath, string delimiter, bool append)
            : base(filePath, delimiter, append)
        {

        }

        public override void WriteLogData(LogVariableCollection variableCollection, string statusText, string ellapsedTime)
        {
            WriteCSVLogData(variableCollection, statusText, ellapsedTime);
        }

        /// <summary>
        /// Only forwards to the base, which writes the builder as one line when the writer is open
        /// and drops it otherwise.
        /// </summary>
        public override void WriteMetaDataForDataLog(System.Text.StringBuilder stringBuilder)
        {
            base.WriteMetaDataForDataLog(stringBuilder);
        }

        public override void WriteLogHeader(LogVariableCollection variableCollection)
        {
            WriteCSVLogHeader(variableCollection);
        }
        /// <param name="noteTime">The time the note was created</param>
        /// <param name="noteText">Note text</param>
        public override void WriteLogNotes(DateTime noteTime, string noteText)
        {
            WriteCSVLogNotes(noteTime, noteText);
        }
    }
}
