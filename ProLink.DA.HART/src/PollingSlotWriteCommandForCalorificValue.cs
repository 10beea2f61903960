/*
 * Assigns a source variable to one of four polling slots. The item name is looked up in the
 * command definition's reply to get the source code, and that code is passed to a ClearSlotsGen5
 * helper. The helper's ClearSourceSlots call must succeed before anything else is written. The
 * code is then written to the slot selected by the written value: 0 to PolledVariableCode1, 1 to
 * PolledVariableCode2, and 2 and 3 to the two DEN_ codes. The collection overload runs each item
 * through this and collects the results.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class PollingSlotWriteCommandForCalorificValue : HartCommand
    {
        /// <summary>
        /// Write sets SourceValue before every ClearSourceSlots call.
        /// </summary>
        private  readonly ClearSlotsGen5 _ClearSlots;
    
        /// <summary>
        /// This constructor leaves _ClearSlots null, so Write needs an instance built with the
        /// other constructor.
        /// </summary>
        public PollingSlotWriteCommandForCalorificValue()
        {
        }

        public PollingSlotWriteCommandForCalorificValue(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            //Initializing the clear slots class with 157 itself which as no use as we use IS only for gen5,but initializing for inheritance
            _ClearSlots= new ClearSlotsGen5(157,_identityChannel);
        }
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            StatusCode returnValue = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();
            //Write polling varaible 0 to slot 0 and polling varaible 1 to slot 1
            var tagInfo = _tag.Reply.Find(itemToWrite.Name);
            // The source code comes from the reply entry for the item name, not from
            // itemToWrite.Value. The written value only selects the slot.
            if (tagInfo != null)
            {


                _ClearSlots.SourceValue = Convert.ToInt16(tagInfo.Value);
                // Clearing runs before the new assignment. A non-good clear status ends the write
                // with Bad before any slot is written.
                result.StatusCode = (uint)_ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                if (result.StatusCode != (uint)StatusCode.Good)
                    return StatusCode.Bad;

                ItemResult itemResult2 = null;
                // Example: value 1 with a reply value of 157 writes 157 to PolledVariableCode2 and
                // returns that write's status as it is, without collapsing it to Bad.
                if (Convert.ToInt16(itemToWrite.Value) == 0)
                    return _identityChannel.Write(context, new ItemValue("PolledVariableCode1", tagInfo.Value), out itemResult2, out diagnosticInfo);
                else if (Convert.ToInt16(itemToWrite.Value) == 1)
                    return _identityChannel.Write(context, new ItemValue("PolledVariableCode2", tagInfo.Value), out itemResult2, out diagnosticInfo);
                else if (Convert.ToInt16(itemToWrite.Value) == 2)
                    return _identityChannel.Write(context, new ItemValue("DEN_PolledVariable_Code3", tagInfo.Value), out itemResult2, out diagnosticInfo);
                else if (Convert.ToInt16(itemToWrite.Value) == 3)
                    return _identityChannel.Write(context, new ItemValue("DEN_PolledVariable_Code4", tagInfo.Value), out itemResult2, out diagnosticInfo);
            }
            // Reached when the name has no reply entry or the value is outside 0 to 3. In the
            // second case, ClearSourceSlots has already run.
            return StatusCode.Bad;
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
                // Each result's status is replaced by the returned status. The last item's status
                // is what the method returns.
                returnValue = Write(context, item, out result, out diagInfo);
                result.StatusCode = returnValue;
                results.Add(result);
            }
            return returnValue;
        }
    }
}
