/*
 * Holds the result of a read as EventArgs: the overall StatusCode, the per-item value results and
 * the diagnostics. They are set once in the constructor and can only be read afterwards.
 * DeviceReadCallback carries the same three values as plain parameters, so a read can report
 * either through this object or through a callback.
 */
using System;

namespace ProLink.Core.Client
{
    public delegate void DeviceReadCallback(StatusCode statusCode, ItemValueResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton);

    public class ResultValueItemsEventArgs :EventArgs
    {
        private readonly StatusCode _StatusCode;
        private readonly ItemValueResultCollection _ItemValueResultCollection;
        private readonly DiagnosticInfoCollection _DiagnosticInfoColleciton;
        

        public StatusCode StatusCode
        {
            get
            {
                return _StatusCode;
            }
        }

        public ItemValueResultCollection ItemValueResultCollection
        {
            get
            {
                return _ItemValueResultCollection;
            }
        }
        public DiagnosticInfoCollection DiagnosticInfoColleciton
        {
            get
            {
                return _DiagnosticInfoColleciton;
            }
        }
        /// <summary>
        /// Null collections are stored as given; nothing here checks them.
        /// </summary>
        public ResultValueItemsEventArgs(StatusCode statusCode, ItemValueResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton)            
        {
            _StatusCode = statusCode;
            _ItemValueResultCollection = results;
            _DiagnosticInfoColleciton = diagnosticInfoColleciton;
            
        }

    }
}
