/*
 * Reports whether and where a source variable is assigned to polling slots, using only the slot
 * assignments. Each item's source code comes from the command definition's reply entry. The Bool
 * item CalorificValueSource becomes 1 when that code is in any slot and 0 when it is not. Other
 * non-Bool items take GetPollingSlot's value.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class PollingSourceReadCommandForCalorificValue4700 : HartCommand
    {
        public PollingSourceReadCommandForCalorificValue4700(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
            // One helper serves every item, with PollingValue set just before each query.
            PollingVariables  PollingVariable = new PollingVariables(_identityChannel);
            foreach (var item in itemsToRead)
            {
                var itemResult = new ItemValueResult();
                itemResult.Name = item.Name;
                values.Add(itemResult);
                var tagInfo = _tag.Reply.Find(item.Name);
                // An unmatched name keeps a result entry with no value or status.
                if (tagInfo == null) continue;

                if (tagInfo.DataType == "Bool")
                {
                    if (item.Name == "CalorificValueSource")
                    {
                        PollingVariable.PollingValue = Convert.ToInt16(tagInfo.Value);
                        var result = PollingVariable.PollingAssignedtoAnySlot();
                        // Example: a code found in slot 2 gives 1; a code found in no slot gives
                        // 0.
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
            // returnValue is never changed, so the method returns Good whenever the guards pass.
            return returnValue;
        }
    }
}
