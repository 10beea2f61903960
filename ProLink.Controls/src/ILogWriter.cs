/*
 * Writer contract for a data log: Open reports success as a bool, Close ends the writer, and the
 * sub-session, device, header, metadata, row and note writes take typed models; the interface
 * enforces no call order.
 */
using System;
using System.Text;

namespace ProLink.Controls
{
    public interface ILogWriter
    {
        DateTime StartTime { get; set; }

        bool Open();
        void WriteLogSubSession(LogSubSessionModel subSession);
        void WriteDeviceInfo(LogDeviceModel deviceInfo);
        /// <summary>
        /// Status and elapsed time come in as ready-made strings, so formatting is left to the
        /// caller.
        /// </summary>
        void WriteLogData(LogVariableCollection variableCollection, string statusText, String ellapsedTime);

        void WriteLogHeader(LogVariableCollection variableCollection);
        
        void WriteMetaDataForDataLog(StringBuilder stringBuilder);

        void WriteLogNotes(DateTime noteTime, string noteText);

        void Close();

        void SetVariables(LogVariableModelList logVariables);
    }
}
