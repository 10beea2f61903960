/*
 * Answers reads with one value, ax.Address, for every requested item, and refuses writes. Each
 * item gets its own result and its own diagnostic entry, both with status Good, so the two output
 * collections line up one to one with itemsToRead.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class DeviceAddressReadCommand : HartCommand
    {
        public DeviceAddressReadCommand()
            : base()
        {
        }
        public DeviceAddressReadCommand(IDataSource dataSource,
                HartCommandDefinition tag,
                HartConfiguration config,
                IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection  values, out DiagnosticInfoCollection diagnosticInfo)
        {         
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode returnValue = StatusCode.Good;            
            ItemValueResult itemValueResult;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
           
            // No lookup or device exchange happens per item, and the item name is only copied into
            // the result, so any name yields the same value.
            foreach (Item itemToRead in itemsToRead)
            {
                itemValueResult = new ItemValueResult(itemToRead.Name, (uint)StatusCode.Good);
                itemValueResult.Value = ax.Address;
                values.Add(itemValueResult);        

                // One diagnostic per item keeps its index aligned with the matching value. Nothing
                // in the loop can change the overall return, so it stays Good.
                diagnosticInfo.Add(new DiagnosticInfo(StatusCode.Good));
            }

            return returnValue;

        }
        /// <summary>
        /// Both write overloads throw NotSupportedException, so callers must treat this command as
        /// read only.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }
    } 
}
