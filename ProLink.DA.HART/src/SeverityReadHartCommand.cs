/*
 * Reads alarm severity data by sending one single-byte request parameter holding the alarm index
 * code kept on the HART data source, then copying matching reply parameters into the results. The
 * index is the value last stored in AlarmIndexCode, which SeverityWriteHartCommand sets when
 * AlarmIndexCode is written on its own.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{    
    public class SeverityReadHartCommand : HartCommand
    {
        public SeverityReadHartCommand()
        {
        }

        public SeverityReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Response.Parameters is set up once here and reused by every Read, which does not
            // rebuild it.
            Response.Parameters = GetReadParameterCollection();
        }

        #region IDataSource Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
                        
            // Construct the request parameters
            // First Value - Severity Index Code
            Request.Parameters = new HartParameterCollection();
            var parmTag = new HartParameter(Request.Parameters.ToString(), 1, "Byte");
            parmTag.Value = _hartDataSource.AlarmIndexCode;
            Request.Parameters.Add(parmTag);

            values = new ItemValueResultCollection();
            // diagnosticInfo comes back null, not empty. Requested items missing from the reply
            // are left out, and each result takes its name from the reply parameter.
            diagnosticInfo = null;

            var status = ExecuteCommand();
            foreach (var item in itemsToRead)
            {
                var responseParm = Response.Parameters.Find(item.Name);
                if (responseParm != null)
                {
                    var itemvalue = new ItemValueResult();
                    itemvalue.Name = responseParm.Name;
                    itemvalue.Value = responseParm.Value;
                    values.Add(itemvalue);
                }
            }

            return status;
        }
        #endregion               
    }
}
