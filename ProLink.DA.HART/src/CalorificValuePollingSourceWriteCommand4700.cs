/*
 * Handles a write of the calorific-value polling source by reading the two polled-variable slot
 * codes over the identity channel. When the written value is 0 or 3, it writes 0 to the polling
 * control code of each slot whose code is 157. The collection overload sends each item through the
 * single-item write and gathers one result per item.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class CalorificValuePollingSourceWriteCommand4700 : SimpleWriteHartCommand
    {
        private readonly ClearSlotsGen5 _ClearSlots;
    
        public CalorificValuePollingSourceWriteCommand4700(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            //Initializing the clear slots class with 157 as we use IS only for gen5
            _ClearSlots = new ClearSlotsGen5(157, _identityChannel);

        }
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnValue = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();
            ItemResult pollSlotWriteItemResult=null;
            var itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("PolledVariableCode1"));
            itemsToRead.Add(new Item("PolledVariableCode2"));  
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfo2=null;
            // values[0] and values[1] follow the order the codes were added above, so index 0 is
            // slot 1 and index 1 is slot 2. This read status decides the result only when neither
            // slot write below runs; otherwise the last slot write replaces it.
            returnValue = _identityChannel.Read(context, itemsToRead, out values, out diagnosticInfo2);
            //Clear the slots
            if (Convert.ToInt32(itemToWrite.Value) == 3 || Convert.ToInt32(itemToWrite.Value) == 0)
            {
                // Example: slot codes 157 and 5 with value 3 write 0 to PollingControlCode1 only.
                if (Convert.ToInt16(values[0].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode1", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                if (Convert.ToInt16(values[1].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode2", 0), out pollSlotWriteItemResult, out diagnosticInfo); 
            }          
            // Any status other than good becomes plain Bad. The single-item result gets no status
            // here; the collection overload sets it.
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
                // The status returned by each write overwrites result.StatusCode. The method
                // returns the last item's status, so earlier items' statuses appear only in
                // results.
                returnValue = Write(context, item, out result, out diagInfo);
                result.StatusCode = returnValue;
                results.Add(result);
            }
            return returnValue;
        }
    }
}
