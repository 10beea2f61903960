/*
 * Reads a HART output command whose single request value is an output number chosen from the
 * request tag's name and the device's universal HART revision. A name containing "Primary" sends 0
 * on revision 7 and 1 otherwise. A name containing "Secondary" sends 1 on revision 7 and 2
 * otherwise. After ExecuteCommand, requested items are answered from Response.Parameters by name
 * or through their extended-reply group, and unmatched items are left out.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SetIndexReadHartCommandOutputs : HartCommand
    {
        public SetIndexReadHartCommandOutputs()
        {
        }

        public SetIndexReadHartCommandOutputs(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
             
        }

        #region IDataSource Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            var resultStatus = StatusCode.Good;

            var paramTag = _tag.Request[0];
            // When the first request entry is null, Request and Response are not reset, so
            // ExecuteCommand runs with whatever parameters they already hold.
            if (paramTag != null)
            {
                var requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                if (paramTag.Name.Contains("Primary"))
                {
                    requestParam.Value = (_hartDataSource.Identity.UniversalHartRevision.Equals(7) ? 0 : 1);                    
                }

                // This test runs after the Primary test, so a name containing both words ends with
                // the Secondary value. A name containing neither word keeps the parameter's
                // initial value. Contains is case-sensitive, so "primary" does not match.
                if (paramTag.Name.Contains("Secondary"))
                {
                    requestParam.Value = (_hartDataSource.Identity.UniversalHartRevision.Equals(7) ? 1 : 2);
                }

                Request.Parameters = new HartParameterCollection();
                Request.Parameters.Add(requestParam);
                Response.Parameters = GetReadParameterCollection();
            }

            // The status returned is ExecuteCommand's, and diagnosticInfo is always returned
            // empty.
            resultStatus = ExecuteCommand();

            // Set our output value
            foreach (var itemName in itemsToRead.Select(x => x.Name))
            {
                var itemValueResult = new ItemValueResult();
                itemValueResult.Name = itemName;

                // Get the value of the item read
                var param = Response.Parameters.Find(itemName);
                if (param != null)
                {
                    itemValueResult.Value = param.Value;
                    values.Add(itemValueResult);
                }
                else
                {
                    // Try to see if its in the extended reply
                    var extendedReply = _tag.ExtendedReply.Find(itemName);
                    if (extendedReply != null)
                    {
                        var extendedparam = Response.Parameters.Find(extendedReply.Group);
                        if ( extendedparam != null )
                        {
                            var itemValue = new ItemValueResult();
                            itemValue.Name = itemName;
                            itemValue.Value = extendedparam.Value;
                            values.Add( itemValue );
                        }
                    }
                }
            }

            return resultStatus;
        }

        #endregion
    }
}
