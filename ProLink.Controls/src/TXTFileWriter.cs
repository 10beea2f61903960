/*
 * Writes data logs as unquoted delimited text, with date and time in separate columns, by
 * forwarding each writer call to the TXT helpers in LogFileWriterBase; metadata uses the inherited
 * base method unchanged.
 */
using System;

namespace ProLink.Controls
{
    public class TXTFileWriter : LogFileWriterBase
    {
        public TXTFileWriter(string filePath, string delimiter, bool append)
            : base(filePath, delimiter, append)
        {

        }

        public override void WriteLogData(LogVariableCollection variableCollection, string statusText, string ellapsedTime)
        {
            WriteTXTLogData(variableCollection, statusText, ellapsedTime);
        }

        public override void WriteLogHeader(LogVariableCollection variableCollection)
        {
            WriteTXTLogHeader(variableCollection);
        }
        /// <param name="noteTime">The time the note was created</param>
        /// <param name="noteText">Note text</param>
        public override void WriteLogNotes(DateTime noteTime, string noteText)
        {
            // noteTime is not written; the note waits in the queue until the next data row.
            WriteTXTLogNotes(noteTime, noteText);
        }
    }
}
