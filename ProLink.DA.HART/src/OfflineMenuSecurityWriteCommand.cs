/*
 * Turns one written setting into writes of two display-password flags over the identity channel.
 * Value 0 writes 0 to both EnableDisplayOfflinePassword and EnableDisplayPasswordval. Value 1
 * writes 1 to the first flag and 0 to the second. Any other value writes only
 * EnableDisplayPasswordval, setting it to 1. The collection overload sends each item through the
 * single-item write and gathers one result per item.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class OfflineMenuSecurityWriteCommand : SimpleWriteHartCommand
    {
        public OfflineMenuSecurityWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnValue = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();
            ItemResult pollSlotWriteItemResult = null;
            var itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("EnableDisplayOfflinePassword"));
            itemsToRead.Add(new Item("EnableDisplayPasswordval"));  
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfo2=null;
            // Every branch below assigns returnValue from a write, so this read's status never
            // decides the result.
            returnValue = _identityChannel.Read(context, itemsToRead, out values, out diagnosticInfo2);

            // A null value converts to 0 and takes this branch. A value that cannot be converted
            // throws before any write is made.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                    // Both writes are made; a failed EnableDisplayOfflinePassword write
                    // decides the result.
                    StatusCode offlinePasswordStatus = _identityChannel.Write(context, new ItemValue("EnableDisplayOfflinePassword", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                    returnValue = _identityChannel.Write(context, new ItemValue("EnableDisplayPasswordval", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                    if (!StatusCode.IsGood(offlinePasswordStatus))
                        returnValue = offlinePasswordStatus;
            }  
            else if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                StatusCode offlinePasswordStatus = _identityChannel.Write(context, new ItemValue("EnableDisplayOfflinePassword", 1), out pollSlotWriteItemResult, out diagnosticInfo);
                // EnableDisplayPasswordval is cleared here as well, so values 0 and 1 differ only
                // in the offline flag. As above, a failed offline-flag write takes precedence over
                // this write's status.
                returnValue = _identityChannel.Write(context, new ItemValue("EnableDisplayPasswordval", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                if (!StatusCode.IsGood(offlinePasswordStatus))
                    returnValue = offlinePasswordStatus;
            }  
            else
            {
                // Example: value 2 leaves EnableDisplayOfflinePassword untouched and sets
                // EnableDisplayPasswordval to 1.
                returnValue = _identityChannel.Write(context, new ItemValue("EnableDisplayPasswordval", 1), out pollSlotWriteItemResult, out diagnosticInfo);
            } 

            // Any non-good status is reported as Bad. diagnosticInfo holds whatever the last
            // channel write put there.
            if (!StatusCode.IsGood(returnValue))
                return StatusCode.Bad;
            return returnValue;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnValue = StatusCode.Good;
            results = new ItemResultCollection();
            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var item in itemsToWrite)
            {                
                // result.StatusCode is overwritten with the returned status. The method returns
                // only the last item's status.
                returnValue = Write(context, item, out result, out diagInfo);
                result.StatusCode = returnValue;
                results.Add(result);
            }
            return returnValue;
        }
    }
}
