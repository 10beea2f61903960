/*
 * Reports where a source variable sits in the device's polling slots. For each item, the source
 * code comes from the command definition's reply entry and is handed to a PollingVariables helper.
 * The Bool item named CalorificValueSource reads 1 when the code is assigned to any slot and 0
 * when it is not. Other non-Bool items take the slot number from GetPollingSlot. returnValue is
 * never reassigned, so the method returns Good once the guards pass.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class PollingSource5700ISReadCommandForCalorificValue : HartCommand
    {
        public PollingSource5700ISReadCommandForCalorificValue()
        {
        }

        public PollingSource5700ISReadCommandForCalorificValue(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode returnValue = StatusCode.Good;
            values = new ItemValueResultCollection();
            // One helper serves all items. PollingValue is set before each query, so one item's
            // code never leaks into the next.
            PollingVariables  PollingVariable = new PollingVariables(_identityChannel);
            foreach (var item in itemsToRead)
            {
                var itemResult = new ItemValueResult();
                itemResult.Name = item.Name;
                values.Add(itemResult);
                var tagInfo = _tag.Reply.Find(item.Name);
                // An item missing from the reply still gets a result entry, but with no value or
                // status set.
                if (tagInfo == null) continue;

                //items for HCF_PV assignment to polling slots
                if (tagInfo.DataType == "Bool")
                {                
                     // Bool items with any other name also keep an entry without a value or
                     // status.
                     if (item.Name == "CalorificValueSource")
                    {
                        PollingVariable.PollingValue = Convert.ToInt16(tagInfo.Value);
                        var result = PollingVariable.PollingAssignedtoAnySlot();
                        
                        values[item.Name].Value = (result == false) ? 0 : 1;
                        values[item.Name].StatusCode = (uint)returnValue.Code;
                    }
                }
                else
                {
                    PollingVariable.PollingValue = Convert.ToInt16(tagInfo.Value);
                    (values[item.Name]).Value = PollingVariable.GetPollingSlot();
                    values[item.Name].StatusCode = (uint)returnValue.Code;
                }
            }
            return returnValue;
        }
    }
}
